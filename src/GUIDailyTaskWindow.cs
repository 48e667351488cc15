/*
 * Shows the daily task list and a countdown to the end of the current daily period. Start builds
 * one row per configured task whose progress entry is flagged showed, each cloned from a
 * prototype. A claim in any row refreshes every row and forwards onClaim. Update recomputes the
 * remaining seconds each frame; once the stored begin date is no longer today, it resets the daily
 * progress and refreshes the rows. Close is registered with the back-button manager while the
 * window is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GUIDailyTaskWindow : MonoBehaviour
{
    public GUIDailyTaskItem prototype;
    public Button closeBtn;
    public Button closeBtnTab;
    public Text timeText;
    /// <summary>
    /// Seconds left in a 24-hour period counted from beginDate; a period begun 10 hours ago gives
    /// 86400 - 36000 = 50400.
    /// </summary>
    public float time = 0;

    public System.Action onClose = () => { };
    public System.Action onClaim = () => { };

    List<GUIDailyTaskItem> items = new List<GUIDailyTaskItem>();
    private bool inited = false;

    private void Start()
    {
        Init();

        closeBtn.onClick.AddListener(() => { Close(); });
        closeBtnTab.onClick.AddListener(() => { Close(); });
    }

    /// <summary>
    /// On the first enable this runs before Start, so items is still empty and only the timer is
    /// computed.
    /// </summary>
    private void OnEnable()
    {
        Refresh();
        MANInputBackManager.Instance.RegisterAction(Close);
    }

    private void Close()
    {
        // Removes the back action that OnEnable registered, before hiding the window.
        MANInputBackManager.Instance.DestroyLast(Close);
        gameObject.SetActive(false);
        onClose();
    }

    private void Refresh()
    {
        var timehaf = System.DateTime.Now - ProgressCokies.Daily.beginDate;
        time = 60 * 60 * 24 - (float) timehaf.TotalSeconds;
        for (var i = 0; i < items.Count; i++)
        {
            items[i].Refresh();
        }
    }

    private void Init()
    {
        inited = true;
        var timehaf = System.DateTime.Now - ProgressCokies.Daily.beginDate;
        time = 60 * 60 * 24 - (float) timehaf.TotalSeconds;
        // The prototype is active while it is cloned so the clones start active; it is hidden
        // again at the end.
        prototype.gameObject.SetActive(true);
        foreach (var item in ConfigLoader.DailyTasks.tasks)
        {
            if (DailyItem(item.type).showed)
            {
                var go = Instantiate(prototype);
                go.transform.SetParent(prototype.transform.parent);
                go.transform.localScale = prototype.transform.localScale;
                go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, 0);
                go.Init(DailyItem(item.type), item);
                // Claiming any task changes dailyTasksAchieved, so every row is refreshed, not
                // only the claimed one.
                go.onClaim += () =>
                {
                    {
                        Refresh();
                        if (onClaim != null)
                            onClaim();
                    }
                };

                items.Add(go);
            }
        }

        prototype.gameObject.SetActive(false);
    }

    private void Update()
    {
        var timehaf = System.DateTime.Now - ProgressCokies.Daily.beginDate;
        time = 60 * 60 * 24 - (float) timehaf.TotalSeconds;
        // A change of calendar date resets the timer to a full day and resets the daily progress.
        if (ProgressCokies.Daily.beginDate.Date != System.DateTime.Now.Date)
        {
            time = 60*60*24;
            ProgressCokies.Daily.Refresh();
            Refresh();
        }

        // Splits seconds into hours, minutes and seconds; 3725 shows "01:02:05".
        timeText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int) (time/60/60), (int) (time/60%60), (int) (time%60));
    }


    public ProgressCokies.DailyTasks.DailyTaskItem DailyItem(SCRDailyTasks.eTypeTask task)
    {
        switch (task)
        {
            case SCRDailyTasks.eTypeTask.ChestsOpened:
                return ProgressCokies.Daily.chestsOpened;
            case SCRDailyTasks.eTypeTask.DailyTasks:
                return ProgressCokies.Daily.dailyTasksAchieved;
            case SCRDailyTasks.eTypeTask.FuelUsed:
                return ProgressCokies.Daily.fuelUsed;
            case SCRDailyTasks.eTypeTask.KamikadzeKilled:
                return ProgressCokies.Daily.kamikadzeKilled;
            case SCRDailyTasks.eTypeTask.LaunchedRockets:
                return ProgressCokies.Daily.launchedRockets;
            case SCRDailyTasks.eTypeTask.MissionPassed:
                return ProgressCokies.Daily.missionPassed;
            case SCRDailyTasks.eTypeTask.MotorcycleKilled:
                return ProgressCokies.Daily.motorcyclesKilled;
            case SCRDailyTasks.eTypeTask.Upgrade:
                return ProgressCokies.Daily.upgrades;
        }
        // Types without a mapped entry return null.
        return null;
    }
}
