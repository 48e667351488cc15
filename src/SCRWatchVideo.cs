/*
 * Lazily loaded singleton asset with rewarded-video settings for coins, fuel and premium, each an
 * amount added and a cooldown in hours.
 */
using UnityEngine;

public class SCRWatchVideo : ScriptableObject
{
	private static SCRWatchVideo _instance;
	
	public WatchVideoItem coins;
	public WatchVideoItem fuel;
	public WatchVideoItem prem;

	public static SCRWatchVideo Instance
	{
		get 
		{ 
			// Cached after the first successful load; a failed load leaves null and is tried again
			// on the next access.
			if(_instance == null)
			{
				_instance = Resources.Load("Config/CNFWatchVideo") as SCRWatchVideo;
			}
			return _instance; 
		}
	}

	[System.Serializable]
	public struct WatchVideoItem
	{
		public int countAdd;
		public float cooldownInHours;
	}
}
