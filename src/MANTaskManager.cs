/*
 * Tracks the objective of the current level and reports its outcome. Init reads the task type and
 * limits from config for a task id. Gameplay code updates the kill count, boss flag, finish flag
 * and elapsed time. Each outcome goes out through SetState as a completed flag plus a reason; with
 * no subscriber, the reporting calls do nothing.
 */
using UnityEngine;

public class MANTaskManager {

    public enum eTypeTask
    {
        ToFinish,
        Support,
        KillBoss,
        Time,
        KillEnemies,
        KillEnemiesByTime,
        RescueFriend,
        TheftAuto,
        KillTimes
    }

    /// <summary>
    /// InNeedTime is an alias with the same value as ByTime.
    /// </summary>
    public enum eTypeOver { ByTime, Support, Dead, Finish, Fuel, CompletedTask, InNeedTime = ByTime}

    public delegate void OnEvent(bool completed, eTypeOver type);
    public event OnEvent SetState;

    public eTypeTask currentTask;
    
    public bool needTime;
    public bool bossDead;
    public int killedEnemies;
    public int needValue;
    public bool finished;

    /// <summary>
    /// _timeSet is the limit that values written to TimeSet are compared with; _currentTime holds
    /// the last value written.
    /// </summary>
    float _timeSet;
    float _currentTime;

    public void Init(int id)
    {
        // An id of -1 loads nothing, so currentTask stays at its default, ToFinish (value 0), with
        // no time limit or kill target.
        if (id != -1)
        {
            SCRTasksRelations.TaskItem item = ConfigLoader.TaskRelations.Task(id);
            // A KillBoss task is treated as ToFinish when that level's rewardBluePrint is above 0.
            currentTask = (item.task == eTypeTask.KillBoss && ProgressCokies.levels.GetLevelByID(id).rewardBluePrint > 0) ? eTypeTask.ToFinish : item.task;

            // Time and TheftAuto use needValue as the time limit, while KillEnemiesByTime uses
            // needValue as the kill target and addValue as the time limit.
            if(currentTask == eTypeTask.Time || currentTask == eTypeTask.TheftAuto)
            {
                needTime = true;
                _timeSet = item.needValue;
            }
            else if(currentTask == eTypeTask.KillEnemies)
            {
                needValue = item.needValue;
            }
            else if(currentTask == eTypeTask.KillEnemiesByTime)
            {
                needValue = item.needValue;
                needTime = true;
                _timeSet = item.addValue;
            }
        }
    }

    public void OnKillEnemy()
    {
        killedEnemies++;
    }

    public void OnPlayerDead(eTypeOver over)
    {
        if(SetState != null)
            SetState(false, over);
    }

    public void OnPlayerFuel()
    {
        if (SetState != null)
            SetState(false, eTypeOver.Fuel);
    }

    /// <summary>
    /// finished is set even without subscribers. A false result is reported with CompletedTask as
    /// the reason; for example, KillEnemies with needValue 5 and 3 kills sends (false,
    /// CompletedTask).
    /// </summary>
    public void OnPlayerFinish()
    {
        finished = true;
        if (SetState != null)
        {
            bool canSend = false;
            switch (currentTask)
            {
                case eTypeTask.KillBoss:
                    canSend = bossDead;
                break;

                case eTypeTask.KillEnemies:
                    canSend = killedEnemies >= needValue;
                    break;
                    
                case eTypeTask.KillEnemiesByTime:
                    canSend = killedEnemies >= needValue;
                    break;
                default:
                    canSend = true;
                    break;

            }
            SetState(canSend, canSend ? eTypeOver.Finish : eTypeOver.CompletedTask);
        }
    }

    public void OnSupportDead()
    {
        if (currentTask == eTypeTask.Support && SetState != null)
            SetState(false, eTypeOver.Support);
    }

    /// <summary>
    /// Write-only. It fires ByTime at most once, because needTime is cleared first, and only when
    /// the value strictly exceeds the limit: with a limit of 60, writing 60 does nothing and 60.1
    /// fails the task.
    /// </summary>
    public float TimeSet
    {
        set
        {
            _currentTime = value;
            if (needTime && _currentTime > _timeSet && SetState != null)
            {
                needTime = false;
                SetState(false, eTypeOver.ByTime);
            }
        }
    }
    /// <summary>
    /// Returns -1 when there is no active time limit.
    /// </summary>
    public float NeedTime { get { return !needTime ? -1f : _timeSet; } }

    public void BossDefeated()
    {
        if (currentTask == eTypeTask.KillBoss && SetState != null)        
            SetState(true, eTypeOver.Finish);        
    }

    /// <summary>
    /// For kill tasks, a result that is not yet complete, does not come from a time-out and arrives
    /// after finishing becomes Finish once the kill target is met. complete is then set to true
    /// through the ref. All other results pass through unchanged.
    /// </summary>
    public eTypeOver GetFinishResultal(ref bool complete, eTypeOver myType)
    {
        if(currentTask == eTypeTask.KillEnemiesByTime || currentTask == eTypeTask.KillEnemies)
        {
            if(finished && !complete && myType != eTypeOver.ByTime)
            {
                complete = (killedEnemies >= needValue);
                if (complete) return eTypeOver.Finish;
            }
        }
        return myType;
    }
}
