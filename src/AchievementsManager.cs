// The persistent achievements service: Connect loads the signed-in player's achievements.
using UnityEngine;

public class AchievementsManager : MonoBehaviour
{
	private static AchievementsManager _instance;

	public static AchievementsManager Instance
	{
		get
		{
			// The first read creates the service on a new object that survives scene loads; later
			// reads return that one, and one that was destroyed, which Unity compares equal to
			// null, is made again.
			if (_instance == null)
			{
				GameObject go = new GameObject("__AchievementsManager");
				_instance = go.AddComponent<AchievementsManager>();
				DontDestroyOnLoad(go);
			}
			return _instance;
		}
	}

	public void Connect()
	{
		Social.LoadAchievements(achievements => Debug.Log("Achievements loaded: " + achievements.Length));
	}
}
