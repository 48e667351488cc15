/*
 * Scene component listing cars, each with hit points and fuel capacity values.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class SCRSnatchCars : MonoBehaviour
{
	public List<Cars> allCars;

	[Serializable]
	public class Cars
	{
		public float HP;
		public float fuelCapacity;
	}
}
