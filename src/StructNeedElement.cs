/*
 * Serializable pair of a BluePrintNeed string and an integer valueNeed, so it can be stored as
 * part of another object's serialized fields.
 */
using UnityEngine;

[System.Serializable]
public struct StructNeedElement 
{
	public string BluePrintNeed;
	public int valueNeed;
}
