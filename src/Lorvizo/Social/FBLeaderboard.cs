// The Facebook friends leaderboard. There is no Facebook session here: log-in reports failure, so no user is logged
// in and the friends and bot lists stay empty.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lorvizo.Social
{
	public static class FBLeaderboard
	{
		public class User
		{
			public Texture image;
			public string username;
			public int score;

			public void SetScore(int value)
			{
				score = value;
			}
		}

		public static bool IsFBInited { get; private set; }
		public static bool IsUserLoggedIn { get; private set; }
		public static User CurrentUser { get; private set; }
		public static List<User> users = new List<User>();
		public static List<User> BotUser = new List<User>();
		public static Action<bool> OnUserLoggedIn;

		public static void Init()
		{
			IsFBInited = true;
		}

		public static void LogIn()
		{
			Debug.Log("FBLeaderboard: no Facebook session, log-in failed");
			if (OnUserLoggedIn != null)
				OnUserLoggedIn(false);
		}

		public static void LogOut()
		{
			IsUserLoggedIn = false;
			CurrentUser = null;
			users.Clear();
			if (SPFacebook.OnLogOut != null)
				SPFacebook.OnLogOut();
		}

		public static void LoadAppScores()
		{
			Debug.Log("FBLeaderboard: no Facebook session, " + users.Count + " scores");
		}
	}
}
