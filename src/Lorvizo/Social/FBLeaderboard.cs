// The Facebook friends leaderboard over SPFacebook: the logged-in player is the current user and the first of the
// users; no friends' scores come without a network, and nothing in the project fills the bot list.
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
			SPFacebook.Instance.Login(ok =>
			{
				IsUserLoggedIn = ok;
				if (ok)
				{
					CurrentUser = new User { username = SPFacebook.Instance.UserName };
					users.Clear();
					users.Add(CurrentUser);
				}
				if (OnUserLoggedIn != null)
					OnUserLoggedIn(ok);
			});
		}

		public static void LogOut()
		{
			IsUserLoggedIn = false;
			CurrentUser = null;
			users.Clear();
			SPFacebook.Instance.Logout();
		}

		public static void LoadAppScores()
		{
			Debug.Log("FBLeaderboard: no network, " + users.Count + " scores");
		}
	}
}
