/*
 * Serializable asset holding two float coefficients, coefRam and coefKam, both defaulting to 1.
 */
using UnityEngine;

[System.Serializable]
public class StatisticReadInLevel : ScriptableObject
{
	public float coefRam = 1f;
	public float coefKam = 1f;
}
