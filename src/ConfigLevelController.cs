// Config asset CNFLevel: the legacy packs (locations) of levels.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ConfigLevelController : ScriptableObject
{
	[Serializable]
	public class Location
	{
		public List<Level> _level = new List<Level>();
	}

	public Location[] _listLocation = new Location[0];
}
