// One legacy level of ConfigLevelController: its task, the value it needs, its scene and rewards.
using System;
using System.Collections.Generic;

[Serializable]
public class Level
{
	public MANTaskManager.eTypeTask task;
	public int _value;
	public string loadedLevel;
	public List<DPRewards.Reward> _reward = new List<DPRewards.Reward>();
}
