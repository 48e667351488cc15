// Config asset Config/CNFCarUpgrade: the cars and the tutorial car's prefab path.
using System.Collections.Generic;
using UnityEngine;

public class CarUpgrade : ScriptableObject
{
	public List<CarUpgreding> Cars = new List<CarUpgreding>();
	public string PatchTutorialCar;
}
