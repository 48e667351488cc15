/*
 * Serializable data for one unique mission: its name, dialog texts, required elements and the
 * rewards granted on a win.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SCRListUnicMission
{
	public string NameMission;
	public string DialogMission;
	public string FirstDialog;
	public string RewardDisalog;
	public List<StructNeedElement> needElements = new List<StructNeedElement>();
	public List<DPRewards.Reward> WinPrize = new List<DPRewards.Reward>();
}
