/*
 * Asset of tuning values: task types without fuel, nitro power and duration, reset timers, advert
 * cooldown tiers, fuel prices per task type and manual tips. GetTip searches the tip list for an
 * entry matching both id and difficulty.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class SCRGameConfig : ScriptableObject
{
	public List<MANTaskManager.eTypeTask> noFuel;
	[Space]
	public GameObject tutorialBack;
	[Space]
	public float powerNitro;
	public float timeNitro;

	[Space]
	public float TimeResetPackChest;
	public float TimeResetPackBossCar;
	public float TimeResetNextReward;

	[Space]
	public int OpenFirstBoxCrossmenu;

	[Space]
	public List<ManualTip> manualTips = new List<ManualTip>();
	[Space]
	public List<AdvertCd> advertCds = new List<AdvertCd>(); 
	[Space]
	public List<MissioFuelPrise> FuelPrice = new List<MissioFuelPrise>();

	public bool GetTip(int id, int difficulty, out int idTip)
	{
		int ind = manualTips.FindIndex(delegate(ManualTip w)
            {
				return w.id == id && difficulty == w.difficulty;
            });

		// idTip stays -1 and false is returned when nothing matches; with duplicate id and
		// difficulty pairs, the first listed entry wins.
		idTip = -1;
		if(ind != -1)
		{
			idTip = manualTips[ind].idTip;
			return true;
		}

		return false;
	}

	[Serializable]
	public struct AdvertCd
	{
		public int countWon;
		public int cdMinutes;
	}

	[Serializable]
	public class MissioFuelPrise
	{
		public MANTaskManager.eTypeTask type;
		public int count;
	}
	[Serializable]
	public struct ManualTip
	{
		public int id;
		public int difficulty;
		public int idTip;
	}
}
