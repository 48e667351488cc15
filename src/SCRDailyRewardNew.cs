/*
 * Asset holding per-day reward lists for three box tiers and one material for each tier. GetReward
 * finds a day's entry by its day field, and GetMaterial maps a tier number to its material.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SCRDailyRewardNew : ScriptableObject
{
    public Material materialTree ;
    public Material materialSilver;
    public Material materialGold;

    public List<ListDailyReward> listRewards = new List<ListDailyReward>();

    [Serializable]
    public class DailyReward
    {
        public string reward;
        public int count;
    }

    [Serializable]
    public class ListDailyReward
    {
        public int day;
        public List<int> priceSkip = new List<int>();
        public List<DailyReward> boxder = new List<DailyReward>();
        public List<DailyReward> boxsilver = new List<DailyReward>();
        public List<DailyReward> boxgold = new List<DailyReward>();
    }

    public ListDailyReward GetReward(int day)
    {
        // Returns null when no entry has that day.
        return listRewards.Find(w => w.day == day);
    }

    public Material GetMaterial(int box)
    {
        // Tier 0 maps to materialTree, 1 to materialSilver and 2 to materialGold; any other value,
        // negatives included, falls back to materialTree.
        switch (box)
        {
            case 0:
                return materialTree;
            case 1:
                return materialSilver;
            case 2:
                return materialGold;
            default:
                return materialTree;
        }
    }
}
