/*
 * Asset with a list of TaskItem entries. Each entry names a task type and its target count, a
 * reward type and its amount, and the level counts between which the task is open.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SCRDailyTasks : ScriptableObject
{
    public List<TaskItem> tasks = new List<TaskItem>();

    public enum eTypeReward
    {
        Coins,
        Gold,
        Fuel
    }

    public enum eTypeTask
    {
        Upgrade,
        MissionPassed,
        ChestsOpened,
        LaunchedRockets,
        FuelUsed,
        MotorcycleKilled,
        KamikadzeKilled,
        DailyTasks,

    }
}

[System.Serializable]
public class TaskItem
{
    [Header("Task")]
    public SCRDailyTasks.eTypeTask type;
    public int needCount;
    public string description;

    [Header("Reward")]
    public SCRDailyTasks.eTypeReward reward;
    public int countReward;

    [Header("Open Stats(Count levels)")]
    public int opensAfter;
    public int closeTo;
}
