/*
 * Displays one multi-stage mission row. The row shows the description with the current target put
 * in place of '*', the next reward amount and icon, and one of three states: a progress bar with
 * "value/target" text, a Claim button once the target is reached, or a completed marker. Init
 * binds a save record and a mission definition, and Refresh redraws from those stored references.
 * A Claim click advances the save's stage counter, pays that stage's reward, raises OnComplete
 * after the last stage and redraws. CountComplited indexes the per-stage arrays while a stage is
 * in progress; once isComplete is set, CountComplited minus one addresses the last claimed stage.
 */
using Security;
using SmartLocalization;
using System;
using UnityEngine;
using UnityEngine.UI;

public class GUIGameMissionItem : MonoBehaviour
{
    /// <summary>
    /// Starts as an empty delegate, so invoking it is harmless until a handler is assigned;
    /// SetClaimed raises it once the final stage is claimed.
    /// </summary>
    public Action OnComplete = delegate { };
    public GameObject CompletedText;
    public Text Description;
    public Button Claim;
    public Image ProgressBar;
    public Text ProgressText;
    public Text RewardText;
    /// <summary>
    /// SetClaimed advances CountComplited and sets isComplete on this record; MyValues is the
    /// progress compared against the current stage's target.
    /// </summary>
    public ProgressCokies.GameMission.GameMissionItem missionSave;
    /// <summary>
    /// needValue and rewards are per-stage arrays indexed by CountComplited, and countMission is
    /// the stage count that marks completion.
    /// </summary>
    private SCRDailyMission.DailyMission mymission;
    public GameObject parentPbr;
    /// <summary>
    /// SetIco keeps only the icon matching the mission's reward type active and hides the rest.
    /// </summary>
    public GameObject coinIco;
    public GameObject goldIco;
    public GameObject fuelIco;
    public GameObject bparIco;
    public GameObject bpdmIco;
    public GameObject bpenIco;
    public GameObject bpflIco;
    public GameObject bpc4Ico;

    void Start()
    {
        // Each click goes to SetClaimed, which does nothing once the mission is complete.
        Claim.onClick.AddListener(()=> { SetClaimed(); });
    }

    /// <summary>
    /// Stores both references for later use by SetClaimed, Refresh and isComplete, so it must run
    /// before the Claim button can be clicked.
    /// </summary>
    public void Init(ProgressCokies.GameMission.GameMissionItem save, SCRDailyMission.DailyMission mission)
    {
        missionSave = save;
        mymission = mission;
        if (!save.isComplete)
        {
            if (save.MyValues >= mission.needValue[save.CountComplited] && !save.isComplete)
                Claim.gameObject.SetActive(true);

            SetIco(mission.rewardType);
            RewardText.text = "+"+ mymission.rewards[save.CountComplited].ToString();
            Description.text = mymission.description;

            // GetWord is looked up with the raw description as key, and an empty result falls back
            // to the raw text. In both cases '*' is replaced by the stage target, so a text with
            // '*' and a target of 5 shows 5 in its place.
            string localizeDesc = MANLocalizationManager.Instance.GetWord(mymission.description);
            if (localizeDesc.Length == 0)
            {
                Description.text = mission.description.Replace("*", mission.needValue[save.CountComplited].ToString());
            }
            else
            {
                Description.text = localizeDesc.Replace("*", mission.needValue[save.CountComplited].ToString());
            }

            if (!save.isComplete)
            {
                CompletedText.gameObject.SetActive(false);
                if (save.MyValues < mission.needValue[save.CountComplited])
                {
                    ProgressBar.fillAmount = (float)save.MyValues / (float)mission.needValue[save.CountComplited];
                    ProgressText.text = String.Format("{0}/{1}", save.MyValues, mission.needValue[save.CountComplited]);
                }

                // The bar's parent stays visible even when the bar itself is hidden because the
                // target is reached.
                ProgressBar.transform.parent.gameObject.SetActive(true);
                // Claim and the bar are mutually exclusive: one test decides which of the two
                // shows.
                Claim.gameObject.SetActive(save.MyValues >= mission.needValue[save.CountComplited]);
                ProgressBar.gameObject.SetActive(save.MyValues < mission.needValue[save.CountComplited]);
                ProgressText.gameObject.SetActive(save.MyValues < mission.needValue[save.CountComplited]);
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
        else
        {
            // Here CountComplited has been advanced past the last claimed stage, so minus one
            // shows that stage's target and reward next to the completed marker.
            string localizeDesc = MANLocalizationManager.Instance.GetWord(mymission.description);
            if (localizeDesc.Length == 0)
            {
                Description.text = mymission.description.Replace("*", mymission.needValue[missionSave.CountComplited - 1].ToString());
            }
            else
            {
                Description.text = localizeDesc.Replace("*", mymission.needValue[missionSave.CountComplited - 1].ToString());
            }
            RewardText.text = "+"+ mission.rewards[save.CountComplited - 1].ToString();
            SetIco(mission.rewardType);
            Claim.gameObject.SetActive(false);
            ProgressBar.gameObject.SetActive(false);
            ProgressBar.transform.parent.gameObject.SetActive(false);
            ProgressBar.fillAmount = 1;
            ProgressText.gameObject.SetActive(false);
            CompletedText.gameObject.SetActive(true);
        }

        // parentPbr is optional. The && short-circuits, so needValue is never indexed with
        // CountComplited once the mission is complete.
        if (parentPbr != null)
            parentPbr.SetActive(!save.isComplete && save.MyValues < mission.needValue[save.CountComplited]);

    }

    /// <summary>
    /// The counter must be incremented before RewardAll, which pays rewards[CountComplited - 1],
    /// the stage just claimed. For example, with countMission 3, CountComplited goes from 0 to 1,
    /// rewards[0] is paid and Refresh shows stage 1. Going from 2 to 3 sets isComplete and raises
    /// OnComplete before payment. The reached target is not checked here; Claim is only shown once
    /// it is reached.
    /// </summary>
    public void SetClaimed()
    {
        if (!missionSave.isComplete)
        {
            missionSave.CountComplited++;
            if (missionSave.CountComplited >= mymission.countMission)
            {
                missionSave.isComplete = true;
                OnComplete?.Invoke();
            }
            RewardAll();
            Refresh();
        }
    }

    /// <summary>
    /// Redraws with the same rules as Init, but from the stored missionSave and mymission.
    /// SetClaimed calls it after each claim.
    /// </summary>
    public void Refresh()
    {
        if (!missionSave.isComplete)
        {
            if (missionSave.MyValues >= mymission.needValue[missionSave.CountComplited])
                Claim.gameObject.SetActive(true);

            SetIco(mymission.rewardType);
            RewardText.text = "+" + mymission.rewards[missionSave.CountComplited].ToString();

            string localizeDesc = MANLocalizationManager.Instance.GetWord(mymission.description);
            if (localizeDesc.Length == 0)
            {
                Description.text = mymission.description.Replace("*", mymission.needValue[missionSave.CountComplited].ToString());
            }
            else
            {
                Description.text = localizeDesc.Replace("*", mymission.needValue[missionSave.CountComplited].ToString());
            }

            if (!missionSave.isComplete)
            {
                CompletedText.gameObject.SetActive(false);
                if (missionSave.MyValues < mymission.needValue[missionSave.CountComplited])
                {
                    ProgressBar.fillAmount = (float)missionSave.MyValues / (float)mymission.needValue[missionSave.CountComplited];
                    ProgressText.text = String.Format("{0}/{1}", missionSave.MyValues, mymission.needValue[missionSave.CountComplited]);
                }

                ProgressBar.transform.parent.gameObject.SetActive(true);
                Claim.gameObject.SetActive(missionSave.MyValues >= mymission.needValue[missionSave.CountComplited]);
                ProgressBar.gameObject.SetActive(missionSave.MyValues < mymission.needValue[missionSave.CountComplited]);
                ProgressText.gameObject.SetActive(missionSave.MyValues < mymission.needValue[missionSave.CountComplited]);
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
        else
        {
            // Completed state: the last claimed stage's target and reward stay shown, and the bar,
            // progress text and Claim are hidden.
            string localizeDesc = MANLocalizationManager.Instance.GetWord(mymission.description);
            if (localizeDesc.Length == 0)
            {
                Description.text = mymission.description.Replace("*", mymission.needValue[missionSave.CountComplited - 1].ToString());
            }
            else
            {
                Description.text = localizeDesc.Replace("*", mymission.needValue[missionSave.CountComplited - 1].ToString());
            }
            RewardText.text = "+"+ mymission.rewards[missionSave.CountComplited - 1].ToString();
            SetIco(mymission.rewardType);
            Claim.gameObject.SetActive(false);
            ProgressBar.gameObject.SetActive(false);
            ProgressBar.transform.parent.gameObject.SetActive(false);
            ProgressBar.fillAmount = 1;
            ProgressText.gameObject.SetActive(false);
            CompletedText.gameObject.SetActive(true);
        }
        // As in Init, the short-circuit avoids indexing needValue when complete.
        if (parentPbr != null)
            parentPbr.SetActive(!missionSave.isComplete && missionSave.MyValues < mymission.needValue[missionSave.CountComplited]);

    }

    /// <summary>
    /// Rebinds the row to new records by running Init again.
    /// </summary>
    public void Refresh(ProgressCokies.GameMission.GameMissionItem save, SCRDailyMission.DailyMission mission)
    {
        Init(save, mission);
    }

    /// <summary>
    /// Reads through missionSave, so Init must have run first.
    /// </summary>
    public bool isComplete
    {
        get
        {
            return missionSave.isComplete;
        }
    }

    /// <summary>
    /// Pays rewards[CountComplited - 1], cast to int, into the store chosen by rewardType. Each
    /// paid type except BluePrint4 adds one entry to an animation list, and the list is then passed
    /// to the upper panel. BluePrint4 adds to cars[4].BluePrint and queues no entry. An unmatched
    /// type pays nothing but still passes the empty list.
    /// </summary>
    private void RewardAll()
    {
        var _uplist = new System.Collections.Generic.List<GUIShopPanel.UpAnimation>();

        switch (mymission.rewardType)
        {
            case SCRDailyMission.eTypeReward.Coins:
                // The string arguments are labels handed through to the shop call together with
                // the amount.
                ProgressCokies.shop.SetMoney((int)mymission.rewards[missionSave.CountComplited - 1], "Daily Task Reward", "Daily task window");
                _uplist.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.Coins, (int)mymission.rewards[missionSave.CountComplited - 1]));
                break;
            case SCRDailyMission.eTypeReward.Gold:
                ProgressCokies.shop.AddPremMoney((int)mymission.rewards[missionSave.CountComplited - 1], "Daily", "Daily task window");
                _uplist.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.Premium, (int)mymission.rewards[missionSave.CountComplited - 1]));
                break;
            case SCRDailyMission.eTypeReward.Fuel:
                GlobalGame.Instance.SetFuel((int)mymission.rewards[missionSave.CountComplited - 1], "Daily", "Daily task window");
                _uplist.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.Fuel, (int)mymission.rewards[missionSave.CountComplited - 1]));
                break;
            case SCRDailyMission.eTypeReward.BluePrintArmor:
                ProgressCokies.shop.bluePrintArmor += (int)mymission.rewards[missionSave.CountComplited - 1];
                _uplist.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.BlArror, (int)mymission.rewards[missionSave.CountComplited - 1]));
                break;
            case SCRDailyMission.eTypeReward.BluePrintDamage:
                ProgressCokies.shop.bluePrintDamage += (int)mymission.rewards[missionSave.CountComplited - 1];
                _uplist.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.BlDamege, (int)mymission.rewards[missionSave.CountComplited - 1]));
                break;
            case SCRDailyMission.eTypeReward.BluePrintEngine:
                ProgressCokies.shop.bluePrintSpeed += (int)mymission.rewards[missionSave.CountComplited - 1];
                _uplist.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.BlEngine, (int)mymission.rewards[missionSave.CountComplited - 1]));
                break;
            case SCRDailyMission.eTypeReward.BluePrintFuel:
                ProgressCokies.shop.bluePrintFuel += (int)mymission.rewards[missionSave.CountComplited - 1];
                _uplist.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.BlFuel, (int)mymission.rewards[missionSave.CountComplited - 1]));
                break;
            case SCRDailyMission.eTypeReward.BluePrint4:
                ProgressCokies.shop.cars[4].BluePrint += (int)mymission.rewards[missionSave.CountComplited - 1];
                break;
            default:
                break;
        }
        GUIUpperPanel.Instance._shopPanelAnimationUpPlay(_uplist);
    }

    /// <summary>
    /// Exactly one icon ends up active when rew matches one of the eight listed types, and none
    /// otherwise.
    /// </summary>
    private void SetIco(SCRDailyMission.eTypeReward rew)
    {
        coinIco.SetActive(rew == SCRDailyMission.eTypeReward.Coins);
        goldIco.SetActive(rew == SCRDailyMission.eTypeReward.Gold);
        fuelIco.SetActive(rew == SCRDailyMission.eTypeReward.Fuel);
        bparIco.SetActive(rew == SCRDailyMission.eTypeReward.BluePrintArmor);
        bpdmIco.SetActive(rew == SCRDailyMission.eTypeReward.BluePrintDamage);
        bpenIco.SetActive(rew == SCRDailyMission.eTypeReward.BluePrintEngine);
        bpflIco.SetActive(rew == SCRDailyMission.eTypeReward.BluePrintFuel);
        bpc4Ico.SetActive(rew == SCRDailyMission.eTypeReward.BluePrint4);
    }

}
