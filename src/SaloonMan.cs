/*
 * Runs a saloon screen in which task givers (the children of parentGO) offer either missions or
 * unclaimed rewards. On enable, IsSaloonReward first shows every giver whose won level still has
 * an untaken salon reward. Only when there are none does SetTaskGiver show the givers for
 * activated levels, plus a separate daily "Exactor" giver. Layout clicks reach TaskGiverClicked,
 * which opens the dialog through the ActiveDialog setter. The dialog types its text with the Texts
 * coroutine and lists the prizes. Accept then starts a mission, advances the daily blueprint
 * mission, or pays out a reward and rebuilds the givers, possibly jumping to the garage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization.Editor;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using SmartLocalization;

public class SaloonMan : MonoBehaviour
{
    /// <summary>
    /// Text slots for reward dialogs; ClickHandlerRewardClick hides them all and types into one
    /// picked at random.
    /// </summary>
    [SerializeField]
    private List<GameObject> ListDialog = new List<GameObject>();

    /// <summary>
    /// Tasks of activated levels, rebuilt by SetTaskGiver and searched by giver index in
    /// TaskGiverClicked; a giver can appear here more than once.
    /// </summary>
    List<SCRTasksRelations.TaskItem> activatedTasks = new List<SCRTasksRelations.TaskItem>();
    /// <summary>
    /// Tasks with a won but untaken salon reward, rebuilt on each IsSaloonReward call.
    /// </summary>
    List<SCRTasksRelations.TaskItem> rewardTasks = new List<SCRTasksRelations.TaskItem>();

    GUIShopPanel.eTypePanel typeAnim = GUIShopPanel.eTypePanel.None;

    [Header("GameObjects")]
    public GameObject FirstWindow;
    public GameObject dialogWindow;
    public GameObject Map;

    [SerializeField]
    private GameObject PrizeZone;
    [SerializeField]
    private GameObject TextReward;
    [SerializeField]
    private GameObject ParentTutorial;
    [SerializeField]
    private GameObject TutorialSaloonReward;
    [SerializeField]
    private GameObject TutorialSaloonMission;

    [Header("Texts")]
    public Text AcceptTxt;
    public Text RewardTxt;
    public Text TakeTxt;
    public Text ContinueTxt;
    public Text CountFuelTxt;
    [SerializeField]
    private Text missionName;
    [SerializeField]
    private Text _missionNumber;

    [Header("Button")]
    public UnityEngine.UI.Button Gunnter;
    public UnityEngine.UI.Button accept;
    public UnityEngine.UI.Button closeBtn;
    public UnityEngine.UI.Button closeBtnTab;
    public UnityEngine.UI.Button skipText;

    /// <summary>
    /// Its onChoosed event feeds TaskGiverClicked, and its BlockPublicTransform flag stops
    /// CloseDialogWindow while it is set.
    /// </summary>
    public GUITransformLayout transformLayout;

    [Header("Transform")]
    public Transform dialogPack;
    /// <summary>
    /// One child per task giver, indexed by TaskItem.taskGiver: child 0 is the mission marker,
    /// child 1 the reward marker, and the last child the tutorial hint.
    /// </summary>
    public Transform parentGO;

    [Header("Color")]
    [SerializeField]
    private Color _noFuel;
    [SerializeField]
    private Color _okFuel;

    [Header("Other")]
    [SerializeField]
    private float letterDelay = 0.2f;
    private bool closing = false;
    public static bool ShowTutorialSaloon = false;
    /// <summary>
    /// Tutorial hints are scheduled only while won levels are below this value; IsSaloonReward and
    /// SetTaskGiver use the same literal 20.
    /// </summary>
    private const int LEVELDISABLETUTORIALSALOON = 20;

    /// <summary>
    /// Guard so a reward giver's click handler does nothing while a dialog is flagged open; the
    /// ActiveDialog setter and the reward handlers keep it in step.
    /// </summary>
    private bool ActiveDialog_ = false;
    /// <summary>
    /// Set once any untaken reward is found; it switches TaskGiverClicked to its reward branch, and
    /// ClickHandlerRewardInMission clears it.
    /// </summary>
    private bool _isReward = false;
    /// <summary>
    /// Whether the clicked giver's mission marker was showing, so a reverse layout move can put it
    /// back.
    /// </summary>
    private bool _isMarkerActive = false;
    /// <summary>
    /// Set when a garage jump is scheduled; it keeps ClickedTaskGiver from also starting a mission.
    /// </summary>
    private bool _toGarage = false;
    /// <summary>
    /// True when a dialog was opened by an auto-invoked click, so the mission tutorial is not
    /// marked as seen.
    /// </summary>
    private bool _isAutoOpen = false;
    /// <summary>
    /// True while the Exactor giver is shown, so TutorialClick also lights its hint.
    /// </summary>
    private bool _exactorMission = false;
    private bool _exactorReward = false;

    /// <summary>
    /// Task behind the open dialog; null means the Exactor giver was chosen, and both
    /// ClickedTaskGiver and the ActiveDialog setter branch on that.
    /// </summary>
    SCRTasksRelations.TaskItem activatedTask;
    /// <summary>
    /// Filled in OnEnable before OnEnableNew, because IsSaloonReward reads it.
    /// </summary>
    SCRTasksRelations.TaskItem[] allTask;

    /// <summary>
    /// Delay in seconds used by the next WaitForTime; WaitForTime resets it to 0 afterward, so only
    /// one auto-open is slowed.
    /// </summary>
    private float _timeLoadNextDialog = 0f;

    private IEnumerator TextStart;
    private IEnumerator _loadAutoOpenWindows;
    private IEnumerator _tutorialTapTaskGiver;
    private IEnumerator _animationStartBnt;

    /// <summary>
    /// The four blueprint kinds counted for the daily mission; they are the same strings the reward
    /// switches match.
    /// </summary>
    string[] keysBluePrints = new string[] { "BluePrintArmor", "BluePrintDamage", "BluePrintFuel", "BluePrintEngine" };

    /// <summary>
    /// Handlers added to reward givers' buttons; the exact delegate instances are kept so
    /// RemoveListener can later drop them.
    /// </summary>
    List<UnityAction> listAction = new List<UnityAction>();

    [SerializeField]
    private FBSaloonComplete fbcomplete;

    private bool BlockReward = false;

    /// <summary>
    /// When set, SetTaskGiver auto-opens the giver of task IdOpenTaskGiver whatever the giver
    /// count, then clears the flag.
    /// </summary>
    [HideInInspector]
    public bool OpenTaskGiver;
    [HideInInspector]
    public int IdOpenTaskGiver;

    [Header("Mission Exactor")]
    public GameObject TaskGiver;
    public bool SaloonFromMap;

    private bool isSkip;

    /// <summary>
    /// A class rather than a struct, so listBp[i].count += changes the stored entry in place.
    /// </summary>
    private class StructBluePrints
    {
        public string namebl;
        public int count;

        public StructBluePrints(string name, int value)
        {
            namebl = name;
            count = value;
        }
    }

    /// <summary>
    /// Wired once. OnEnableNew and ClickHandlerRewardClick later replace accept's listener through
    /// RemoveAllListeners.
    /// </summary>
    private void Awake()
    {
        accept.onClick.AddListener(() => { ClickedTaskGiver(); });
        closeBtn.onClick.AddListener(() => { CloseDialogWindow(); });
        closeBtnTab.onClick.AddListener(() => { CloseDialogWindow(); });
        skipText.onClick.AddListener(() => { isSkip = true; });
        transformLayout.onChoosed += TaskGiverClicked;
    }

    /// <summary>
    /// Re-checks the fuel cost color whenever the shop panel closes, since fuel may have been
    /// bought.
    /// </summary>
    public void Start()
    {
        GUIUpperPanel.Instance._newShopPanel.OnClose += RefrashTextFuel;
    }

    /// <summary>
    /// Starts from the chosen car's fuel need, lets IsStaticPriceFuel change it by task type
    /// through the ref, and colors the cost; for example, a need of 5 with 3 fuel shows "-5" in
    /// _noFuel.
    /// </summary>
    private void RefrashTextFuel()
    {
        if (ActiveDialog && activatedTask != null)
        {
            int needFuel = DPGameConfig.GetNeedFuel(ProgressCokies.progressGame.choosenCar);
            MANGameManager.IsStaticPriceFuel(activatedTask.task, ref needFuel);
            CountFuelTxt.text = string.Format("-{0}", needFuel);
            if (ProgressCokies.progressGame.CountFuel < needFuel)
                CountFuelTxt.color = _noFuel;
            else
                CountFuelTxt.color = _okFuel;
        }
    }

    /// <summary>
    /// Same cost calculation, but it reports whether fuel suffices. It is false when no dialog is
    /// open or no task is set (the Exactor case), and ClickedTaskGiver uses it to play the fuel
    /// animation.
    /// </summary>
    private bool CurrentFuelStart()
    {
        if (ActiveDialog && activatedTask != null)
        {
            int needFuel = DPGameConfig.GetNeedFuel(ProgressCokies.progressGame.choosenCar);
            MANGameManager.IsStaticPriceFuel(activatedTask.task, ref needFuel);
            CountFuelTxt.text = string.Format("-{0}", needFuel);
            if (ProgressCokies.progressGame.CountFuel < needFuel)
                return false;
            else
                return true;
        }
        else
            return false;
    }

    /// <summary>
    /// Stops the typing and button animation, hides the start button, drops the back-button action,
    /// closes the dialog, re-arms the tutorial hints and returns the layout to showing all givers.
    /// </summary>
    private void CloseDialogWindow()
    {
        // While the layout is mid-move, closing is refused entirely, so no state below changes.
        if (transformLayout.BlockPublicTransform)
            return;
        _isAutoOpen = false;

        if (TextStart != null)
            StopCoroutine(TextStart);
        if (_animationStartBnt != null)
            StopCoroutine(_animationStartBnt);
        
        if (ActiveDialog)
        {
            MusicManager.SetButtonMusic();
        }
        _startButtonCanvas.alpha = 0;

        MANInputBackManager.Instance.DestroyLast(CloseDialogWindow);
        ActiveDialog = false;

        if (ProgressCokies.levels.CountWonLevels < LEVELDISABLETUTORIALSALOON)
        {
            if (_tutorialTapTaskGiver != null)
                StopCoroutine(_tutorialTapTaskGiver);
            // In reward mode the hints point at reward givers, otherwise at mission givers.
            _tutorialTapTaskGiver = TutorialClick(!_isReward);
            StartCoroutine(_tutorialTapTaskGiver);
        }

        transformLayout.SetToAll();
    }

    /// <summary>
    /// Called by the layout with the chosen giver index. A reverse move only restores a marker on
    /// parentGO's last child, using child 0 in mission mode and child 1 in reward mode.
    /// </summary>
    private void TaskGiverClicked(int index, bool reverse)
    {
        if (!_isReward)
        {
            if (!reverse)
            {
                // Hides every tutorial hint before the dialog opens.
                for (int i = 0; i < activatedTasks.Count; i++)
                {
                    parentGO.GetChild(activatedTasks[i].taskGiver).GetChild(parentGO.GetChild(activatedTasks[i].taskGiver).childCount - 1).gameObject.SetActive(false);
                }
                if (_tutorialTapTaskGiver != null)
                    StopCoroutine(_tutorialTapTaskGiver);
                TutorialSaloonMission.SetActive(false);
                TutorialSaloonReward.SetActive(false);
                TaskGiver.transform.GetChild(TaskGiver.transform.childCount - 1).gameObject.SetActive(false);
                ParentTutorial.SetActive(false);

                _isMarkerActive = parentGO.GetChild(index).GetChild(0).gameObject.activeSelf;
                parentGO.GetChild(index).GetChild(0).gameObject.SetActive(false);
                // Finds no task when the index belongs to no activated task; the else branch then
                // treats the click as the daily Exactor mission.
                activatedTask = activatedTasks.Find(w => w.taskGiver == index);

                if (activatedTask != null)
                {
                    if (!ProgressCokies.progressGame.TutorialSaloonMission)
                    {
                        parentGO.GetChild(index).transform.GetChild(parentGO.GetChild(index).transform.childCount - 1).gameObject.SetActive(false);
                        TutorialSaloonMission.SetActive(false);
                        ParentTutorial.SetActive(false);
                        // An auto-opened dialog does not count as the player having seen the
                        // mission tutorial.
                        if (!_isAutoOpen)
                            ProgressCokies.progressGame.TutorialSaloonMission = true;
                    }

                    // activatedTask must already be set, because the setter builds the dialog from
                    // it.
                    ActiveDialog = true;
                    MANInputBackManager.Instance.RegisterAction(CloseDialogWindow);

                    string word = MANLocalizationManager.Instance.GetWord(activatedTask.realNameMission);
                    if (word == string.Empty)
                        word = activatedTask.realNameMission;
                    missionName.text = string.Format("{0}", word);

                    word = MANLocalizationManager.Instance.GetWord(_missionText.localizedKey);
                    // The localized template gets its "*" replaced by the map number; for example,
                    // a template "* map" with number "3" becomes "3 map".
                    _missionNumber.text = word.Replace("*", activatedTask.indexMapNumber);
                }
                else
                {
                    ActiveDialog = true;
                    MANInputBackManager.Instance.RegisterAction(CloseDialogWindow);

                    int listCount = ConfigLoader.UniqueMission.listMission.Count;
                    int dayMission = ProgressCokies.gamesMission.dayMissionExactor;
                    // The day counter wraps over the mission list: day 7 with 5 missions gives
                    // mission 2. An empty list makes the modulo throw.
                    string word = MANLocalizationManager.Instance.GetWord(ConfigLoader.UniqueMission.GetUniqMissionDay(dayMission % listCount).NameMission);
                    missionName.text = word != string.Empty ? word : ConfigLoader.UniqueMission.GetUniqMissionDay(dayMission % listCount).NameMission;
                    _missionNumber.text = string.Empty;
                }
            }
            else
            {
                parentGO.GetChild(parentGO.childCount - 1).GetChild(0).gameObject.SetActive(_isMarkerActive);
            }
        }
        else
        {
            if (!reverse)
            {
                parentGO.GetChild(index).GetChild(1).gameObject.SetActive(false);
                // Pays nothing itself; the payout runs only through accept after
                // ClickHandlerRewardClick has wired it.
                RewardTastGiverClicked(index);
            }
            else
            {
                parentGO.GetChild(parentGO.childCount - 1).GetChild(1).gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Registers the back action first, then returns quietly when no reward task sits at this
    /// index; otherwise it hides all hints and shows the dialog.
    /// </summary>
    private void RewardTastGiverClicked(int index)
    {
        MANInputBackManager.Instance.RegisterAction(CloseDialogWindow);
        SCRTasksRelations.TaskItem curentTask = rewardTasks.Find(w => w.taskGiver == index);
        if (curentTask == null)
            return;

        for (int i = 0; i < rewardTasks.Count; i++)
        {
            parentGO.GetChild(rewardTasks[i].taskGiver).GetChild(parentGO.GetChild(rewardTasks[i].taskGiver).childCount - 1).gameObject.SetActive(false);
        }
        TutorialSaloonMission.SetActive(false);
        TutorialSaloonReward.SetActive(false);
        ParentTutorial.SetActive(false);

        dialogWindow.SetActive(true);
    }

    /// <summary>
    /// Accept handler in mission mode. For a normal task it opens the level, silences the saloon,
    /// sets the briefing and starts loading. For the Exactor it works in three stages: accept, go
    /// looking for blueprints, claim.
    /// </summary>
    private void ClickedTaskGiver()
    {
        if (activatedTask != null)
        {
            // Once a garage jump is pending, a mission must not start loading as well.
            if (_toGarage)
                return;
            ProgressCokies.levels.GetLevelByID(activatedTask.id).isOpen = true;
            MusicManager.SetDisableSaloonNoise();
            MusicManager.StopGui();
            MusicManager.StopTextDial();
            LogicCrossMenu.Instance.SetBriefing(false, activatedTask.id);
            // The fuel animation plays only when fuel suffices; the mission load starts either
            // way.
            if (CurrentFuelStart())
                _fuelUse.SetTrigger("Fuel");
            LogicCrossMenu.Instance.StartLoadMission();
            ProgressCokies.progressGame.TapTutorial = false;
        }
        else
        {
            //Получили данні для экзактора
            int listCount = ConfigLoader.UniqueMission.listMission.Count;
            SCRListUnicMission missionday = ConfigLoader.UniqueMission.listMission[ProgressCokies.gamesMission.dayMissionExactor % listCount];
            // indexCoefExactor was chosen by SetDayUniqueMission and selects which need of today's
            // mission applies.
            string key = missionday.needElements[ProgressCokies.gamesMission.indexCoefExactor].BluePrintNeed;
            int value = missionday.needElements[ProgressCokies.gamesMission.indexCoefExactor].valueNeed;
            if (ProgressCokies.gamesMission.isUseExactor)
            {
                // Not enough collected yet. If some open level still offers this blueprint kind,
                // the map opens with findBl set to it; otherwise the dialog just closes.
                if (ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.Exactor).MyValues < value)
                {
                    if (IsFindBluePrintInReward(key))
                    {
                        MANGameManager.Transition(() =>
                        {

                            MissionLoadMultiTasks.findBl = key;
                            MANGameManager.StateChange(MANGameManager.eStates.Map);
                            GUIUpperPanel.Instance.ChangeTypePanel(GUIUpperPanel.eTypePanel.Map);
                            GUIUpperPanel.Instance.typePanel = GUIUpperPanel.eTypePanel.Map;
                            MusicManager.SetDisableSaloonNoise();

                            Map.SetActive(true);

                            LogicCrossMenu.Enters.Push(GUIUpperPanel.eTypePanel.Map);
                            Debug.Log("To map from mission blueprint");
                            gameObject.SetActive(false);
                        });
                    }
                    else
                    {
                        CloseDialogWindow();
                    }
                }
                else
                {
                    // Enough collected: the mission is marked done and the day counter advanced,
                    // so the next cycle uses the next list entry. The prize is then granted and
                    // the giver hidden.
                    int lastIndex = ProgressCokies.gamesMission.indexCoefExactor;
                    ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.Exactor).isComplete = true;
                    ProgressCokies.gamesMission.dayMissionExactor += 1;
                    _exactorMission = false;
                    GettingReward(missionday.WinPrize);
                    TaskGiver.gameObject.SetActive(false);
                    CloseDialogWindow();
                }
            }
            else
            {
                // First accept only records acceptance and shows progress; the dialog stays open
                // with the Accept label.
                ProgressCokies.gamesMission.isUseExactor = true;
                ContinueTxt.gameObject.SetActive(false);
                AcceptTxt.gameObject.SetActive(true);
                ProgressCokies.GameMission.GameMissionItem item = ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.Exactor);
                fbcomplete.InitBluePrints(item.MyValues, missionday.needElements[ProgressCokies.gamesMission.indexCoefExactor].valueNeed,
                    missionday.needElements[ProgressCokies.gamesMission.indexCoefExactor].BluePrintNeed);
            }
        }
    }

    [SerializeField]
    private UnityEngine.Animator _fuelUse;

    /// <summary>
    /// For each of the four kinds, MapBluePrint counts how many remaining rewards on open levels
    /// give it. Today's needs are then walked in order, and the first one that can be met is
    /// picked. For example, needs [Armor 3, Fuel 1] with counts Armor 2, Fuel 4 pick index 1. If
    /// none fits, ExactorisInit stays false and SetTaskGiver shows no Exactor giver.
    /// </summary>
    void SetDayUniqueMission()
    {
        // формируем список имею чтоб просчитать че есть а чего нет
        List<StructBluePrints> listBp = new List<StructBluePrints>();
        for (int i = 0; i < keysBluePrints.Length; i++)
        {
            listBp.Add(new StructBluePrints(keysBluePrints[i], 0));
        }
        for (int i = 0; i < listBp.Count; i++)
        {
            listBp[i].count += MapBluePrint(keysBluePrints[i]);
        }

        int listCount = ConfigLoader.UniqueMission.listMission.Count;
        SCRListUnicMission missionday = ConfigLoader.UniqueMission.listMission[ProgressCokies.gamesMission.dayMissionExactor % listCount];

        for (int i = 0; i < missionday.needElements.Count; i++)
        {
            StructBluePrints item = listBp.Find(w => w.namebl == missionday.needElements[i].BluePrintNeed);
            if (item.count >= missionday.needElements[i].valueNeed)
            {
                ProgressCokies.gamesMission.ExactorisInit = true;
                ProgressCokies.gamesMission.indexCoefExactor = i;
                break;
            }
        }
    }

    /// <summary>
    /// Pays the daily mission prize. Each reward may be swapped by SubstituteBlueprint.GetTypes for
    /// another type and amount. Unmatched type strings fall through with no effect, and all gains
    /// animate together at the end.
    /// </summary>
    private void GettingReward(List<DPRewards.Reward> reward)
    {
        List<GUIShopPanel.UpAnimation> list = new List<GUIShopPanel.UpAnimation>();

        bool res = false;
        int sum = 0;
        string blpName = string.Empty;

        for (int i = 0; i < reward.Count; i++)
        {
            // When res is true, blpName and sum replace the reward's own type and Suma in every
            // case below.
            res = ConfigLoader.SubstituteBlueprint.GetTypes(reward[i].TypeReward, ref blpName, ref sum);
            string type = res ? blpName : reward[i].TypeReward;
            switch (type)
            {
                case "Money":
                    ProgressCokies.shop.SetMoney(res ? sum: reward[i].Suma, "For task: uniq mission ", "Saloon");
                    list.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.Coins, res ? sum : reward[i].Suma));
                    break;
                case "Prem":
                    ProgressCokies.shop.AddPremMoney(res ? sum : reward[i].Suma, "For task: uniq mission ", "Saloon");
                    list.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.Premium, res ? sum : reward[i].Suma));
                    break;
                case "Fuel":
                    ProgressCokies.progressGame.CountFuel += res ? sum : reward[i].Suma;
                    list.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.Fuel, res ? sum : reward[i].Suma));
                    DPPrices.AddFuelPack(res ? sum : reward[i].Suma, "For task: uniq mission ", "Saloon");
                    break;
                case "BluePrintArmor":
                    ProgressCokies.shop.bluePrintArmor += res ? sum : reward[i].Suma;
                    list.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.BlArror, res ? sum : reward[i].Suma));
                    break;
                case "BluePrintDamage":
                    ProgressCokies.shop.bluePrintDamage += res ? sum : reward[i].Suma;
                    list.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.BlDamege, res ? sum : reward[i].Suma));
                    break;
                case "BluePrintFuel":
                    ProgressCokies.shop.bluePrintFuel += res ? sum : reward[i].Suma;
                    list.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.BlFuel, res ? sum : reward[i].Suma));
                    break;
                case "BluePrintEngine":
                    ProgressCokies.shop.bluePrintSpeed += res ? sum : reward[i].Suma;
                    list.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.BlEngine, res ? sum : reward[i].Suma));
                    break;
                case "BluePrint":
                    DPPrices.BluePrint(2, res ? sum : reward[i].Suma, "For task: uniq mission ", "Saloon");
                    ProgressCokies.shop.cars[1].BluePrint += res ? sum : reward[i].Suma;
                    // showPrint grows by the car's new blueprint total, not by the amount added;
                    // with 2 held and 3 gained it grows by 5.
                    ProgressCokies.shop.cars[1].showPrint += ProgressCokies.shop.cars[1].BluePrint;
                    // May schedule a jump to the garage scene.
                    CheckGarage(true, 1);
                    break;
                case "BluePrintCar3":
                    DPPrices.BluePrint(3, res ? sum : reward[i].Suma, "For task: uniq mission ", "Saloon");
                    ProgressCokies.shop.cars[2].BluePrint += res ? sum : reward[i].Suma;
                    ProgressCokies.shop.cars[2].showPrint += ProgressCokies.shop.cars[2].BluePrint;
                    CheckGarage(true, 2);
                    break;
                case "PremCar":
                    ProgressCokies.shop.cars[3].BluePrint += res ? sum : reward[i].Suma;
                    ProgressCokies.shop.cars[3].showPrint += ProgressCokies.shop.cars[3].BluePrint;
                    CheckGarage(true, 3);
                    break;
                case "BluePrintCar4":
                    DPPrices.BluePrint(4, res ? sum : reward[i].Suma, "For task: uniq mission ", "Saloon");
                    ProgressCokies.shop.cars[4].BluePrint += res ? sum : reward[i].Suma;
                    ProgressCokies.shop.cars[4].showPrint += ProgressCokies.shop.cars[4].BluePrint;
                    CheckGarage(true, 4);
                    break;

            }
        }

        GUIUpperPanel.Instance._shopPanelAnimationUpPlay(list);
    }

    /// <summary>
    /// Adds to one of the four blueprint counters by key; any other key is ignored.
    /// </summary>
    private void SetMyBluePrints(string key, int setvalue)
    {
        switch (key)
        {
            case "BluePrintArmor":
                ProgressCokies.shop.bluePrintArmor += setvalue;
                break;
            case "BluePrintDamage":
                ProgressCokies.shop.bluePrintDamage += setvalue;
                break;
            case "BluePrintFuel":
                ProgressCokies.shop.bluePrintFuel += setvalue;
                break;
            case "BluePrintEngine":
                ProgressCokies.shop.bluePrintSpeed += setvalue;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// IsSaloonReward runs first and has side effects, hiding all givers. Mission givers are built
    /// only when no reward is pending, so rewards always take precedence.
    /// </summary>
    private void OnEnableNew()
    {
        closing = false;

        if (!IsSaloonReward())
        {
            AcceptTxt.gameObject.SetActive(true);
            RewardTxt.gameObject.SetActive(false);

            // Clears any reward-claim listener left on accept before restoring the mission
            // handler.
            accept.onClick.RemoveAllListeners();
            accept.onClick.AddListener(() =>
            {
                ClickedTaskGiver();
            });

            // Generate the game saloon
            SetTaskGiver();

            transformLayout.SetTransforms();
        }
    }

    /// <summary>
    /// Caches the task table before building givers, and subscribes UpdateExcactor (OnDisable
    /// unsubscribes it). In tutorial mode it also disables the upper panel buttons and clears the
    /// back stack.
    /// </summary>
    private void OnEnable()
    {
        MusicManager.OnSaloonOpenDoor();
        MusicManager.SetNoiseSaloon();
        MusicManager.SaloonMusicBack();
        allTask = ConfigLoader.TaskRelations.tasks;
        GUIUpperPanel.Instance._newShopPanel.OnClose += UpdateExcactor;
        if (LogicCrossMenu.Instance.IsTutorial)
        {
            ShowTutorialSaloon = true;
            GUIUpperPanel.Instance.DisableButton();
            MANInputBackManager.Instance.DestroyAll();
        }
        OnEnableNew();
        MANGameManager.StateChange(MANGameManager.eStates.Saloon);
        SaloonFromMap = false;
    }

    /// <summary>
    /// Hides all givers and removes earlier reward handlers. It then shows each giver whose level
    /// has a won but untaken salon reward, with only its reward marker visible. It returns whether
    /// any were found, schedules reward hints and auto-opens a sole reward.
    /// </summary>
    private bool IsSaloonReward()
    {
        BlockReward = false;
        rewardTasks.Clear();

        int foundindex = 0;

        int firstReward = 0;
        int lastTaskGiverReward = 0;

        //Выключение всех TaskGiver
        for (int i = 0; i < parentGO.childCount; i++)
        {
            parentGO.GetChild(i).gameObject.SetActive(false);
        }

        ProgressCokies.Levels.LevelsItem item = null;
        for (int i = 0; i < parentGO.childCount; i++)
        {
            Button giverButton = parentGO.GetChild(i).GetComponent<Button>();
            if (giverButton == null)
                continue;
            // Removal needs the same delegate instances that were added, which is why listAction
            // stores them.
            for (int j = 0; j < listAction.Count; j++)
                giverButton.onClick.RemoveListener(listAction[j]);
        }
        listAction.Clear();
        bool curentStatus = true;
        for (int i = 0; i < allTask.Length; i++)
        {
            item = ProgressCokies.levels.GetLevelByID(allTask[i].id);
            // A reward is pending only when it was won in the saloon and not yet taken;
            // tookThePrize being set later removes it from this scan.
            if (item.winRewardSalon && !item.tookThePrize)
            {
                rewardTasks.Add(allTask[i]);

                _isReward = true;

                parentGO.transform.GetChild(allTask[i].taskGiver).gameObject.SetActive(true);
                parentGO.transform.GetChild(allTask[i].taskGiver).transform.GetChild(1).gameObject.SetActive(true);
                parentGO.transform.GetChild(allTask[i].taskGiver).transform.GetChild(0).gameObject.SetActive(false);

                AcceptTxt.gameObject.SetActive(false);

                RewardTxt.gameObject.SetActive(true);

                int idGiver = allTask[i].taskGiver;
                int taskId = allTask[i].id;

                firstReward = taskId;
                lastTaskGiverReward = allTask[i].taskGiver;
                foundindex++;
                // The handler captures its own slot in listAction, so ClickHandlerRewardInMission
                // can remove exactly this delegate afterward.
                int positionAction = listAction.Count;
                UnityAction action = () => { ClickHandlerRewardClick(idGiver, taskId, positionAction); };
                listAction.Add(action);
                parentGO.transform.GetChild(allTask[i].taskGiver).GetComponent<Button>().onClick.AddListener(action);
                int count = parentGO.transform.GetChild(allTask[i].taskGiver).childCount;
                // Hides every child, including the tutorial hint, so only the reward marker
                // remains.
                for (int j = 0; j < parentGO.transform.GetChild(allTask[i].taskGiver).childCount; j++)
                {
                    parentGO.transform.GetChild(allTask[i].taskGiver).GetChild(j).gameObject.SetActive(false);
                }
                parentGO.transform.GetChild(allTask[i].taskGiver).GetChild(1).gameObject.SetActive(true);
                BlockReward = true;
                curentStatus = true;
            }
        }
        if (BlockReward && ProgressCokies.levels.CountWonLevels < 20)
        {
            _tutorialTapTaskGiver = TutorialClick(false);
            StartCoroutine(_tutorialTapTaskGiver);
        }

        // Exactly one reward is opened for the player after WaitForTime; with two or more the
        // player must choose.
        if (foundindex == 1)
        {
            StartCoroutine(WaitForTime(new Action(() =>
            {
                _isAutoOpen = true;
                parentGO.transform.GetChild(lastTaskGiverReward).GetComponent<Button>().onClick.Invoke();
            })));
        }

        return BlockReward;
    }

    /// <summary>
    /// Waits two real seconds, unaffected by timeScale, then shows the tutorial panel and each
    /// giver's last-child hint. It covers mission givers (plus the Exactor when shown) or reward
    /// givers. Callers keep the handle in _tutorialTapTaskGiver so it can be stopped.
    /// </summary>
    IEnumerator TutorialClick(bool mission)
    {
        yield return new WaitForSecondsRealtime(2);
        if (mission)
        {
            ParentTutorial.SetActive(true);
            TutorialSaloonMission.SetActive(true);
            for (int i = 0; i < activatedTasks.Count; i++)
            {
                parentGO.GetChild(activatedTasks[i].taskGiver).transform.GetChild(parentGO.GetChild(activatedTasks[i].taskGiver).transform.childCount - 1).gameObject.SetActive(true);
            }
            if (_exactorMission)
            {
                TaskGiver.transform.GetChild(TaskGiver.transform.childCount - 1).gameObject.SetActive(true);
            }
        }
        else
        {
            ParentTutorial.SetActive(true);
            TutorialSaloonReward.SetActive(true);
            for (int i = 0; i < rewardTasks.Count; i++)
            {
                parentGO.GetChild(rewardTasks[i].taskGiver).transform.GetChild(parentGO.GetChild(rewardTasks[i].taskGiver).transform.childCount - 1).gameObject.SetActive(true);
            }
        }

        _isActiveTutorial = true;
    }

    private bool _isActiveTutorial;

    /// <summary>
    /// Waits _timeLoadNextDialog seconds of scaled time in end-of-frame steps, or a single frame
    /// when it is 0, then resets it and runs the action. A value of 1 at 60 fps is about 60 frames.
    /// </summary>
    IEnumerator WaitForTime(Action action = null)
    {
        float currentTime = 0f;
        if (_timeLoadNextDialog != 0)
        {
            while (currentTime < _timeLoadNextDialog)
            {
                currentTime += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
        }
        else
        {
            yield return new WaitForEndOfFrame();
        }

        _timeLoadNextDialog = 0;
        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// Fills the reward dialog for task id and rewires accept to claim it. The claim handler gets
    /// position so it can remove this giver's listener. Clicks are ignored while a dialog is
    /// flagged open.
    /// </summary>
    private void ClickHandlerRewardClick(int index, int id, int position)
    {
        if (!ActiveDialog_)
        {
            if (_loadAutoOpenWindows != null)
                StopCoroutine(_loadAutoOpenWindows);
            if (_tutorialTapTaskGiver != null)
                StopCoroutine(_tutorialTapTaskGiver);

            ActiveDialog_ = true;
            SCRTasksRelations.TaskItem item = ConfigLoader.TaskRelations.Task(id);
            string word = MANLocalizationManager.Instance.GetWord(item.realNameMission);
            if (word == string.Empty)
                word = item.realNameMission;
            missionName.text = string.Format("{0}", word);

            word = MANLocalizationManager.Instance.GetWord(_missionText.localizedKey);
            _missionNumber.text = word.Replace("*", item.indexMapNumber); 

            // Stops before the last child, so that child keeps its state.
            for (int i = 0; i < dialogPack.transform.childCount - 1; i++)
            {
                dialogPack.transform.GetChild(i).gameObject.SetActive(false);
            }

            for (int i = 0; i < ListDialog.Count; i++)
            {
                ListDialog[i].SetActive(false);
            }

            AcceptTxt.gameObject.SetActive(false);

            dialogWindow.SetActive(true);

            // The integer Range excludes its maximum, so any ListDialog index can be picked.
            int randomDialog = UnityEngine.Random.Range(0, ListDialog.Count);

            ListDialog[randomDialog].SetActive(true);
            word = MANLocalizationManager.Instance.GetWord(item.rewardDialog);
            // rewardText true leaves accept usable and shows no skip button while typing.
            TextStart = Texts(ListDialog[randomDialog].GetComponent<Text>(), word, true);
            StartCoroutine(TextStart);

            if (PrizeZone != null)
            {
                // Slot i shows reward i, so PrizeZone and TextReward need at least as many
                // children as the task has rewards.
                for (int i = 0; i < PrizeZone.transform.childCount; i++)
                {
                    PrizeZone.transform.GetChild(i).gameObject.SetActive(false);
                    TextReward.transform.GetChild(i).gameObject.SetActive(false);
                }
                List<DPRewards.Reward> listReward = new List<DPRewards.Reward>(item.rewardInSalon);
                string name = string.Empty;
                int value = 0;
                string blpName = string.Empty;
                bool res = false;
                for (int i = 0; i < listReward.Count; i++)
                {
                    name = listReward[i].TypeReward;
                    res = ConfigLoader.SubstituteBlueprint.GetTypes(name, ref blpName, ref value);
                    PrizeZone.transform.GetChild(i).GetChild(0).GetComponent<RawImage>().texture = ConfigLoader.TypeReward.FindReward(res ? blpName : listReward[i].TypeReward).Image;
                    TextReward.transform.GetChild(i).GetComponent<Text>().text = "+" + (res ? value : listReward[i].Suma);
                    PrizeZone.transform.GetChild(i).gameObject.SetActive(true);
                    TextReward.transform.GetChild(i).gameObject.SetActive(true);
                }
            }

            accept.onClick.RemoveAllListeners();
            accept.onClick.AddListener(() =>
            {
                ClickHandlerRewardInMission(id, position);
            });
        }
    }

    /// <summary>
    /// Pays every salon reward of task id and marks it taken. It closes the dialog, removes the
    /// giver's handler, plays the gain animations and rebuilds the saloon. Then it may jump to the
    /// garage.
    /// </summary>
    private void ClickHandlerRewardInMission(int id, int positionAction)
    {
        _isReward = false;
        MusicManager.SoundRewardInSaloon();

        for (int i = 0; i < ListDialog.Count; i++)
        {
            ListDialog[i].gameObject.SetActive(false);
        }

        List<GUIShopPanel.UpAnimation> list = new List<GUIShopPanel.UpAnimation>();
        SCRTasksRelations.TaskItem item = ConfigLoader.TaskRelations.Task(id);

        List<DPRewards.Reward> listReward = new List<DPRewards.Reward>(item.rewardInSalon);

        bool res = false;
        int sum = 0;
        string blpName = string.Empty;

        for (int i = 0; i < listReward.Count; i++)
        {
            res = ConfigLoader.SubstituteBlueprint.GetTypes(listReward[i].TypeReward, ref blpName, ref sum);
            string type = res ? blpName : listReward[i].TypeReward;
            switch (type)
            {
                case "Money":
                    ProgressCokies.shop.SetMoney(res ? sum : listReward[i].Suma, "For task: " + item.name, "Saloon");
                    list.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.Coins, res ? sum : listReward[i].Suma));
                    break;
                case "Prem":
                    list.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.Premium, res ? sum : listReward[i].Suma));
                    ProgressCokies.shop.AddPremMoney(res ? sum : listReward[i].Suma, "For task: " + item.name, "Saloon");
                    break;
                case "Fuel":
                    list.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.Fuel, res ? sum : listReward[i].Suma));
                    ProgressCokies.progressGame.CountFuel += res ? sum : listReward[i].Suma;
                    DPPrices.AddFuelPack(res ? sum : listReward[i].Suma, "For task: " + item.name, "Saloon");
                    break;
                case "BluePrintArmor":
                    list.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.BlArror, res ? sum : listReward[i].Suma));
                    ProgressCokies.shop.bluePrintArmor += res ? sum : listReward[i].Suma;
                    break;
                case "BluePrintDamage":
                    list.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.BlDamege, res ? sum : listReward[i].Suma));
                    ProgressCokies.shop.bluePrintDamage += res ? sum : listReward[i].Suma;
                    break;
                case "BluePrintFuel":
                    list.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.BlFuel, res ? sum : listReward[i].Suma));
                    ProgressCokies.shop.bluePrintFuel += res ? sum : listReward[i].Suma;
                    break;
                case "BluePrintEngine":
                    list.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.BlEngine, res ? sum : listReward[i].Suma));
                    ProgressCokies.shop.bluePrintSpeed += res ? sum : listReward[i].Suma;
                    break;
                case "BluePrint":
                    // Car-blueprint types map to car slots: BluePrint 1, BluePrintCar3 2, PremCar
                    // 3, BluePrintCar4 4, and Boss1 to Boss5 slots 5 to 9.
                    GainBlueprints(1, res, sum, listReward[i]);
                    break;
                case "BluePrintCar3":
                    GainBlueprints(2, res, sum, listReward[i]);
                    break;
                case "PremCar":
                    GainBlueprints(3, res, sum, listReward[i]);
                    break;
                case "BluePrintCar4":
                    GainBlueprints(4, res, sum, listReward[i]);
                    break;
                case "BluePrintBoss1":
                    GainBlueprints(5, res, sum, listReward[i]);
                    break;
                case "BluePrintBoss2":
                    GainBlueprints(6, res, sum, listReward[i]);
                    break;
                case "BluePrintBoss3":
                    GainBlueprints(7, res, sum, listReward[i]);
                    break;
                case "BluePrintBoss4":
                    GainBlueprints(8, res, sum, listReward[i]);
                    break;
                case "BluePrintBoss5":
                    GainBlueprints(9, res, sum, listReward[i]);
                    break;
            }
        }

        // Must be set before OnEnableNew below, or IsSaloonReward would list this reward again.
        ProgressCokies.levels.GetLevelByID(id).tookThePrize = true;
        GUIUpperPanel.Instance.SpecialButton = ConfigLoader.ShowMegapacksLevels.GetActiveUpperMarker();
        dialogWindow.SetActive(false);
        parentGO.transform.GetChild(parentGO.transform.childCount - 1).GetComponent<Button>().onClick.RemoveListener(listAction[positionAction]);

        ActiveDialog_ = false;

        transformLayout.SetToAllInstantly();
        GUIUpperPanel.Instance._shopPanelAnimationUpPlay(list);
        typeAnim = GUIShopPanel.eTypePanel.None;

        // Set before the rebuild so that a next sole reward auto-opens only after about a second.
        _timeLoadNextDialog = 1;

        // Генерация новых saloon
        OnEnableNew();
        transformLayout.SetTransforms();

        // The first time armor blueprints reach 2, the garage opens with the upgrade tutorial;
        // _toGarage then blocks starting missions.
        if (!ProgressCokies.progressGame.showFirstGarage && ProgressCokies.shop.bluePrintArmor >= 2)
        {
            ProgressCokies.progressGame.showFirstGarage = true;
            GUIGarageModel.ShowTutorial = GUIDataTutorial.eTypeTurorial.upgradeCar;
            _toGarage = true;
            LogicCrossMenu.Instance.StartCoroutine(ToGarage());
        }
    }

    /// <summary>
    /// Adds the reward amount to the car slot, grows showPrint by the new total and lets
    /// CheckGarage decide on a garage jump.
    /// </summary>
    private void GainBlueprints(int car, bool res, int value, DPRewards.Reward reward)
    {
        int count = res ? value : reward.Suma;
        ProgressCokies.shop.cars[car].BluePrint += count;
        ProgressCokies.shop.cars[car].showPrint += ProgressCokies.shop.cars[car].BluePrint;
        CheckGarage(true, car);
    }

    /// <summary>
    /// Waits half a second of unscaled time, then switches state and loads the garage scene.
    /// Callers run it on LogicCrossMenu, so it survives this saloon object being disabled.
    /// </summary>
    private IEnumerator ToGarage()
    {
        float currectTime = 0;
        float maxTime = 0.5f;
        while (currectTime < maxTime)
        {
            currectTime += Time.unscaledDeltaTime;

            yield return new WaitForEndOfFrame();
        }

        MusicManager.SetDisableSaloonNoise();
        MANGameManager.StateChange(MANGameManager.eStates.Garage);
        LogicCrossMenu.Enters.Push(GUIUpperPanel.eTypePanel.Garage);

        MANGameManager.LoadScene(MANGameManager.eScenes.GarageScene);
    }

    /// <summary>
    /// Schedules a garage jump for car i only when that car's bluePrintShow is nonzero. For car 1
    /// it also needs at least one blueprint. The first time car 1 has exactly one, it also queues
    /// the collect-car tutorial.
    /// </summary>
    private void CheckGarage(bool instantly = false, int i = 0)
    {
        int bpShow = ProgressCokies.shop.cars[i].bluePrintShow;
        bool itCar = ProgressCokies.shop.cars[i].BluePrint >= ConfigLoader.CarUpgrade.Cars[i].CountBluePrint && bpShow != 0;
        bool privCar = i == 1 && ProgressCokies.shop.cars[i].BluePrint < 1;
        bool Tutor = i == 1 && ProgressCokies.shop.cars[i].BluePrint == 1;
        if (!privCar && bpShow != 0)
        {
            if (i != 0)
            {
                GUIGarageModel.LoadToCar = i;
            }

            if (Tutor && !ProgressCokies.progressGame.showCollectCar)
            {
                ProgressCokies.progressGame.showCollectCar = true;
                GUIGarageModel.ShowTutorial = GUIDataTutorial.eTypeTurorial.collectCar;
            }

            _toGarage = true;
            LogicCrossMenu.Instance.StartCoroutine(ToGarage());
        }
    }

    /// <summary>
    /// Rebuilds the mission givers. It shows one giver per activated level, adds the daily Exactor
    /// giver when eligible, schedules hints, and may auto-open a giver.
    /// </summary>
    private void SetTaskGiver()
    {
        activatedTasks.Clear();

        SCRTasksRelations.TaskItem[] allTask = ConfigLoader.TaskRelations.tasks;

        //Выключение всех TaskGiver
        for (int i = 0; i < parentGO.childCount; i++)
        {
            parentGO.GetChild(i).gameObject.SetActive(false);
        }

        bool curentStatus = false;
        int firstTask = 0;
        int lastTaskGiver = 0;

        int foundtaskscount = 0;
        for (int i = 0; i < allTask.Length; i++)
        {
            if (ProgressCokies.levels.GetLevelByID(allTask[i].id).activatedLevel)
            {
                foundtaskscount++;
                firstTask = allTask[i].id;
                lastTaskGiver = allTask[i].taskGiver;
                parentGO.GetChild(allTask[i].taskGiver).gameObject.SetActive(true);
                // Checked before the Add below, so only the first task at a giver resets its
                // markers; later tasks sharing that giver leave them alone.
                if (activatedTasks.FindIndex(w => w.taskGiver == allTask[i].taskGiver) == -1)
                {
                    //Выключение всех main маркеров
                    for (int j = 0; j < parentGO.GetChild(allTask[i].taskGiver).childCount; j++)
                    {
                        parentGO.GetChild(allTask[i].taskGiver).GetChild(j).gameObject.SetActive(false);
                    }
                    parentGO.GetChild(allTask[i].taskGiver).GetChild(0).gameObject.SetActive(true);

                    // An already opened level hides its marker unless it is a multi-part task
                    // (RescueFriend or TheftAuto).
                    if (ProgressCokies.levels.GetLevelByID(allTask[i].id).isOpen && !MultiTasks(allTask[i].task))
                        parentGO.GetChild(allTask[i].taskGiver).GetChild(0).gameObject.SetActive(false);
                }

                activatedTasks.Add(allTask[i]);
                curentStatus = true;
            }
        }

        if (curentStatus && ProgressCokies.levels.CountWonLevels < 20)
        {
            _tutorialTapTaskGiver = TutorialClick(true);
            StartCoroutine(_tutorialTapTaskGiver);
        }

        // Получение последнего уровня 
        ProgressCokies.Levels.LevelsItem itemDayMissionMax = ProgressCokies.levels.GetLevelByID(ConfigLoader.UniqueMission.indexOpenLevel);
        ProgressCokies.GameMission.GameMissionItem itemCurrentUnicMission = ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.Exactor);
        bool StartUniqMission = false;
        //Unak Mission
        if (ConfigLoader.UniqueMission.countOpenMissionDay <= ProgressCokies.gamesMission.gameDays && itemDayMissionMax.isOpen && !itemDayMissionMax.activatedLevel
            && !itemCurrentUnicMission.isComplete)
        {
            if (!ProgressCokies.gamesMission.ExactorisInit)
            {
                SetDayUniqueMission();
            }

            int listCount = ConfigLoader.UniqueMission.listMission.Count;
            // Offered only while car slot 3 still lacks its full blueprint count.
            if (ProgressCokies.gamesMission.ExactorisInit && ProgressCokies.shop.cars[3].BluePrint < ConfigLoader.CarUpgrade.Cars[3].CountBluePrint)
            {
                SCRListUnicMission missionday = ConfigLoader.UniqueMission.listMission[ProgressCokies.gamesMission.dayMissionExactor % listCount];
                TaskGiver.gameObject.SetActive(true);
                foundtaskscount++;
                StartUniqMission = true;
                _exactorMission = true;
                int lastIndex = ProgressCokies.gamesMission.indexCoefExactor;
                TaskGiver.transform.GetChild(0).gameObject.SetActive(!ProgressCokies.gamesMission.isUseExactor);
                // The ready marker appears only after acceptance and once collected values reach
                // the chosen need.
                TaskGiver.transform.GetChild(1).gameObject.SetActive(ProgressCokies.gamesMission.isUseExactor && itemCurrentUnicMission.MyValues >=
                    missionday.needElements[lastIndex].valueNeed);
            }
        }
        transformLayout.SetTransforms();

        // && binds tighter than ||, so this reads (one giver, no Exactor, under 5 wins) or
        // OpenTaskGiver.
        if (foundtaskscount == 1 && !StartUniqMission && ProgressCokies.levels.CountWinsLevels < 5 || OpenTaskGiver)
        {
            if (!OpenTaskGiver)
            {
                _loadAutoOpenWindows = WaitForTime(new Action(() =>
                {
                    _isAutoOpen = true;
                    parentGO.GetChild(lastTaskGiver).GetComponent<Button>().onClick.Invoke();
                }));
                StartCoroutine(_loadAutoOpenWindows);
            }
            else
            {
                _loadAutoOpenWindows = WaitForTime(new Action(() =>
                {
                    _isAutoOpen = true;
                    int index = ConfigLoader.TaskRelations.Task(IdOpenTaskGiver).taskGiver;
                    parentGO.GetChild(index).GetComponent<Button>().onClick.Invoke();
                }));
                StartCoroutine(_loadAutoOpenWindows);
            }
            // Cleared here so a requested auto-open happens once.
            OpenTaskGiver = false;
        }
    }

    /// <summary>
    /// True for the two task types that can be resumed, which keep their marker and get the
    /// Continue label.
    /// </summary>
    private bool MultiTasks(MANTaskManager.eTypeTask task)
    {
        return (task == MANTaskManager.eTypeTask.RescueFriend || task == MANTaskManager.eTypeTask.TheftAuto) ? true : false;
    }

    /// <summary>
    /// Unregisters the back action, shows FirstWindow again, closes the dialog, clears accept,
    /// resets the layout, stops the hints and unsubscribes from shop closes.
    /// </summary>
    private void OnDisable()
    {
        MANInputBackManager.Instance.DestroyLast(CloseDialogWindow);
        FirstWindow.SetActive(true);
        ActiveDialog = false;

        accept.onClick.RemoveAllListeners();

        transformLayout.SetToAllInstantly();

        if (_tutorialTapTaskGiver != null)
            StopCoroutine(_tutorialTapTaskGiver);
        TutorialSaloonReward.SetActive(false);
        TutorialSaloonMission.SetActive(false);
        ParentTutorial.SetActive(false);

        GUIUpperPanel.Instance._newShopPanel.OnClose -= UpdateExcactor;
    }

    /// <summary>
    /// After the shop closes, refreshes the Exactor giver's ready marker against the collected
    /// values, while the mission is accepted and not complete.
    /// </summary>
    private void UpdateExcactor()
    {
        ProgressCokies.GameMission.GameMissionItem currentbluePrints = ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.Exactor);
        if (ProgressCokies.gamesMission.isUseExactor && !ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.Exactor).isComplete)
        {
            int lastIndex = ProgressCokies.gamesMission.indexCoefExactor;
            int listCount = ConfigLoader.UniqueMission.listMission.Count;
            SCRListUnicMission missionday = ConfigLoader.UniqueMission.listMission[ProgressCokies.gamesMission.dayMissionExactor % listCount];
            TaskGiver.transform.GetChild(1).gameObject.SetActive(ProgressCokies.gamesMission.isUseExactor && currentbluePrints.MyValues >=
                missionday.needElements[lastIndex].valueNeed);
        }
    }

    /// <summary>
    /// Reading gives the dialog window's active state. Setting opens or closes the window and, on
    /// open, builds its whole content from activatedTask, or from today's Exactor mission when that
    /// is null.
    /// </summary>
    private bool ActiveDialog
    {
        get { return dialogWindow.activeSelf; }
        set
        {
            // Keeps the reward-click guard in step with every open or close.
            ActiveDialog_ = value;
            accept.interactable = true;
            dialogWindow.SetActive(value);
            MusicManager.StopTextDial();
            fbcomplete.Active = false;
            if (value)
            {
                if (_loadAutoOpenWindows != null)
                    StopCoroutine(_loadAutoOpenWindows);

                if (activatedTask != null)
                {
                    // Reset inactive above on each call, then initialized for the current task.
                    fbcomplete.Init(activatedTask.id);

                    int needFuel = DPGameConfig.GetNeedFuel(ProgressCokies.progressGame.choosenCar);
                    MANGameManager.IsStaticPriceFuel(activatedTask.task, ref needFuel);
                    CountFuelTxt.text = string.Format("-{0}", needFuel);

                    if (ProgressCokies.progressGame.CountFuel < needFuel)
                        CountFuelTxt.color = _noFuel;
                    else
                        CountFuelTxt.color = _okFuel;

                    ProgressCokies.Levels.LevelsItem itemLevel = ProgressCokies.levels.GetLevelByID(activatedTask.id);
                    if (activatedTask.task == MANTaskManager.eTypeTask.TheftAuto || activatedTask.task == MANTaskManager.eTypeTask.RescueFriend)
                    {
                        // An opened multi-part level with at most 3 blueprint rewards given shows
                        // Continue instead of Accept.
                        if (itemLevel.isOpen && itemLevel.rewardBluePrint <= 3)
                        {
                            AcceptTxt.gameObject.SetActive(false);
                            ContinueTxt.gameObject.SetActive(true);
                        }
                    }

                    // The maximum is excluded, so with 4 children indices 0 to 2 are drawn and the
                    // last child is never used.
                    int randomDialog = UnityEngine.Random.Range(0, dialogPack.childCount - 1);
                    for (int i = 0; i < dialogPack.childCount - 1; i++)
                    {
                        dialogPack.GetChild(i).gameObject.SetActive(i == randomDialog);
                    }

                    string key = string.Empty;
                    key = MANLocalizationManager.Instance.GetWord(activatedTask.dialog);

                    TextStart = Texts(dialogPack.GetChild(randomDialog).GetComponent<Text>(), key);
                    StartCoroutine(TextStart);

                    // Установка наград
                    for (int i = 0; i < PrizeZone.transform.childCount; i++)
                    {
                        PrizeZone.transform.GetChild(i).gameObject.SetActive(false);
                        TextReward.transform.GetChild(i).gameObject.SetActive(false);
                    }
                    List<DPRewards.Reward> listReward = new List<DPRewards.Reward>(activatedTask.rewardInSalon);

                    bool res = false;
                    int sum = 0;
                    string blpName = string.Empty;

                    for (int i = 0; i < listReward.Count; i++)
                    {
                        res = ConfigLoader.SubstituteBlueprint.GetTypes(listReward[i].TypeReward, ref blpName, ref sum);
                        PrizeZone.transform.GetChild(i).GetChild(0).GetComponent<RawImage>().texture = ConfigLoader.TypeReward.FindReward(res ? blpName : listReward[i].TypeReward).Image;
                        TextReward.transform.GetChild(i).GetComponent<Text>().text = "+" + (res ? sum : listReward[i].Suma);
                        PrizeZone.transform.GetChild(i).gameObject.SetActive(true);
                        TextReward.transform.GetChild(i).gameObject.SetActive(true);
                    }
                }
                else
                {
                    int randomDialog = UnityEngine.Random.Range(0, dialogPack.childCount - 1);
                    for (int i = 0; i < dialogPack.childCount - 1; i++)
                    {
                        dialogPack.GetChild(i).gameObject.SetActive(i == randomDialog);
                    }

                    // The Exactor cost uses the car's need alone, without the per-task price
                    // check.
                    int needFuel = DPGameConfig.GetNeedFuel(ProgressCokies.progressGame.choosenCar);
                    CountFuelTxt.text = string.Format("-{0}", needFuel);
                    if (ProgressCokies.progressGame.CountFuel < needFuel)
                        CountFuelTxt.color = _noFuel;
                    else
                        CountFuelTxt.color = _okFuel;


                    int listCount = ConfigLoader.UniqueMission.listMission.Count;
                    SCRListUnicMission missionday = ConfigLoader.UniqueMission.GetUniqMissionDay(ProgressCokies.gamesMission.dayMissionExactor % listCount);
                    string word = string.Empty;
                    ProgressCokies.GameMission.GameMissionItem currentbluePrints = ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.Exactor);
                    if (missionday != null)
                    {
                        // Shows the mission text while collected values are below the need and the
                        // reward text once they reach it; an empty translation falls back to the
                        // mission text.
                        word = MANLocalizationManager.Instance.GetWord(currentbluePrints.MyValues <
                            missionday.needElements[ProgressCokies.gamesMission.indexCoefExactor].valueNeed ?
                            missionday.DialogMission : missionday.RewardDisalog);
                        if (word == string.Empty)
                            word = missionday.DialogMission;
                        TextStart = Texts(dialogPack.GetChild(randomDialog).GetComponent<Text>(), word);
                        StartCoroutine(TextStart);

                        // Установка наград
                        List<DPRewards.Reward> listReward = missionday.WinPrize;

                        for (int i = 0; i < PrizeZone.transform.childCount; i++)
                        {
                            PrizeZone.transform.GetChild(i).gameObject.SetActive(false);
                            TextReward.transform.GetChild(i).gameObject.SetActive(false);
                        }
                        bool res = false;
                        int sum = 0;
                        string blpName = string.Empty;

                        for (int i = 0; i < listReward.Count; i++)
                        {
                            res = ConfigLoader.SubstituteBlueprint.GetTypes(listReward[i].TypeReward, ref blpName, ref sum);
                            PrizeZone.transform.GetChild(i).GetChild(0).GetComponent<RawImage>().texture = ConfigLoader.TypeReward.FindReward(res ? blpName : listReward[i].TypeReward).Image;
                            TextReward.transform.GetChild(i).GetComponent<Text>().text = "+" + (res ? sum : listReward[i].Suma);
                            PrizeZone.transform.GetChild(i).gameObject.SetActive(true);
                            TextReward.transform.GetChild(i).gameObject.SetActive(true);
                        }

                        // Before acceptance the label reads Continue; after acceptance progress is
                        // shown, and a met need switches the label to Reward.
                        if (ProgressCokies.gamesMission.isUseExactor)
                        {
                            fbcomplete.InitBluePrints(currentbluePrints.MyValues, missionday.needElements[ProgressCokies.gamesMission.indexCoefExactor].valueNeed,
                                missionday.needElements[ProgressCokies.gamesMission.indexCoefExactor].BluePrintNeed);
                            if (currentbluePrints.MyValues >= missionday.needElements[ProgressCokies.gamesMission.indexCoefExactor].valueNeed)
                            {
                                AcceptTxt.gameObject.SetActive(false);
                                RewardTxt.gameObject.SetActive(true);
                            }
                        }
                        else
                        {
                            AcceptTxt.gameObject.SetActive(false);
                            ContinueTxt.gameObject.SetActive(true);
                        }
                    }
                }

            }
            else
            {
                // Closing restores the default Accept label when Take or Continue was showing.
                if (TakeTxt.gameObject.activeSelf || ContinueTxt.gameObject.activeSelf)
                {
                    AcceptTxt.gameObject.SetActive(true);
                    TakeTxt.gameObject.SetActive(false);
                    ContinueTxt.gameObject.SetActive(false);
                }
            }
        }
    }

    [SerializeField]
    private SmartLocalization.Editor.LocalizedText _missionText;
    [SerializeField]
    private CanvasGroup _startButtonCanvas;

    /// <summary>
    /// Typewriter effect. Outside reward dialogs it shows the skip button and dims and locks accept
    /// until typing ends. Afterward it restarts the accept animator one second later, hides skip
    /// and leaves isSkip true.
    /// </summary>
    private IEnumerator Texts(Text text, string needText, bool rewardText = false)
    {
        float currentTime = 0f;
        isSkip = false;
        Animator an = accept.GetComponent<Animator>();
        CanvasGroup CG = accept.GetComponent<CanvasGroup>();
        if (an != null)
        {
            an.enabled = false;
        }
        if (!rewardText)
        {
            skipText.gameObject.SetActive(true);
            accept.interactable = false;
            CG.alpha = 0.5f;
        }
        MusicManager.TextSaloonDial();
        for (int i = 0; i <= needText.Length; i++)
        {
            // Skipping jumps straight to the full text; the loop then ends after that single step.
            if (isSkip)
                i = needText.Length;

            currentTime += Time.deltaTime;
            text.text = needText.Substring(0, i);
            // The untyped rest stays in the string inside a fully transparent color tag, so the
            // text box keeps its final size. For "Hi" the steps are "" + hidden "Hi", then "H" +
            // hidden "i", then "Hi", taking 0.6 s at 0.2.
            string nextText = "<color=#00000000>" + needText.Substring(i, needText.Length - i) + "</color>";
            text.text += nextText;

            yield return new WaitForSeconds(letterDelay);
        }
        if (!rewardText)
        {
            CG.alpha = 1f;
            accept.interactable = true;
        }
        _animationStartBnt = AnimationButtonAccept(an);
        StartCoroutine(_animationStartBnt);

        skipText.gameObject.SetActive(false);
        isSkip = true;
        MusicManager.StopTextDial();
    }

    /// <summary>
    /// Re-enables the accept animator after one real second.
    /// </summary>
    private IEnumerator AnimationButtonAccept(Animator an)
    {
        yield return new WaitForSecondsRealtime(1f);
        if (an != null)
        {
            an.enabled = true;
        }
    }

    /// <summary>
    /// Closes the dialog through the setter before handing control to the home screen.
    /// </summary>
    private void GoHome()
    {
        closing = true;
        ActiveDialog = false;
        LogicCrossMenu.Instance.ClickGoHome();
    }


    /// <summary>
    /// Tells whether any open level still has a reward of type find at or after index
    /// rewardBluePrint. With 5 rewards and rewardBluePrint 3, only indices 3 and 4 are checked.
    /// </summary>
    private bool IsFindBluePrintInReward(string find)
    {
        foreach (SCRTasksRelations.TaskItem item in ConfigLoader.TaskRelations.tasks)
        {
            ProgressCokies.Levels.LevelsItem level = ProgressCokies.levels.GetLevelByID(item.id);
            if (level.isOpen)
            {
                for (int i = level.rewardBluePrint; i < item.rewards.Length; i++)
                {
                    if (item.rewards[i].TypeReward == find)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Same scan as IsFindBluePrintInReward but counts every match; SetDayUniqueMission uses it for
    /// the blueprint supply.
    /// </summary>
    private int MapBluePrint(string find)
    {
        int count = 0;
        foreach (SCRTasksRelations.TaskItem item in ConfigLoader.TaskRelations.tasks)
        {
            ProgressCokies.Levels.LevelsItem level = ProgressCokies.levels.GetLevelByID(item.id);
            if (level.isOpen)
            {
                for (int i = level.rewardBluePrint; i < item.rewards.Length; i++)
                {
                    if (item.rewards[i].TypeReward == find)
                    {
                        count++;
                    }
                }
            }
        }
        return count;
    }
}
