/*
 * Asset holding an array of named reward entries, each with a count.
 */
using UnityEngine;

public class SCRDailyRewards : ScriptableObject
{
    public RewardType[] rewards;

    [System.Serializable]
    public struct RewardType
    {
        public string name;
        public int count;
    }
}
