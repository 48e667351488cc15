// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): one local player who signs in
// here, no network; scores and achievement progress are kept in memory and every call reports success.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Plugins")]

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface IAchievement
    {
        string id { get; }
        double percentCompleted { get; }
        bool completed { get; }
    }

    public interface ILeaderboard
    {
        string id { get; }
    }

    public interface IScore
    {
        string leaderboardID { get; }
        long value { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public string userName { get { return "Local Player"; } }
            public string id { get { return "0"; } }
            public bool authenticated { get; set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                if (callback != null) callback(true);
            }
        }

        class Achievement : IAchievement
        {
            public string id { get; set; }
            public double percentCompleted { get; set; }
            public bool completed { get { return percentCompleted >= 100.0; } }
        }

        class Score : IScore
        {
            public string leaderboardID { get; set; }
            public long value { get; set; }
        }

        static readonly LocalUser s_LocalUser = new LocalUser();
        static readonly Dictionary<string, double> s_Achievements = new Dictionary<string, double>();
        static readonly Dictionary<string, long> s_Scores = new Dictionary<string, long>();

        public static ILocalUser localUser { get { return s_LocalUser; } }

        /// <summary>
        /// Unity's Social class has no such method. This one only clears authenticated, so the next
        /// Authenticate signs in again.
        /// </summary>
        internal static void SignOut()
        {
            s_LocalUser.authenticated = false;
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            s_Scores[board] = score;
            if (callback != null) callback(true);
        }

        public static void LoadScores(string leaderboardID, Action<IScore[]> callback)
        {
            long v;
            callback(s_Scores.TryGetValue(leaderboardID, out v) ? new IScore[] { new Score { leaderboardID = leaderboardID, value = v } } : new IScore[0]);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            s_Achievements[achievementID] = progress;
            if (callback != null) callback(true);
        }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            callback(s_Achievements.Select(a => (IAchievement)new Achievement { id = a.Key, percentCompleted = a.Value }).ToArray());
        }

        /// <summary>
        /// Both open nothing. Unity shows the platform's achievements or leaderboard screen.
        /// </summary>
        public static void ShowAchievementsUI() { }
        public static void ShowLeaderboardUI() { }
    }
}
