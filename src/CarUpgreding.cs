// One car of CarUpgrade: prefab, garage place, blueprints and prices, stars and the upgrade steps of each part.
using System;
using System.Collections.Generic;

[Serializable]
public class CarUpgreding
{
	[Serializable]
	public class StarEffect
	{
		public ETypeStarEffect type;
		public float value;
	}

	public string CarPath;
	public int GaragePosition;
	public int PositionToList;
	public int CountBluePrint;
	public int PriceConstuct;
	public bool CarIsBoss;
	public bool CarIsFullUpgrade;
	public int PriceSkip;
	public float TimeReload;
	public int[] StarsPosition = new int[0];
	public List<StarEffect> StarsEffects = new List<StarEffect>();
	public List<DataCarUpgrade> CarHp = new List<DataCarUpgrade>();
	public List<DataCarUpgrade> CarDmg = new List<DataCarUpgrade>();
	public List<DataCarUpgrade> CarFuel = new List<DataCarUpgrade>();
	public List<DataCarUpgrade> CarSpeed = new List<DataCarUpgrade>();
}
