// The leaderboard service: Init loads the player's high score.
using UnityEngine;

public static class ScoreManager
{
	public static void Init()
	{
		Social.LoadScores(GameWrapper.LEADERBOARD_HIGHSCORE, scores => Debug.Log("High scores loaded: " + scores.Length));
	}
}
