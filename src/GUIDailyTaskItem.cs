/*
 * Shows one daily task row from a progress entry and its configured task. Init sets the
 * description, the reward icon and amount, and then either a progress bar, a claim button or a
 * completed label. Claiming marks the entry claimed, grants the reward, counts one more achieved
 * daily task and invokes onClaim so the owner can refresh. Refresh runs Init again with the stored
 * pair.
 */
using UnityEngine;
using UnityEngine.UI;


public class GUIDailyTaskItem : MonoBehaviour
{
    public Text Description;
    public Button Claim;
    public Image ProgressBar;
    public Text ProgressText;
    public Text RewardText;
    public GameObject CompletedText;
    public ProgressCokies.DailyTasks.DailyTaskItem dailyItem;
    private TaskItem taskItem;

    public GameObject coinIco;
    public GameObject goldIco;
    public GameObject fuelIco;

    public System.Action onClaim = () => { };

    private void Start()
    {
        // Added once in Start, so repeated Init calls do not stack listeners.
        Claim.onClick.AddListener(() => { SetClaimed(); });
    }

    public void Init(ProgressCokies.DailyTasks.DailyTaskItem dItem, TaskItem taskItem)
    {
        dailyItem = dItem;
        this.taskItem = taskItem;
        // The button is visible only for an unclaimed task whose count has reached needCount.
        Claim.gameObject.SetActive(!dItem.claimed && dItem.count >= taskItem.needCount);
        SetIco(taskItem.reward);
        RewardText.text = taskItem.countReward.ToString();
        var sDescription = SmartLocalization.MANLocalizationManager.Instance.GetWord(taskItem.description);
        // The localized text carries a * placeholder that is replaced by the target count.
        Description.text = sDescription.Replace("*", taskItem.needCount.ToString());
        if (!dItem.claimed)
        {
            CompletedText.gameObject.SetActive(false);
            if (dItem.count < taskItem.needCount)
            {
                // The cast avoids integer division; a count of 3 out of 5 gives a fill of 0.6 and
                // the text "3/5".
                ProgressBar.fillAmount = (float) dItem.count/taskItem.needCount;
                ProgressText.text = string.Format("{0}/{1}", dItem.count, taskItem.needCount);
            }
            ProgressBar.transform.parent.gameObject.SetActive(true);
            // Once count reaches needCount, the bar and text are hidden and only the claim button
            // remains.
            Claim.gameObject.SetActive(dItem.count >= taskItem.needCount);
            ProgressBar.gameObject.SetActive(dItem.count < taskItem.needCount);
            ProgressText.gameObject.SetActive(dItem.count < taskItem.needCount);
        }
        else
        {
            Claim.gameObject.SetActive(false);
            ProgressBar.gameObject.SetActive(false);
            ProgressBar.transform.parent.gameObject.SetActive(false);
            ProgressBar.fillAmount = 1;
            ProgressText.gameObject.SetActive(false);
            CompletedText.gameObject.SetActive(true);
        }
    }

    public void Refresh()
    {
        Init(dailyItem, taskItem);
    }

    private void SetClaimed()
    {
        dailyItem.claimed = true;
        RewardAll();
        Claim.gameObject.SetActive(false);
        ProgressBar.gameObject.SetActive(true);
        ProgressBar.fillAmount = 1;
        ProgressText.gameObject.SetActive(false);
        CompletedText.gameObject.SetActive(true);
        // Claiming also advances the dailyTasksAchieved entry, which another task row can track.
        ProgressCokies.Daily.dailyTasksAchieved.count++;
        onClaim.Invoke();
    }

    private void RewardAll()
    {
        // Only Coins, Gold and Fuel grant anything; any other reward type does nothing.
        switch (taskItem.reward)
        {
            case SCRDailyTasks.eTypeReward.Coins:
                ProgressCokies.shop.SetMoney(taskItem.countReward, "Daily Task Reward", "Daily task window");
                break;
            case SCRDailyTasks.eTypeReward.Gold:
                ProgressCokies.shop.AddPremMoney(taskItem.countReward, "Daily", "Daily task window");
                break;
            case SCRDailyTasks.eTypeReward.Fuel:
                GlobalGame.Instance.SetFuel(taskItem.countReward, "Daily", "Daily task window");
                break;
        }
    }

    private void SetIco(SCRDailyTasks.eTypeReward rew)
    {
        coinIco.SetActive(rew == SCRDailyTasks.eTypeReward.Coins);
        goldIco.SetActive(rew == SCRDailyTasks.eTypeReward.Gold);
        fuelIco.SetActive(rew == SCRDailyTasks.eTypeReward.Fuel);
    }
}
