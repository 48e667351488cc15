/*
 * Asset with one unique mission per day plus an open-level index and a daily open-mission count.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class SCRUniqPrints : ScriptableObject
{
	public int indexOpenLevel;
	public int countOpenMissionDay;
	public List<SCRListUnicMission> listMission = new List<SCRListUnicMission>();


	public SCRListUnicMission GetUniqMissionDay(int day)
	{
		// Days at or past the list end return null.
		if(listMission.Count <= day)
			return null;

		return listMission[day];
	}
}
