// One upgrade step of a car part (CarUpgreding): the picture shown for it.
using System;
using UnityEngine;

[Serializable]
public class DataCarUpgrade
{
	public Texture UpgradeTexture;
}
