/*
 * Runs the pre-level booster briefing: it fills the mission name, price labels, value labels and
 * button handlers for each booster slot, then lets the player buy boosters with coins, get one by
 * watching a reward video, or, on the booster tutorial run, take each for free. Init must run
 * first: it loads the booster config, wires the buttons and subscribes to the shop's noMoney and
 * OnBuyProduct events, which CloseWindows removes again. The takeTutorialBoosters flag picks
 * between paid mode and tutorial mode. indexBuy picks the price tier shared by every slot. Each
 * grant fires BoosterAddValue with the booster's type and coefficient.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GUIBriefingGame : MonoBehaviour
{
    /// <summary>
    /// Handler for BoosterAddValue; coef is the raw coefficient from the booster config for the
    /// chosen car.
    /// </summary>
    public delegate void DelBuyBoosters(SCRBoosters.ETypeBossters type, float coef);
    public event DelBuyBoosters BoosterAddValue;
    /// <summary>
    /// Ties one mission-name label object to the task type it should be shown for.
    /// </summary>
    [System.Serializable]
    public class MissionNames
    {
        public GameObject go;
        public Text missionName;
        public MANTaskManager.eTypeTask typeTask;
    }
    /// <summary>
    /// Per-slot UI for one booster; its position in listBoosters is used as the index into the
    /// chosen car's boosters config.
    /// </summary>
    [System.Serializable]
    public class BriefBoostersItem
    {
        public Button btn;
        public Button btnWatchVideo;
        public Button btnTakeBooster;
        public Text price;
        public Image icoprice;
        /// <summary>
        /// Set once the slot has been bought, granted by video or taken in the tutorial; SetPrices,
        /// UpdateButtons and Update then skip the slot.
        /// </summary>
        [HideInInspector]
        public bool isBuy;
        [HideInInspector]
        public SCRBoosters.ETypeBossters typebooster;
        [HideInInspector]
        public float values;
        /// <summary>
        /// Objects hidden while the tutorial dialogue plays and after the slot is granted;
        /// SpawnButton shows them again.
        /// </summary>
        public List<GameObject> disableObjects = new List<GameObject>();
        public Text valueTxt;

        public Animator animatorButton;
        public Animator animatorButtonWatch;
    }

    /// <summary>
    /// Called from CloseWindows just before the object is destroyed; starts as an empty delegate so
    /// it can be invoked without a null check.
    /// </summary>
    public System.Action onClose = delegate { };
    [Header("List object")]
    public List<BriefBoostersItem> listBoosters = new List<BriefBoostersItem>();

    public List<MissionNames> namesMission = new List<MissionNames>();

    [Header("Color")]
    public Color normalColor;
    public Color noMoneyColor;

    [Header("Button")]
    public Button btnClose;
    public Button buyCoinsBtn;

    [Header("Classes")]
    public GUIBriefingStartScreen startBriefing;
    public GUIUpperBarBriefing upperBarGame;
    private SCRBoosters boosters;

    [Header("GameObjects")]
    [SerializeField]
    GameObject WindowNoCoins;
    public GameObject NameParentWindow;
    public GameObject ItemsParent;

    [Header("Animators")]
    public Animator AnimationNameMission;
    public Animator AnimationButtonStart;
    public Animator SpawnBriefing;
    public Animator BoosterWindowAnimator;
    public Animator TintTutorial;
    public Animator ParentBoosterAnimator;


    [Header("Other class")]
    public Text Money;
    public GUIDialogueController dialogues;

    public GUINoVideoAvailable noVideoAvailable;

    /// <summary>
    /// Count of coin purchases plus tutorial takes; every unbought slot reads prices[indexBuy], so
    /// each purchase moves the remaining slots to the next price tier. Video grants leave it
    /// unchanged.
    /// </summary>
    private int indexBuy = 0;
    /// <summary>
    /// Set by NoVideo after a video fails, so the video button is not offered again in this window.
    /// </summary>
    private bool isNotAdvert;
    private int indexAdvert;
    /// <summary>
    /// Static, so it outlives this window (CloseWindows destroys it) and the next briefing offers
    /// the video on a different slot.
    /// </summary>
    private static int _prevWatchBooster = -1;
    /// <summary>
    /// Slot that offers a video; stays -1 when no reward video was available in Init, so no slot
    /// matches.
    /// </summary>
    private int indexRandomWatch = -1;
    private List<int> boostersLeft = new List<int>();

    public Text MissionName
    {
        get
        {
            // A KillBoss task whose level has rewardBluePrint above 0 uses the KillTimes label;
            // every other task uses the label for its own type. Init applies the same mapping when
            // it shows the labels.
            MANTaskManager.eTypeTask t = (ConfigLoader.TaskRelations.Task(MANBaseManager.taskId).task == MANTaskManager.eTypeTask.KillBoss && ProgressCokies.levels.GetLevelByID(MANBaseManager.taskId).rewardBluePrint > 0) ? MANTaskManager.eTypeTask.KillTimes : ConfigLoader.TaskRelations.Task(MANBaseManager.taskId).task;

            MissionNames mn = namesMission.Find(w => w.typeTask == t);
            if (mn != null)
            {
                return mn.missionName;
            }
            return null;
        }
    }

    public void Init()
    {
        gameObject.SetActive(true);
        startBriefing.Init();

        ProgressCokies.Levels.LevelsItem level = ProgressCokies.levels.GetLevelByID(MANBaseManager.taskId);
        MANTaskManager.eTypeTask task = ConfigLoader.TaskRelations.Task(MANBaseManager.taskId).task;

        // Tutorial mode (flag false) happens only when this level is not yet won and exactly one
        // level has been won; in any other case the flag is true and the normal paid briefing is
        // used.
        ProgressCokies.progressGame.takeTutorialBoosters = !(!level.won && ProgressCokies.levels.CountWonLevels == 1);
        if (ProgressCokies.progressGame.takeTutorialBoosters)
        {
            MANInputBackManager.Instance.RegisterAction(LogicHUDController.Instance.brifWindows.CloseWindows);
            startBriefing.Active = true;
        }
        else
        {
            // In tutorial mode an empty handler is registered as the back action;
            // BuyTutorialBooster removes it once every booster is taken and registers the real
            // close action.
            MANInputBackManager.Instance.RegisterAction(EmptiFunc);
            startBriefing.Active = false;
            BoosterWindowAnimator.Play("HUD_boosterSpawn_tut");

            // The briefing panel stays hidden until the tutorial dialogue pack finishes; this
            // callback then shows it and plays its spawn. SpawnButton waits for the booster window
            // animation before it shows the take buttons.
            dialogues.ShowDialogPack(ConfigLoader.Dialogue("BoosterTutorial"), delegate
            {
                startBriefing.Active = true;
                SpawnBriefing.Play("BriefingSpawn");
                TintTutorial.gameObject.SetActive(true);
                BoosterWindowAnimator.SetTrigger("Finish_dialogue");
                StartCoroutine(SpawnButton(BoosterWindowAnimator));
            });
        }
        boosters = ConfigLoader.Boosters;
        SetPrices();
        StartCoroutine(SpawnWindow());
        for (int i = 0; i < namesMission.Count; i++)
        {
            namesMission[i].go.gameObject.SetActive(namesMission[i].typeTask == ((task == MANTaskManager.eTypeTask.KillBoss && level.rewardBluePrint > 0) ? MANTaskManager.eTypeTask.KillTimes : task));
        }
        // For KillEnemies and KillEnemiesByTime the label is rebuilt from its localization key,
        // with "*" replaced by the task's needValue; a template "Kill * enemies" with needValue 30
        // gives "Kill 30 enemies".
        if (ConfigLoader.TaskRelations.Task(MANBaseManager.taskId).task == MANTaskManager.eTypeTask.KillEnemies)
        {
            var mn = namesMission.Find(w => w.typeTask == MANTaskManager.eTypeTask.KillEnemies);
            if (mn != null)
            {
                var loc = mn.missionName.GetComponent<SmartLocalization.Editor.LocalizedText>();
                if (loc != null)
                {
                    mn.missionName.text = SmartLocalization.MANLocalizationManager.Instance.GetWord(loc.localizedKey);
                    mn.missionName.text = mn.missionName.text.Replace("*", ConfigLoader.TaskRelations.Task(MANBaseManager.taskId).needValue.ToString());
                }
            }
        }
        else if (ConfigLoader.TaskRelations.Task(MANBaseManager.taskId).task == MANTaskManager.eTypeTask.KillEnemiesByTime)
        {
            var mn = namesMission.Find(w => w.typeTask == MANTaskManager.eTypeTask.KillEnemiesByTime);
            if (mn != null)
            {
                var loc = mn.missionName.GetComponent<SmartLocalization.Editor.LocalizedText>();
                if (loc != null)
                {
                    mn.missionName.text = SmartLocalization.MANLocalizationManager.Instance.GetWord(loc.localizedKey);
                    mn.missionName.text = mn.missionName.text.Replace("*", ConfigLoader.TaskRelations.Task(MANBaseManager.taskId).needValue.ToString());
                }
            }
        }

        for (int i = 0; i < listBoosters.Count; i++)
        {
            // Copied per pass so each click handler keeps its own slot index instead of sharing
            // the loop variable.
            int index = i;
            // Non-rocket boosters show their coefficient as a percent and rocket shows the raw
            // count: a coefficient of 0.5 gives "+50%", a rocket coefficient of 2 gives "+2".
            string vals = "+" + ((boosters.boosters[ProgressCokies.progressGame.choosenCar].boosters[i].type != SCRBoosters.ETypeBossters.rocket) ? boosters.boosters[ProgressCokies.progressGame.choosenCar].boosters[i].coefValues * 100 : boosters.boosters[ProgressCokies.progressGame.choosenCar].boosters[i].coefValues).ToString();
            if (boosters.boosters[ProgressCokies.progressGame.choosenCar].boosters[i].type != SCRBoosters.ETypeBossters.rocket)
                vals += "%";
            listBoosters[i].valueTxt.text = vals;
            listBoosters[i].typebooster = boosters.boosters[ProgressCokies.progressGame.choosenCar].boosters[i].type;
            listBoosters[i].values = boosters.boosters[ProgressCokies.progressGame.choosenCar].boosters[i].coefValues;
            listBoosters[i].btn.onClick.AddListener(delegate
            {
                BuyBoosters(index, true);
            });

            listBoosters[i].btnWatchVideo.onClick.AddListener(delegate { WatchVideoFreeBooster(index); });

            listBoosters[i].btnTakeBooster.onClick.AddListener(() => { BuyTutorialBooster(index); });

            listBoosters[i].btn.gameObject.SetActive(ProgressCokies.progressGame.takeTutorialBoosters);
            listBoosters[i].btnWatchVideo.gameObject.SetActive(ProgressCokies.progressGame.takeTutorialBoosters);
            // Tutorial take buttons start hidden; SpawnButton shows them after the tutorial
            // animation.
            listBoosters[i].btnTakeBooster.gameObject.SetActive(false);
            
            btnClose.gameObject.SetActive(ProgressCokies.progressGame.takeTutorialBoosters);
        }
        SetPrices();


        buyCoinsBtn.gameObject.SetActive(ProgressCokies.progressGame.takeTutorialBoosters);



        if (AdvertWrapper.instance.CheckRewardVideo(AdvertWrapper.eRewardVideoType.Booster))
        {
            // Picks the video slot among 0 to 2, redrawing until it differs from the previous
            // briefing's slot.
            indexRandomWatch = Random.Range(0, 3);
            while (indexRandomWatch == _prevWatchBooster)
                indexRandomWatch = Random.Range(0, 3);

            _prevWatchBooster = indexRandomWatch;
        }

        if (!ProgressCokies.progressGame.takeTutorialBoosters)
        {
            // In tutorial mode the slot extras stay hidden until SpawnButton shows them again.
            for (int i = 0; i < listBoosters.Count; i++)
            {
                for (int j = 0; j < listBoosters[i].disableObjects.Count; j++)
                {
                    listBoosters[i].disableObjects[j].SetActive(false);
                }
            }
        }
        if (btnClose != null) 
            btnClose.onClick.AddListener(delegate
            {
                CloseWindows();
            });
        if (buyCoinsBtn != null)buyCoinsBtn.onClick.AddListener(OpenShop);


        // Both subscriptions are removed in CloseWindows before the object is destroyed.
        upperBarGame.shop.noMoney += SpawnNoMoney;
        upperBarGame.shop.OnBuyProduct += SetPrices;
        UpdateButtons();
    }

    /// <summary>
    /// Waits for the length of the animator's current state, counted in unscaled time so a paused
    /// timescale does not stall it, then shows each slot's extras and its tutorial take button.
    /// </summary>
    private IEnumerator SpawnButton(Animator anim)
    {
        float currentTime = 0f;
        float maxTime = anim.GetCurrentAnimatorStateInfo(0).length;
        while (currentTime < maxTime)
        {
            currentTime += Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
        }
        for (int i = 0; i < listBoosters.Count; i++)
        {
            for (int j = 0; j < listBoosters[i].disableObjects.Count; j++)
            {
                listBoosters[i].disableObjects[j].SetActive(true);
            }
        }

        for (int i = 0; i < listBoosters.Count; i++)
            listBoosters[i].btnTakeBooster.gameObject.SetActive(true);
    }

    /// <summary>
    /// Switches each unbought slot between the coin button and the video button, using the same
    /// test as SetPrices. In tutorial mode it only hides the buy-coins button.
    /// </summary>
    public void UpdateButtons()
    {
        if (!ProgressCokies.progressGame.takeTutorialBoosters)
        {
      
            buyCoinsBtn.gameObject.SetActive(false);
            return;
        }
        for (int i = 0; i < listBoosters.Count; i++)
        {
            if (listBoosters[i].isBuy)
                continue;

            // A video is offered only on the randomly chosen slot, only when the current price is
            // not zero, a reward video is available and no earlier video attempt failed.
            bool result = boosters.boosters[ProgressCokies.progressGame.choosenCar].boosters[i].prices[indexBuy] != 0 && AdvertWrapper.instance.CheckRewardVideo(AdvertWrapper.eRewardVideoType.Booster) && !isNotAdvert && indexRandomWatch == i;

            listBoosters[i].btnWatchVideo.gameObject.SetActive(result);
            listBoosters[i].btn.gameObject.SetActive(!result);
        }
    }

    public void DisableBoosters()
    {
        if (ItemsParent != null)
            ItemsParent.SetActive(false);
        startBriefing.TotemEnable(true);
    }


    void EmptiFunc()
    {
    }

    /// <summary>
    /// Stores the slot for VideoComplete and retry, and requests a booster reward video whose label
    /// names the slot (Health, Rocket or Fuel for slots 0 to 2).
    /// </summary>
    void WatchVideoFreeBooster(int index)
    {
        indexAdvert = index;

        MANInputBackManager.Instance.RegisterAction(NoVideo);
        string type = string.Empty;

        switch (index)
        {
            case 0: type = "Health"; break;
            case 1: type = "Rocket"; break;
            case 2: type = "Fuel"; break;
        }
        AdvertWrapper.instance.SendRequestRewardVideoEvent(AdvertWrapper.eRewardVideoType.Booster, VideoComplete, NoVideo, "Booster " + type);
    }

    /// <summary>
    /// Handles a missing or failed video: removes the back action registered for the request, shows
    /// the no-video window with a retry for the same slot, and disables further video offers before
    /// it refreshes the buttons.
    /// </summary>
    void NoVideo()
    {
        MANInputBackManager.Instance.DestroyLast(NoVideo);
        noVideoAvailable.onTryAgain = () => { WatchVideoFreeBooster(indexAdvert); };
        noVideoAvailable.Open(true);
        DisableTint();
        isNotAdvert = true;
        SetPrices();
        UpdateButtons();
    }

    /// <summary>
    /// On success the slot is granted through BuyBoosters with isbuy false, so no coins are taken,
    /// indexBuy is unchanged and a video analytics event is logged; on failure it falls back to
    /// NoVideo.
    /// </summary>
    private void VideoComplete(bool obj)
    {
        DisableTint();
        if (obj)
        {
            noVideoAvailable.ActiveWindow = false;
            MANInputBackManager.Instance.DestroyLast(NoVideo);
            AdvertWrapper.instance.AddBoosterMinutes();
            BuyBoosters(indexAdvert, false);
            UpdateButtons();
        }
        else
        {
            NoVideo();
        }

    }

    void DisableTint()
    {
    }
    // Show windows from Game Start
    IEnumerator SpawnWindow()
    {
        // Waits one frame, then triggers the spawn only if the briefing panel is active; in
        // tutorial mode it is still hidden, and the dialogue callback plays the spawn instead.
        yield return new WaitForEndOfFrame();
        if (startBriefing.Active)
            SpawnBriefing.SetTrigger("spawn");
    }

    // Show windows for no money
    void SpawnNoMoney()
    {
        WindowNoCoins.SetActive(true);
    }

    #region handlers
    //Open Shop
    void OpenShop()
    {
        // The shop is opened inside the game manager's transition and set to the coins panel.
        MANGameManager.Transition(() =>
        {

            upperBarGame.shop.gameObject.SetActive(true);
            upperBarGame.UpperBar.SetActive(true);
            
            upperBarGame.shop.SetPanel(SCRShopMagazine.eTypePurchases.Coins);
            upperBarGame.shop.DestroyBackClick();
        });
    }

    /// <summary>
    /// Unsubscribes from the shop events before Destroy so the shop no longer calls into this
    /// window, and invokes onClose first.
    /// </summary>
    public void CloseWindows()
    {
        gameObject.SetActive(false);
        LogicHUDController.Instance.ClickHandlerResume();
        AnimationNameMission.SetTrigger("if_exitBoosters");
        upperBarGame.shop.noMoney -= SpawnNoMoney;
        upperBarGame.shop.OnBuyProduct -= SetPrices;
        onClose();
        Destroy(gameObject);
    }
    #endregion

    /// <summary>
    /// Grants a slot. With isbuy true it opens the shop when coins are short and returns without
    /// effect if the slot is already bought. It then hides the slot's controls, marks it bought,
    /// charges the current tier price, advances indexBuy, refreshes prices, counts a booster use
    /// for the daily mission, logs analytics and fires BoosterAddValue.
    /// </summary>
    public void BuyBoosters(int index, bool isbuy = true)
    {
        int price = boosters.boosters[ProgressCokies.progressGame.choosenCar].boosters[index].prices[indexBuy];
        if (isbuy)
        {
            if (ProgressCokies.shop.money < price || listBoosters[index].isBuy)
            {
                if (ProgressCokies.shop.money < price)
                    OpenShop();

                return;
            }

        }


        if (!AnimationButtonStart.enabled)
            AnimationButtonStart.enabled = true;


        // Animator triggers are one-based: slot 0 fires "booster1_off".
        string vals = string.Format("booster{0}_off", index + 1);
        Debug.Log("is activebooster " + (index + 1));
        ParentBoosterAnimator.SetTrigger(vals);


        listBoosters[index].valueTxt.gameObject.SetActive(false);

        listBoosters[index].btn.interactable = false;
        listBoosters[index].btnWatchVideo.interactable = false;
        listBoosters[index].btn.gameObject.SetActive(false);
        listBoosters[index].btnWatchVideo.gameObject.SetActive(false);

        listBoosters[index].animatorButton.SetTrigger("dis");

        listBoosters[index].isBuy = true;

        for (int i = 0; i < listBoosters[index].disableObjects.Count; i++)
        {
            listBoosters[index].disableObjects[i].SetActive(false);
        }
        if (isbuy)
        {
            ProgressCokies.shop.SetMoney(-price, "buy booster from game", "Game briefing");
            indexBuy++;
        }
        // Called after indexBuy advances so the remaining slots show their next-tier price.
        SetPrices();

        ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.UseBoosters).MyValues++;
        if (isbuy)
        {
            // A purchase at price 0 is logged with a "Free_" prefix.
            string free = (price == 0) ? "Free_" : string.Empty;
            Lorvizo.Analytics.AnalyticsManager.Log_Event("Booster", free + listBoosters[index].typebooster.ToString(), "Level_" + ConfigLoader.TaskRelations.Task(ProgressCokies.progressGame.lastid).indexMission);
        }
        else
        {
            string res = "Video booster_" + listBoosters[index].typebooster.ToString();
            Lorvizo.Analytics.AnalyticsManager.Log_Event("video", res, "Level_" + ConfigLoader.TaskRelations.Task(ProgressCokies.progressGame.lastid).indexMission);

        }

        LogicHUDController.Instance.ActiveTypeBoosterWindow(listBoosters[index].typebooster);
        if (BoosterAddValue != null)
            BoosterAddValue(listBoosters[index].typebooster, listBoosters[index].values);
    }

    /// <summary>
    /// Each frame, plays "dis" on an unbought slot's button when its current price is more than the
    /// coins, and "Normal" when it is affordable, skipping inactive buttons.
    /// </summary>
    void Update()
    {
        for (int i = 0; i < listBoosters.Count; i++)
        {
            if (listBoosters[i].isBuy)
                continue;


            int price = boosters.boosters[ProgressCokies.progressGame.choosenCar].boosters[i].prices[indexBuy];
            if (listBoosters[i].isBuy || ProgressCokies.shop.money < price)
            {

                if (listBoosters[i].animatorButton.gameObject.activeSelf)
                    listBoosters[i].animatorButton.Play("dis");
            }
            if (!listBoosters[i].isBuy && price <= ProgressCokies.shop.money && listBoosters[i].animatorButton.gameObject.activeSelf)
            {
                listBoosters[i].animatorButton.Play("Normal");
            }


        }
    }


    /// <summary>
    /// Tutorial grant: no coins are checked or charged, but indexBuy still advances, so once it
    /// reaches the slot count every booster has been taken.
    /// </summary>
    public void BuyTutorialBooster(int index)
    {
        listBoosters[index].valueTxt.gameObject.SetActive(false);
        listBoosters[index].btn.interactable = false;
        listBoosters[index].btnWatchVideo.interactable = false;
        listBoosters[index].btnTakeBooster.interactable = false;

        for (int i = 0; i < listBoosters[index].disableObjects.Count; i++)
        {
            listBoosters[index].disableObjects[i].SetActive(false);
        }
        listBoosters[index].btnTakeBooster.gameObject.SetActive(false);

        string vals = string.Format("booster{0}_off", index + 1);
        ParentBoosterAnimator.SetTrigger(vals);

        listBoosters[index].isBuy = true;
        indexBuy++;

        if (BoosterAddValue != null)
            BoosterAddValue(listBoosters[index].typebooster, listBoosters[index].values);
        LogicHUDController.Instance.ActiveTypeBoosterWindow(listBoosters[index].typebooster);

        // After the last take the tutorial ends: the flag is set to true, the close button
        // appears, and the empty back handler is swapped for the window's close action.
        if (indexBuy == listBoosters.Count)
        {
            TintTutorial.enabled = true;
            ProgressCokies.progressGame.takeTutorialBoosters = true;

            btnClose.gameObject.SetActive(ProgressCokies.progressGame.takeTutorialBoosters);
            if (!AnimationButtonStart.enabled)
                AnimationButtonStart.enabled = true;
            MANInputBackManager.Instance.DestroyLast(EmptiFunc);
            MANInputBackManager.Instance.RegisterAction(LogicHUDController.Instance.brifWindows.CloseWindows);
        }
    }

    /// <summary>
    /// Set Price for briefing panel
    /// </summary>
    public void SetPrices()
    {
        // In tutorial mode prices are not shown, so nothing is updated.
        if (!ProgressCokies.progressGame.takeTutorialBoosters)
            return;

        if (Money != null)
            Money.text = string.Format("{0}", ProgressCokies.shop.money);


        int countBuy = 0;
        for (int i = 0; i < listBoosters.Count; i++)
        {
            if (listBoosters[i].isBuy)
                continue;
            int price = boosters.boosters[ProgressCokies.progressGame.choosenCar].boosters[i].prices[indexBuy];

            listBoosters[i].price.text = price.ToString();
            // Price text and icon turn noMoneyColor when the coins are below the slot's current
            // price.
            listBoosters[i].icoprice.color = ProgressCokies.shop.money < price ? noMoneyColor : normalColor;
            listBoosters[i].price.color = ProgressCokies.shop.money < price ? noMoneyColor : normalColor;

            bool result = (price != 0 && AdvertWrapper.instance.CheckRewardVideo(AdvertWrapper.eRewardVideoType.Booster) && !isNotAdvert && indexRandomWatch == i);

            listBoosters[i].btnWatchVideo.gameObject.SetActive(result);
            listBoosters[i].btn.gameObject.SetActive(!result);

            // Counts unbought slots the player cannot afford.
            if (ProgressCokies.shop.money < price)
                countBuy++;
        }
        // Reached only when no slot has been bought and none is affordable; the start button
        // animation is then enabled so the player can go on without a booster.
        if (countBuy == listBoosters.Count)
        {
            if (!AnimationButtonStart.enabled)
                AnimationButtonStart.enabled = true;
        }
    }
}
