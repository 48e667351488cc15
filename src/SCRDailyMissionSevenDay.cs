/*
 * Asset holding missions grouped per day, plus a table of task substitutions. MissionChange finds
 * the first substitution whose changeType equals the mission's task type. It returns a converted
 * copy with the new task type, the rule's description and every target scaled by the rule's
 * coefficient. Without a matching rule the original mission comes back, and the source mission is
 * not modified in either case.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class SCRDailyMissionSevenDay : ScriptableObject
{
    public List<MissionFromDay> days = new List<MissionFromDay>();
    public List<ChangeMission> changeMissions = new List<ChangeMission>();

    [Serializable]
    public class DailyMission
    {
        public int indexMission;
        public SCRDailyMission.eTypeTask typeTask;
        public SCRDailyMission.eTypeReward rewardType;
        [HideInInspector]
        public float[] rewards;
        public int countMission;
        public string description;
        [HideInInspector]
        public int[] needValue;
    }

    [Serializable]
    public class MissionFromDay
    {
        /// <summary>
        /// Each day uses SCRDailyMission.DailyMission, not the nested DailyMission declared above.
        /// </summary>
        public List<SCRDailyMission.DailyMission> missions = new List<SCRDailyMission.DailyMission>();
    }

    [Serializable]
    public struct ChangeMission
    {
        public SCRDailyMission.eTypeTask changeType;
        public SCRDailyMission.eTypeTask changeTo;
        public float coofValue;
        public string description;
    }

    public SCRDailyMission.DailyMission MissionChange(SCRDailyMission.DailyMission changeType)
    {
        var index = changeMissions.FindIndex(w => w.changeType == changeType.typeTask);

        // Returns the same instance rather than a copy, so a caller that edits the result edits
        // the asset's mission.
        if (index == -1)
            return changeType;

        ChangeMission changeTask = changeMissions[index];

        SCRDailyMission.DailyMission convertTask = new SCRDailyMission.DailyMission();

        convertTask.indexMission = changeType.indexMission;
        convertTask.typeTask = changeTask.changeTo;
        convertTask.rewardType = changeType.rewardType;
        // Both arrays are cloned so that the scaling below leaves the source untouched; both must
        // be non-null, since calling Clone on null throws.
        convertTask.rewards = (float[])changeType.rewards.Clone();
        convertTask.countMission = changeType.countMission;
        convertTask.needValue = (int[])changeType.needValue.Clone();
        convertTask.description = changeTask.description;

        for (int i = 0; i < convertTask.needValue.Length; i++)
        {
            // Each target is scaled and rounded: 10 with coofValue 1.5 becomes 15, and 3 with
            // coofValue 0.5 gives 1.5, which rounds to 2.
            convertTask.needValue[i] = Mathf.RoundToInt(convertTask.needValue[i] * changeTask.coofValue);
        }

        return convertTask;
    }
}
