/*
 * Asset listing hp and speed per difficulty for motorcycles and for cars, plus a difficulty count
 * that is edited apart from both lists.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DifficultyItem
{
    public int hp;
    public int speed;
}

public class SCRExample : ScriptableObject
{
    public int countOfDifficults;
    public List<DifficultyItem> motorcycles = new List<DifficultyItem>();
    public List<DifficultyItem> cars = new List<DifficultyItem>();
}
