/*
 * Asset listing daily missions. Each mission has a task type, a reward type, reward and target
 * arrays, a count and a description. GetMission looks a mission up by its indexMission field, not
 * by its list position.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SCRDailyMission : ScriptableObject
{
    public List<DailyMission> mission = new List<DailyMission>();

    public enum eTypeReward
    {
        Coins,
        Gold,
        Fuel,
        BluePrintFuel,
        BluePrintDamage ,
        BluePrintArmor ,
        BluePrintEngine ,
        BluePrint4 ,
    }

    [Serializable]
    public class DailyMission
    {
        public int indexMission;
        public eTypeTask typeTask;
        public eTypeReward rewardType;
        /// <summary>
        /// HideInInspector only hides the field from the default inspector; the field is still
        /// serialized.
        /// </summary>
        [HideInInspector]
        public float[] rewards;
        public int countMission;
        public string description;
        [HideInInspector]
        public int[] needValue;
    }

    public enum eTypeTask
    {
        /// <summary>
        /// Numbered explicitly because Unity serializes enums by value, so renumbering would
        /// reassign the tasks already stored in assets.
        /// </summary>
        MissionPassed = 0,
        BoxOpenWood = 1,
        Upgrade = 2,
        KillRocket = 3,
        KillTaran = 4,
        KamikadzeKilled = 5,
        MotorcycleKilled = 6,
        KillBoss = 7,
        AssembleMoney = 8,
        WinConvoi = 9,
        FuelUsed = 10,
        Complete = 11,
        BoxOpenSilver = 12,
        BoxOpenGold = 13,
        KillEnemis = 14,
        UseBoosters = 15,
        KomboKills = 16,
        CompliteFBFriend = 17,
        Exactor = 18,
        LastBox = 19,
    }

    public DailyMission GetMission(int index)
    {
        // Returns the first entry whose indexMission matches, or null when none does; entries
        // after the first duplicate are never returned.
        return mission.Find(w => w.indexMission == index);
    }
}
