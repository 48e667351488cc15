/*
 * Runs the chest-reward step of the finish window for the current task. GetRewardFromBox picks
 * which configured reward the earned box grants and credits it to the saved progress: money,
 * blueprints, fuel, premium currency or a daily-mission counter. It then advances the level's box
 * counter. When the component is enabled, PlayAnimation shows the earned box and starts its
 * jiggle; a click on the matching button opens it, waits on animator states and then shows or
 * counts up the amount. Deactivate ends the step by calling OnCompleteReward, requesting an
 * interstitial ad and wiring the exit and reset buttons. lastOpenBox and _isLastBox are shared
 * between granting and display, so GetRewardFromBox must run before enabling for the display to
 * match the grant.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RewardWinBox : MonoBehaviour
{
    /// <summary>
    /// One container per box, indexed like AnimatorBox and buttonBox; PlayAnimation hides the
    /// containers before the earned box and shows the earned one.
    /// </summary>
    public GameObject[] parents;
    public Animator[] AnimatorBox;
    /// <summary>
    /// Set by the first valid click; ClickRewardBox ignores further clicks until OnDisable clears
    /// it.
    /// </summary>
    private bool isClick;
    /// <summary>
    /// Guard so StartSpawnBox starts the box animation only once per enable.
    /// </summary>
    private bool isFirstStart;
    private bool clickReward;
    private bool _isLastBox;
    private bool permisionClick;
    [SerializeField] private Animator FinishWindowAnimator;
    /// <summary>
    /// Cards filled in Start by reward index, so this needs at least as many entries as the task
    /// has rewards.
    /// </summary>
    public CardRewardInfo[] contextReward;
    public GameObject[] StartBoxOpen;
    public Button[] rewardButton;
    public Button[] buttonBox;
    /// <summary>
    /// Task rewards sorted by StartValues in Start and used for the cards; granting in
    /// GetRewardFromBox reads task.rewards directly.
    /// </summary>
    public DPRewards.Reward[] levelRewards;
    /// <summary>
    /// Multiplier applied to every amount while _isLastBox holds, e.g. Suma 50 becomes 100.
    /// </summary>
    private int _multiLastBox = 2;
    [SerializeField] private float localWait = 0.35f;

    /// <summary>
    /// Both callbacks start as empty lambdas, so they can be invoked without a null check.
    /// </summary>
    public Action OnCompleteReward = () => { };
    public Action<int> OnMoneyBox = a => { };
    /// <summary>
    /// Index into the task rewards granted by GetRewardFromBox; -1 means it has not run on this
    /// instance, and PlayAnimation then falls back to the saved counter.
    /// </summary>
    [HideInInspector]
    private int lastOpenBox = -1;

    /// <summary>
    /// Resolved through the HUD singleton on each access.
    /// </summary>
    public FinishWindow finishWindows
    {
        get { return LogicHUDController.Instance.HUD.FinishResult; }
    }

    /// <summary>
    /// Unscaled seconds WaitJiggleBox waits after the jiggle state starts before firing
    /// TapToContinue.
    /// </summary>
    [SerializeField] private float TimeWaitSpawn;

    private void Awake()
    {
        // Falls back to the finish window's own Animator when none is assigned in the Inspector.
        if (FinishWindowAnimator == null)
        {
            FinishWindowAnimator = finishWindows.GetComponent<Animator>();
        }
    }

    public void Start()
    {
        if (buttonBox != null)
        {
            for (int i = 0; i < buttonBox.Length; i++)
            {
                // Copy of the loop variable so each listener passes its own box index rather than
                // the final value of i.
                int index = i;
                buttonBox[i].onClick.AddListener(() => ClickRewardBox(index));
            }
        }

        levelRewards = ConfigLoader.TaskRelations.Task(MANBaseManager.taskId).rewards;

        var com = new ComparerReward();
        // Ascending by StartValues, so card 0 shows the reward with the smallest StartValues.
        Array.Sort(levelRewards, com);

        if (contextReward != null)
        {
            for (int i = 0; i < levelRewards.Length; i++)
            {
                var reward = levelRewards[i];
                contextReward[i].SetInfoCard(reward.TypeReward, reward.Suma);
            }

            // For the last box the final card is overwritten with the reward chosen in
            // GetRewardFromBox, doubled by _multiLastBox.
            if (_isLastBox)
            {
                var reward = levelRewards[lastOpenBox];
                contextReward[contextReward.Length - 1].SetInfoCard(reward.TypeReward, reward.Suma * _multiLastBox);
            }
        }
    }

    public void OnEnable()
    {
        StartSpawnBox();
    }

    /// <summary>
    /// Orders rewards by StartValues alone; Array.Sort is not stable, so equal values keep no
    /// defined order.
    /// </summary>
    public class ComparerReward : IComparer<DPRewards.Reward>
    {
        public int Compare(DPRewards.Reward x, DPRewards.Reward y)
        {
            return x.StartValues.CompareTo(y.StartValues);
        }
    }

    public void GetRewardFromBox()
    {
        var items = ProgressCokies.levels.GetLevelByID(MANBaseManager.taskId);
        var task = ConfigLoader.TaskRelations.Task(MANBaseManager.taskId);

        // A counter above the reward count means every box was already given, so nothing is
        // granted.
        if (items.rewardBluePrint > task.rewards.Length)
            return;
        // A counter equal to the reward count marks the last box, whose reward index is chosen
        // below instead of being the counter.
        _isLastBox = items.rewardBluePrint == task.rewards.Length;

        lastOpenBox = items.rewardBluePrint;

        if (_isLastBox)
        {
            // Counts levels whose saved counter already stands at 4. With none, the last box
            // grants reward 2; with one, it grants reward 1; otherwise it grants a random one.
            int index = ProgressCokies.levels.levelTasks.FindAll(w => w.rewardBluePrint == 4).Count;
            switch (index)
            {
                case 0: //first  
                    lastOpenBox = 2;
                    break;
                case 1: //second
                    lastOpenBox = 1;
                    break;
                default: //random
                    // The integer Random.Range excludes its upper bound; the loop redraws until
                    // the pick differs from the previous random pick, so consecutive random last
                    // boxes never repeat an index.
                    lastOpenBox = UnityEngine.Random.Range(0, task.rewards.Length);
                    while (lastOpenBox == ProgressCokies.progressGame.lastRandomBox)
                    {
                        lastOpenBox = UnityEngine.Random.Range(0, task.rewards.Length);
                    }

                    ProgressCokies.progressGame.lastRandomBox = lastOpenBox;
                    break;

            }
        }

        // Daily-mission counters keyed by the box counter before the increment: 0 wood, 1 silver,
        // 2 gold, 3 last box.
        switch (items.rewardBluePrint)
        {
            case 0: //WoodBox
                ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.BoxOpenWood).MyValues++;
                break;

            case 1: //SilverBox
                ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.BoxOpenSilver).MyValues++;
                break;

            case 2: //GoldBox
                ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.BoxOpenGold).MyValues++;
                break;

            case 3: //LastBox
                ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.LastBox).MyValues++;
                break;
            default:
                break;
        }

        // The Exactor config is chosen by day modulo the list size, e.g. day 7 with 5 configs
        // picks entry 2; valBP names the blueprint type it wants and valCoef its target.
        int iUniqueMission = ConfigLoader.UniqueMission.listMission.Count;
        var coefConfig = ConfigLoader.UniqueMission.listMission[ProgressCokies.gamesMission.dayMissionExactor % iUniqueMission];
        int valCoef = coefConfig.needElements[ProgressCokies.gamesMission.indexCoefExactor].valueNeed;
        var valBP = coefConfig.needElements[ProgressCokies.gamesMission.indexCoefExactor].BluePrintNeed;
        var ekzaxteMission = ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.Exactor);

        switch (task.rewards[lastOpenBox].TypeReward)
        {
            case "Money":
                // Suma times 2 while doubleCoins still lies in the future (UTC), times the
                // last-box multiplier; e.g. 50 with both gives 200.
                ProgressCokies.shop.SetMoney(
                    task.rewards[lastOpenBox].Suma * (ProgressCokies.progressGame.doubleCoins >= DateTime.UtcNow ? 2 : 1) * (!_isLastBox ? 1 : _multiLastBox),
                    "Reward on finish", "Finish Window");
                // Listeners receive the amount without the doubleCoins factor.
                OnMoneyBox(task.rewards[lastOpenBox].Suma * (!_isLastBox ? 1 : _multiLastBox));
                break;
            case "BluePrintArmor":
                // A blueprint reward feeds the Exactor mission only while it is in use for this
                // type, incomplete and below target; otherwise it goes to shop stock.
                if (ProgressCokies.gamesMission.isUseExactor && valBP == "BluePrintArmor" && !ekzaxteMission.isComplete
                    && ekzaxteMission.MyValues < valCoef)
                {
                    ekzaxteMission.MyValues +=
                        task.rewards[lastOpenBox].Suma * (!_isLastBox ? 1 : _multiLastBox);
                    // Overflow goes to stock. For example, with target 10, progress 8 and Suma 3
                    // on the last box, progress reaches 14, 4 go to the shop and progress is
                    // clamped to 10.
                    if (ekzaxteMission.MyValues > valCoef)
                    {
                        ProgressCokies.shop.bluePrintArmor += ekzaxteMission.MyValues - valCoef;
                        ekzaxteMission.MyValues = valCoef;
                    }
                }
                else
                {
                    ProgressCokies.shop.bluePrintArmor +=
                        task.rewards[lastOpenBox].Suma * (!_isLastBox ? 1 : _multiLastBox);
                }
                break;
            case "BluePrintFuel":
                if (ProgressCokies.gamesMission.isUseExactor && valBP == "BluePrintFuel" && !ekzaxteMission.isComplete
                    && ekzaxteMission.MyValues < valCoef)
                {
                    ekzaxteMission.MyValues +=
                        task.rewards[lastOpenBox].Suma * (!_isLastBox ? 1 : _multiLastBox);
                    if (ekzaxteMission.MyValues > valCoef)
                    {
                        ProgressCokies.shop.bluePrintFuel += ekzaxteMission.MyValues - valCoef;
                        ekzaxteMission.MyValues = valCoef;
                    }
                }
                else
                {
                    ProgressCokies.shop.bluePrintFuel +=
                        task.rewards[lastOpenBox].Suma * (!_isLastBox ? 1 : 2);
                }

                break;
            // Engine blueprints are credited to the bluePrintSpeed stock.
            case "BluePrintEngine":
                if (ProgressCokies.gamesMission.isUseExactor && valBP == "BluePrintEngine" && !ekzaxteMission.isComplete
                    && ekzaxteMission.MyValues < valCoef)
                {
                    ekzaxteMission.MyValues +=
                        task.rewards[lastOpenBox].Suma * (!_isLastBox ? 1 : _multiLastBox);
                    if (ekzaxteMission.MyValues > valCoef)
                    {
                        ProgressCokies.shop.bluePrintSpeed += ekzaxteMission.MyValues - valCoef;
                        ekzaxteMission.MyValues = valCoef;
                    }
                }
                else
                {
                    ProgressCokies.shop.bluePrintSpeed +=
                        task.rewards[lastOpenBox].Suma * (!_isLastBox ? 1 : _multiLastBox);
                }

                break;
            case "BluePrintDamage":
                if (ProgressCokies.gamesMission.isUseExactor && valBP == "BluePrintDamage" && !ekzaxteMission.isComplete
                    && ekzaxteMission.MyValues < valCoef)
                {
                    ekzaxteMission.MyValues +=
                        task.rewards[lastOpenBox].Suma * (!_isLastBox ? 1 : _multiLastBox);
                    if (ekzaxteMission.MyValues > valCoef)
                    {
                        ProgressCokies.shop.bluePrintDamage += ekzaxteMission.MyValues - valCoef;
                        ekzaxteMission.MyValues = valCoef;
                    }
                }
                else
                {
                    ProgressCokies.shop.bluePrintDamage +=
                        task.rewards[lastOpenBox].Suma * (!_isLastBox ? 1 : _multiLastBox);
                }

                break;
            case "Fuel":
                GlobalGame.Instance.SetFuel(
                    task.rewards[lastOpenBox].Suma * (!_isLastBox ? 1 : _multiLastBox),
                    "Reward on Finish", "Finish Window");
                break;
            case "Prem":
                ProgressCokies.shop.AddPremMoney(
                    task.rewards[lastOpenBox].Suma * (!_isLastBox ? 1 : _multiLastBox),
                    "Reward on Finish", "Finish Window");
                break;
            default:
                break;
        }
        // Incremented after granting; ClickRewardBox subtracts one to find the box that may be
        // opened.
        items.rewardBluePrint++;
    }

    public void StartSpawnBox()
    {
        if (isFirstStart) return;
        isFirstStart = true;
        // A task id of -1 shows no box at all.
        if (MANBaseManager.taskId != -1)
        {
            StartCoroutine(PlayAnimation());
        }
    }

    private void OnDisable()
    {
        // Animators are disabled and flags cleared so the next enable replays the sequence from
        // the start.
        for (int i = 0; i < AnimatorBox.Length; i++)
        {
            AnimatorBox[i].enabled = false;
        }

        isFirstStart = false;
        clickReward = false;
        isClick = false;
    }

    public void ClickRewardBox(int boxClick)
    {

        // GetRewardFromBox has already incremented the counter, so counter minus one is the only
        // clickable box.
        var lastBox = ProgressCokies.levels.GetLevelByID(MANBaseManager.taskId).rewardBluePrint - 1;
        if (isClick || lastBox != boxClick)
        {
            // A wrong box plays an error sound; a repeated click on the right box is ignored
            // silently.
            if (lastBox != boxClick)
            {
                MusicManager.ClickBadBox();
            }

            return;
        }

        // Stopping the jiggle wait keeps TapToContinue from firing after the box has started
        // opening.
        FinishWindowAnimator.SetTrigger("GetBackTap");
        if (TapToOpen != null)
        {
            StopCoroutine(TapToOpen);
        }

        MusicManager.SetButtonMusic();
        MusicManager.SetOpenBox();
        isClick = true;
        AnimatorBox[boxClick].SetTrigger("if_opened");
        StartCoroutine(FinishActionOpenBox(boxClick));
    }

    /// <summary>
    /// The jiggle wait started by PlayAnimation, held so ClickRewardBox can stop it.
    /// </summary>
    private IEnumerator TapToOpen;
    IEnumerator WaitJiggleBox(Animator animation)
    {
        // Polls animator layer 0 every frame; the countdown below uses unscaled time, so it runs
        // even when Time.timeScale is 0.
        while (!animation.GetCurrentAnimatorStateInfo(0).IsName("Chest_jiggle"))
        {
            yield return new WaitForEndOfFrame();
        }

        float currentTime = 0;

        while (currentTime < TimeWaitSpawn)
        {
            currentTime += Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
        }


        FinishWindowAnimator.SetTrigger("TapToContinue");
    }

    /// <summary>
    /// Waits for CardActivated, then moves the card's parent to z -1000 over 0.8 s and hides the
    /// card; Vector3.Lerp clamps t, so the final frame past maxTime lands exactly on the target.
    /// </summary>
    IEnumerator FlyCard(Animator animation)
    {
        while (!animation.GetCurrentAnimatorStateInfo(0).IsName("CardActivated"))
        {
            yield return new WaitForEndOfFrame();
        }

        float currentTime = 0;
        float maxTime = 0.8f;

        var posParant = animation.transform.parent.transform.position;
        var finParant = new Vector3(animation.transform.parent.transform.position.x,
            animation.transform.parent.transform.position.y, -1000);

        while (currentTime < maxTime)
        {
            currentTime += Time.unscaledDeltaTime;
            animation.transform.parent.transform.position =
                Vector3.Lerp(posParant, finParant, (float) currentTime / maxTime);
            yield return new WaitForEndOfFrame();
        }

        animation.gameObject.SetActive(false);
    }

    /// <summary>
    /// Waits for the opening state plus 0.7 unscaled seconds before the reward effects;
    /// permisionClick is set only after that.
    /// </summary>
    IEnumerator WaitPlayOpenBox(Animator anim, int indexBox = 0)
    {
        var currentTime = 0f;
        while (!anim.GetCurrentAnimatorStateInfo(0).IsName("Chest_opening"))
        {
            yield return null;
        }

        float maxTime = 0.7f;
        while (currentTime < maxTime)
        {
            currentTime += Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
        }

        GetMyReward(indexBox);
        permisionClick = true;
    }

    /// <summary>
    /// Only plays sounds and particles; includeInactive true lets it find a disabled particle
    /// child.
    /// </summary>
    private void GetMyReward(int indexBox)
    {
        MusicManager.SetButtonMusic();
        clickReward = true;
        MusicManager.SoundRewardInBox();
        ParticleSystem particle = AnimatorBox[indexBox].GetComponentInChildren<ParticleSystem>(true);
        if (particle != null)
        {
            particle.gameObject.SetActive(true);
        }


        var items = ProgressCokies.levels.GetLevelByID(MANBaseManager.taskId);

        var mission = levelRewards;
    }

    /// <summary>
    /// After a 1.5 s delay, counts the finish-window money text from startmoney to startmoney +
    /// addmoney.
    /// </summary>
    public IEnumerator StartMoneySet(int startmoney, int addmoney)
    {
        float currectTime = 0;
        float maxTime = 1.5f;
        while (currectTime < maxTime)
        {
            currectTime += Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
        }

        yield return StartCoroutine(finishWindows.SetMoney(finishWindows.Money, startmoney, startmoney + addmoney,
            Vector3.one, 1.8f, 0f));
    }

    /// <summary>
    /// After the same delay, shows the chest-opened state, counts the reward text and then finishes
    /// via Deactivate.
    /// </summary>
    public IEnumerator StartMoneyReward(int startmoney, int addmoney)
    {
        float currectTime = 0;
        float maxTime = 1.5f;
        while (currectTime < maxTime)
        {
            currectTime += Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
        }

        FinishWindowAnimator.SetTrigger("RewardChest_opened");
        yield return StartCoroutine(finishWindows.SetMoney(finishWindows.RewardBoxText, startmoney,
            startmoney + addmoney, Vector3.one, 1.8f, 0f));

        // Runs on the HUD controller, so it completes even if this object is deactivated, which
        // would stop coroutines started here.
        LogicHUDController.Instance.StartCoroutine(Deactivate());
    }

    private IEnumerator Deactivate()
    {
        yield return new WaitForEndOfFrame();
        OnCompleteReward();
        AdvertWrapper.instance.RequestInterstitialAd(null, null);
        // Shows the exit button and its parent, hides the reset button and attaches both click
        // handlers.
        LogicHUDController.Instance.HUD.ExitFinich.gameObject.SetActive(true);
        LogicHUDController.Instance.HUD.ExitFinich.transform.parent.gameObject.SetActive(true);
        LogicHUDController.Instance.HUD.ResetFinich.gameObject.SetActive(false);
        LogicHUDController.Instance.HUD.ResetFinich.onClick.AddListener(() =>
            LogicHUDController.Instance.ClickHandlerReset());
        LogicHUDController.Instance.HUD.ExitFinich.onClick.AddListener(() =>
            LogicHUDController.Instance.ClickHandlerExit());

    }

    private IEnumerator FinishActionOpenBox(int index)
    {
        yield return StartCoroutine(WaitPlayOpenBox(AnimatorBox[index], index));

        var mission = ConfigLoader.TaskRelations.Task(MANBaseManager.taskId).rewards;


        // For the last box the button index differs from the reward index, so the index chosen at
        // grant time is used.
        index = !_isLastBox ? index : lastOpenBox;
        switch (mission[index].TypeReward)
        {
            case "Money":
                int result;
                // With numeric money text, both counters start in parallel without waiting; e.g.
                // text "120" and Suma 50 count 120 to 170 and 0 to 50. The doubleCoins factor is
                // not shown.
                if (int.TryParse(LogicHUDController.Instance.HUD.FinishResult.Money.text, out result))
                {
                    StartCoroutine(StartMoneySet(result,
                        mission[index].Suma * (!_isLastBox ? 1 : _multiLastBox)));
                    StartCoroutine(StartMoneyReward(0,
                        mission[index].Suma * (!_isLastBox ? 1 : _multiLastBox)));
                }
                else
                {
                    // Non-numeric text cannot be animated, so " + N" is appended instead.
                    FinishWindowAnimator.SetTrigger("RewardChest_opened");
                    LogicHUDController.Instance.HUD.FinishResult.Money.text +=
                        string.Format(" + {0}", mission[index].Suma * (!_isLastBox ? 1 : _multiLastBox));
                    LogicHUDController.Instance.HUD.FinishResult.RewardBoxText.text =
                        string.Format("+ {0}", mission[index].Suma * (!_isLastBox ? 1 : _multiLastBox));
                    LogicHUDController.Instance.StartCoroutine(Deactivate());
                }

                break;

            // Other reward types only show "+ N" on the chest text.
            default:
                FinishWindowAnimator.SetTrigger("RewardChest_opened");
                LogicHUDController.Instance.HUD.FinishResult.RewardBoxText.text =
                    string.Format("+ {0}", mission[index].Suma * (!_isLastBox ? 1 : _multiLastBox));
                LogicHUDController.Instance.StartCoroutine(Deactivate());
                break;
        }
    }

    private IEnumerator PlayAnimation()
    {
        int openBox = 0;
        // Without a grant on this instance the saved counter decides; the last box is always shown
        // at slot 3.
        if (lastOpenBox == -1)
        {
            openBox = ProgressCokies.levels.GetLevelByID(MANBaseManager.taskId).rewardBluePrint;
        }
        else
        {
            openBox = !_isLastBox ? lastOpenBox : 3;
        }

        // Hides every box before the one to show.
        for (int i = 0; i < openBox; i++)
        {
            parents[i].gameObject.SetActive(false);
        }

        // At 4 or more there is no box left to show, so the step finishes at once.
        if (openBox >= 4)
        {
            LogicHUDController.Instance.StartCoroutine(Deactivate());
            yield break;
        }
        else
        {
            var config = ConfigLoader.TaskRelations.Task(MANBaseManager.taskId);
            // The reward box image uses the type of the reward at lastOpenBox.
            finishWindows.SetImageRewardBox(config.rewards[lastOpenBox].TypeReward);
            parents[openBox].gameObject.SetActive(true);

            AnimatorBox[openBox].enabled = true;
            // Kept in TapToOpen so a click can stop the wait before TapToContinue fires.
            TapToOpen = WaitJiggleBox(AnimatorBox[openBox]);
            StartCoroutine(TapToOpen);


        }

        yield return new WaitForEndOfFrame();
    }
}
