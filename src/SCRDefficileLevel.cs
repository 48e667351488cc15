/*
 * Asset of per-unit difficulty data. Each UnitDifficultItem names a unit and holds its prefab and
 * base reward. It also holds a list of hp, speed, damage, cooldown and reward values, one entry
 * per level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class UnitDefficileOnLevel
{
    public float hp;
    public float speed;
    public float damage;
    public float cooldown;
    public float reward;
}

[Serializable]
public class UnitDifficultItem
{
    public string name;
    public GameObject go;
    public float reward;
    public List<UnitDefficileOnLevel> Units = new List<UnitDefficileOnLevel>();
}

public class SCRDefficileLevel : ScriptableObject
{
    public int CountItems;
    /// <summary>
    /// Defaults to 4 and is stored apart from the length of each Units list.
    /// </summary>
    public int CountLevel = 4;
    public List<UnitDifficultItem> Items = new List<UnitDifficultItem>();
}
