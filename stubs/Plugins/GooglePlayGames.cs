// Stands in for the Google Play Games plugin for Unity (GooglePlayGames, .BasicApi, .BasicApi.SavedGame).
// No network: the local player and achievement progress are UnityEngine.Social's, incremental steps are
// kept in memory; saved games are files in <Application.persistentDataPath>/SavedGames/<name>; the
// select UI shows nothing and is closed.
using System;
using System.Collections.Generic;
using System.IO;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static bool DebugLogEnabled;

        private static PlayGamesPlatform instance;

        public readonly Dictionary<string, int> achievementSteps = new Dictionary<string, int>();

        private readonly ISavedGameClient savedGame = new FolderSavedGameClient();

        public static PlayGamesPlatform Instance
        {
            get { return instance ?? (instance = new PlayGamesPlatform()); }
        }

        public ISavedGameClient SavedGame
        {
            get { return savedGame; }
        }

        /// <summary>
        /// The configuration is ignored here, while the plugin builds its client from it; a fresh
        /// platform replaces any earlier one, so the achievement steps kept so far are lost.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            instance = new PlayGamesPlatform();
        }

        /// <summary>
        /// Only logs here; the plugin's Activate also makes PlayGamesPlatform the active Social
        /// platform and returns it.
        /// </summary>
        public static void Activate()
        {
            Log("activated");
        }

        public void SignOut()
        {
            Social.SignOut();
            Log("signed out");
        }

        /// <summary>
        /// The callback is always given true at once, while the plugin reports whether the server
        /// took the increment.
        /// </summary>
        public void IncrementAchievement(string id, int steps, Action<bool> callback)
        {
            int current;
            achievementSteps.TryGetValue(id, out current);
            achievementSteps[id] = current + steps;
            Log("achievement " + id + " steps " + achievementSteps[id]);
            callback(true);
        }

        public void ReportProgress(string id, double progress, Action<bool> callback)
        {
            Log("achievement " + id + " progress " + progress);
            Social.ReportProgress(id, progress, callback);
        }

        /// <summary>
        /// Only logs here; the plugin opens the leaderboard screen.
        /// </summary>
        public void ShowLeaderboardUI(string leaderboardId)
        {
            Log("leaderboard UI " + leaderboardId);
        }

        internal static void Log(string message)
        {
            if (DebugLogEnabled)
                Debug.Log("PlayGamesPlatform: " + message);
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadCacheOrNetwork
    }

    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            /// <summary>
            /// Records nothing, and Build returns an empty configuration; the plugin's builder
            /// turns saved games on for the client it configures.
            /// </summary>
            public Builder EnableSavedGames()
            {
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus
    {
        Success,
        BadInputError
    }

    public enum SelectUIStatus
    {
        SavedGameSelected,
        UserClosedUI
    }

    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime
    }

    public interface ISavedGameMetadata
    {
    }

    public class SavedGameMetadataUpdate
    {
        public class Builder
        {
            /// <summary>
            /// These setters drop their values, and CommitUpdate ignores the update, so playtime,
            /// description and cover image are never stored, unlike in the plugin.
            /// </summary>
            public Builder WithUpdatedPlayedTime(TimeSpan playedTime)
            {
                return this;
            }

            public Builder WithUpdatedDescription(string description)
            {
                return this;
            }

            public Builder WithUpdatedPngCoverImage(byte[] pngData)
            {
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate();
            }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source,
            ConflictResolutionStrategy strategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

        void ReadBinaryData(ISavedGameMetadata game, Action<SavedGameRequestStatus, byte[]> callback);

        void CommitUpdate(ISavedGameMetadata game, SavedGameMetadataUpdate update, byte[] data,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

        void ShowSelectSavedGameUI(string title, uint maxDisplayed, bool allowCreate, bool allowDelete,
            Action<SelectUIStatus, ISavedGameMetadata> callback);
    }

    internal class SavedGameFile : ISavedGameMetadata
    {
        public string path;
    }

    internal class FolderSavedGameClient : ISavedGameClient
    {
        /// <summary>
        /// Source and strategy are ignored, and nothing is opened or checked here: only the path is
        /// built, while the plugin opens the saved game on the server.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source,
            ConflictResolutionStrategy strategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (string.IsNullOrEmpty(filename))
            {
                callback(SavedGameRequestStatus.BadInputError, null);
                return;
            }
            string folder = Path.Combine(Application.persistentDataPath, "SavedGames");
            callback(SavedGameRequestStatus.Success, new SavedGameFile { path = Path.Combine(folder, filename) });
        }

        public void ReadBinaryData(ISavedGameMetadata game, Action<SavedGameRequestStatus, byte[]> callback)
        {
            SavedGameFile file = game as SavedGameFile;
            if (file == null)
                callback(SavedGameRequestStatus.BadInputError, null);
            else
            {
                // The answer reaches the game on its own turn of the main thread: what the game's callback throws is logged there.
                try { callback(SavedGameRequestStatus.Success, File.Exists(file.path) ? File.ReadAllBytes(file.path) : new byte[0]); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        public void CommitUpdate(ISavedGameMetadata game, SavedGameMetadataUpdate update, byte[] data,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            SavedGameFile file = game as SavedGameFile;
            if (file == null || data == null)
            {
                callback(SavedGameRequestStatus.BadInputError, null);
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(file.path));
            File.WriteAllBytes(file.path, data);
            callback(SavedGameRequestStatus.Success, file);
        }

        public void ShowSelectSavedGameUI(string title, uint maxDisplayed, bool allowCreate, bool allowDelete,
            Action<SelectUIStatus, ISavedGameMetadata> callback)
        {
            callback(SelectUIStatus.UserClosedUI, null);
        }
    }
}
