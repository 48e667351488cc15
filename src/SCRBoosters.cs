/*
 * Asset of booster definitions held in a two-level list: each CarsBosstersItem has its own list of
 * BoostersItem entries, and each entry gives a texture, a coefficient, a booster type and a price
 * array.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SCRBoosters : ScriptableObject
{
    public List<CarsBosstersItem> boosters = new List<CarsBosstersItem>();

    public enum ETypeBossters
    {
        /// <summary>
        /// The values are explicit because Unity stores enum fields as their integer value.
        /// </summary>
        hp = 0,
        fuel = 1,
        rocket = 2
    }

    [System.Serializable]
    public class BoostersItem
    {     
        public Texture2D texture;
        public float coefValues;
        public ETypeBossters type;
        public int[] prices;
    }

    [System.Serializable]
    public class CarsBosstersItem
    {
        public List<BoostersItem> boosters = new List<BoostersItem>();
    }
}
