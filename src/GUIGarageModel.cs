/*
 * Runs the garage screen. On start it builds the list of cars that can be shown from the upgrade
 * config and the saved shop progress, sorts that list by garage position, picks the car to focus
 * and hands the list to the view. Player actions arrive through view events and public methods:
 * choosing, buying, boosting or collecting a timed upgrade, and building or buying a car. Each
 * action changes ProgressCokies data and then refreshes stats, stars, skins and buy markers.
 * currentCar is a config id that indexes shop cars and config lists, while showCurrentCar is a
 * position in the sorted load list and in the view's skinners, so the two must not be swapped.
 * Timed upgrades exist both as saved TimersUpgrade records and as TimeInfo entries in Timers,
 * which Update counts down every frame.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using Lorvizo.Analytics;
using UnityEngine;

/// <summary>
/// The scene references below are used directly by Start and the action methods without null
/// checks, so each must be assigned before the object is enabled.
/// </summary>
public class GUIGarageModel : MonoBehaviour
{
    public GUIGarageView view;
    public GUIGarageRotator rotator;
    public GUIGarageBlueprint rewardBlueprint;
    public GUIGarageSnapshotManager snapshotManager;

    /// <summary>
    /// Static, so its value outlives an instance of this class. Start reads it to choose which
    /// tutorial to show. It goes back to none when that tutorial's dialog closes, or at once if the
    /// view has no tutorial of that type.
    /// </summary>
    public static GUIDataTutorial.eTypeTurorial ShowTutorial = GUIDataTutorial.eTypeTurorial.none;
    /// <summary>
    /// Animator bool that PreviewModeChange sets to the new preview state each time it toggles.
    /// </summary>
    private const string PREVIEWKEY = "PreviewMode";
    /// <summary>
    /// Animator trigger that starts the blueprint reward animation; CheckAnimation then waits for
    /// the "blueprint_reward" state.
    /// </summary>
    private const string KEYBLUEPRINT = "is_carBlueprint_reward";
    /// <summary>
    /// Level that every stat of a boss car is set to when SetCarBought completes it.
    /// </summary>
    private const int COUNTUPGRADEBOSSCAR = 3;

    /// <summary>
    /// One set of indicator objects for a single stat. Only objects whose type matches the
    /// requested type stay active.
    /// </summary>
    [Serializable]
    public class MarkerUpgrade
    {
        public enum ETypeMarker
        {
            none,
            green,
            blue,
            yellow
        }

        [Serializable]
        public struct MarkerStruct
        {
            public ETypeMarker type;
            public GameObject go;
        }

        public List<MarkerStruct> Markers;

        /// <summary>
        /// Each marker is turned on exactly when its type equals the argument, so passing none
        /// hides every marker unless one is itself tagged none. Markers that share a type light up
        /// together.
        /// </summary>
        public void ActiveMarker(ETypeMarker type)
        {
            for (int i = 0; i < Markers.Count; i++)
            {
                var some = Markers[i];
                some.go.SetActive(type == Markers[i].type);
            }
        }
    }

    /// <summary>
    /// One marker group per stat, driven by SetMarkerUpgrade: green means blueprints and money both
    /// suffice, blue means only blueprints suffice, and yellow means only money suffices.
    /// </summary>
    public MarkerUpgrade MarkerDamage;
    public MarkerUpgrade MarkerArmor;
    public MarkerUpgrade MarkerSpeed;
    public MarkerUpgrade MarkerFuel;
    /// <summary>
    /// Car index last passed to SetMarkerUpgrade; the player's stat levels are read through it
    /// there.
    /// </summary>
    int realCar;


    [Serializable]
    public class PlayerCar
    {
        public GameObject go;
        public int armorUp;
        public int damageUp;
        public int speedUp;
        public int fuelUp;
    }

    public PlayerCar[] playerCarsTest;

    List<CarItem> _carItems = new List<CarItem>();

    /// <summary>
    /// Height passed to view.ActiveCarInGarage when the first car is revealed after the tutorial
    /// portrait animation; the inspector limits it to 0–500.
    /// </summary>
    [SerializeField]
    [Range(0f, 500f)]
    float HeightSpawn;


    /// <summary>
    /// One loadable car. go is the prefab from Resources, position is its GaragePosition and is
    /// used for sorting, index is its place in the config list, and idConfig is its config
    /// PositionToList value, which the rest of the class compares with shop car indices.
    /// </summary>
    public class CarLoad
    {
        public GameObject go;
        public int position;
        public int index;
        public int idConfig;

        public CarLoad(GameObject go, int position, int index, int idConfig)
        {
            this.go = go;
            this.position = position;
            this.index = index;
            this.idConfig = idConfig;
        }
    }

    public class CarItem
    {
        public int damageUp;
        public int armorUp;
        public int speedUp;
        public int fuelUp;
    }

    /// <summary>
    /// Runtime state of one timed upgrade. time is the number of seconds left, startTime is the
    /// full duration, and pricePrem is the premium cost to finish now; Update scales pricePrem down
    /// from startPremPrice as time runs out. ready becomes true once time reaches zero.
    /// </summary>
    public class TimeInfo
    {
        public DateTime beginTime;
        public int currentCar;
        public float time;
        public float startTime;
        public float pricePrem;
        public string name;
        public bool ready;
        public float startPremPrice;
    }

    /// <summary>
    /// Kept in step with ProgressCokies.shop.upgrades. SetTimers rebuilds it from the saved list,
    /// Bought adds to both lists, and UpgradeSet removes the matching entry from both.
    /// </summary>
    public List<TimeInfo> Timers = new List<TimeInfo>();

    /// <summary>
    /// Sorted by garage position in Start. Its order matches view.SkinnerCars, so entry i and
    /// skinner i belong to the same car.
    /// </summary>
    List<CarLoad> _loadCars = new List<CarLoad>();
    public List<CarLoad> CarsLoad
    {
        get
        {
            return _loadCars;
        }
    }

    public Animator mainCanvasAnimator;

    private List<CONSkinnerController> carSkinners;

    void Awake()
    {
    }

    /// <summary>
    /// Together with the lastBl fields, these are the currency and blueprint totals seen on the
    /// last frame; Update redraws the markers only when one of them changes.
    /// </summary>
    float LastMoney;
    float LastPrem;

    public GUIDataTutorial.eTypeTurorial loctutorial;
    /// <summary>
    /// Config id of the focused car. It indexes ProgressCokies.shop.cars and
    /// ConfigLoader.CarUpgrade.Cars.
    /// </summary>
    public static int currentCar;
    /// <summary>
    /// When nonzero, Start focuses the car with this config id instead of the saved choice and then
    /// resets the field to 0, so the value 0 means "use the saved car".
    /// </summary>
    public static int LoadToCar;
    /// <summary>
    /// Position of the focused car in _loadCars, used to index carSkinners and view.SkinnerCars.
    /// </summary>
    public static int showCurrentCar;

    /// <summary>
    /// Coroutine handles are kept so that OnDisable and ChangedCar can stop these particular runs.
    /// </summary>
    IEnumerator StartBackMusic;
    IEnumerator _showReward;
    IEnumerator _showCard;
    ProgressCokies.Shop.Car playerCar;

    [SerializeField]
    ParticleSystem particleUpd;

    List<CarUpgreding> _carUpgrade;
    string _choosenUp;

    /// <summary>
    /// The order of steps matters. _loadCars must be built and sorted before the focus car is
    /// resolved, view.Init needs that list, and carSkinners must be taken from the view before Init
    /// and SetCurrentSkinner index it.
    /// </summary>
    void Start()
    {
        // Before the tutorial is passed, the first car is marked not bought. SetTutorial later
        // marks it bought again through SetCarBought.
        if (!ProgressCokies.progressGame.TutorialPassed)
        {
            MusicManager.StopAllMusic();
            ProgressCokies.shop.cars[0].bought = false;
        }

        Lorvizo.Audio.AudioManager.instance.soundVolume = ProgressCokies.progressGame.soundVolume;
        Lorvizo.Audio.AudioManager.instance.musicVolume = ProgressCokies.progressGame.musicVolume;


        _carUpgrade = ConfigLoader.CarUpgrade.Cars;

        // The loop below indexes the shop cars by config index, so MANGameManager.SetSizeCarSave
        // is called first.
        MANGameManager.SetSizeCarSave();
        var shopPlayerIndex = ProgressCokies.shop.cars;
        // A boss car that is not bought is left out while its blueprints are below the configured
        // count; every other car is loaded. Example: a boss needing 10 blueprints with 7 collected
        // is skipped, and with 10 it is loaded.
        for (int i = 0; i < _carUpgrade.Count; i++)
        {
            if (_carUpgrade[i].CarIsBoss && !shopPlayerIndex[i].bought)
            {
                if (shopPlayerIndex[i].bluePrint < _carUpgrade[i].CountBluePrint)
                {
                    continue;
                }
            }

            _loadCars.Add(new CarLoad(Resources.Load(_carUpgrade[i].CarPath) as GameObject, _carUpgrade[i].GaragePosition, i, _carUpgrade[i].PositionToList));
        }

        _loadCars.Sort(CompareLoadCar);

        // FindIndex returns a position in _loadCars, or -1 if the requested car was not loaded.
        currentCar = LoadToCar == 0 ? _loadCars.FindIndex(w => w.idConfig == ProgressCokies.progressGame.choosenCar) : _loadCars.FindIndex(w => w.idConfig == LoadToCar);
        LoadToCar = 0;
        // The first car in config order whose blueprints are complete, and which is neither
        // building nor bought, takes focus over the saved choice. A special car whose showPrint is
        // still 0 is passed over.
        for (int i = 0; i < _carUpgrade.Count; i++)
        {
            int countBp = _carUpgrade[i].CountBluePrint;
            bool showSpecial = shopPlayerIndex[i].isSpecialCar && shopPlayerIndex[i].showPrint == 0;

            if (shopPlayerIndex[i].BluePrint >= countBp && !shopPlayerIndex[i].building && !shopPlayerIndex[i].bought && !showSpecial)
            {
                currentCar = _loadCars.FindIndex(w => w.idConfig == i);
                break;
            }
        }

        // This may move the focus again to a car with a pending blueprint show.
        CheckSecondBlueprint();
        playerCar = shopPlayerIndex[currentCar];

        view.Init(_loadCars.ToArray());

        view.SetToAllParameters(playerCar.damageProgress, playerCar.armorProgress, playerCar.speedProgress, playerCar.fuelProgress);
        UpdateUpgradesPanel();

        carSkinners = view.SkinnerCars;
        // Skinners come from the view in load order. Each one gets its stat look, the first weapon
        // and a hidden shooter.
        for (int i = 0; i < carSkinners.Count; i++)
        {
            SetCurrentSkinner(_loadCars[i].idConfig);
            carSkinners[i].SetWeapon(0);
            carSkinners[i].ShowShooter = false;
        }

        MusicManager.SetChangeCar(currentCar);

        UpdateProgressCar();

        // Cleared before Init and ChangedCar so that no upgrade is previewed as chosen when the
        // screen opens.
        _choosenUp = string.Empty;
        SetTimers();
        Init();
        GetProgress();
        SetMarkerUpgrade(currentCar);
        MANGameManager.StateChange(MANGameManager.eStates.Garage, true);
        GUIUpperPanel.Instance.SetGarageView(false, false);
        StartBackMusic = StartMusic();
        StartCoroutine(StartBackMusic);
        MusicManager.StartGarageEffect();
        TimersUpgrade();

        // There are three paths. On the first run the scripted tutorial plays. With no tutorial
        // requested, normal back handling is set up and the rate-us window may appear. Otherwise
        // the requested tutorial dialog runs.
        if (!ProgressCokies.progressGame.TutorialPassed)
        {
            SetTutorial();
        }
        else
        {
            if (ShowTutorial == GUIDataTutorial.eTypeTurorial.none)
            {
                view._animatorTutorial.SetBool("ShowTutorial", false);
                view.UpgradeTutorials.SetActive(false);
                MANInputBackManager.Instance.RegisterAction(GetBack);
                // The rate-us window appears at most once per request, because the flag is cleared
                // whether or not it was shown.
                if (ProgressCokies.progressGame.ShowRateUs && !ProgressCokies.progressGame.rated)
                    view.rateusWindow.gameObject.SetActive(true);
                ProgressCokies.progressGame.ShowRateUs = false;
            }
            else
            {

                // If the view's garage tutorial list has no entry of the requested type, the flag
                // is simply reset and nothing is shown.
                GUIDataTutorial.Tutorials current = view.tutorialData.tutorialGarage.Find(w => w.type == ShowTutorial);

                if (current != null)
                {
                    view.previewButton.gameObject.SetActive(false);

                    GUIUpperPanel.Instance.ButtonsInteractable = false;

                    CanvasGroup cGroup = view.UpgradeTutorials.GetComponent<CanvasGroup>();

                    if (cGroup != null)
                    {
                        cGroup.blocksRaycasts = false;
                    }

                    view._animatorTutorial.SetBool("ShowTutorial", true);

                    // The close callback restores back handling, the preview button and the upper
                    // panel buttons. It shows the swipe hint only for the collectCar tutorial and
                    // clears ShowTutorial last, because NextDialog and Bought check that flag
                    // while the dialog runs.
                    view.tutorialData.dialog.ShowDialogPack(ConfigLoader.Dialogue(current.NameDialog),
                        () =>
                        {
                            MANInputBackManager.Instance.RegisterAction(GetBack);
                            if (ShowTutorial == GUIDataTutorial.eTypeTurorial.upgradeCar)
                            {
                                OnCloseTutorialUpgrade();
                            }

                            view.SwipeObject.SetActive(ShowTutorial == GUIDataTutorial.eTypeTurorial.collectCar);
                            view.previewButton.gameObject.SetActive(true);
                            GUIUpperPanel.Instance.ButtonsInteractable = true;

                            view._animatorTutorial.SetTrigger("Tutorial_end");
                            ShowTutorial = GUIDataTutorial.eTypeTurorial.none;
                        },
                        NextDialog,
                        null,
                        true
                        );
                }
                else
                {
                    ShowTutorial = GUIDataTutorial.eTypeTurorial.none;
                }
            }
        }

    }

    private void OnCloseTutorialUpgrade()
    {
        view.SetTutorialArrowBack();
    }

    /// <summary>
    /// Sorts cars in ascending garage position. List.Sort is not stable, so cars with equal
    /// positions may come out in any order.
    /// </summary>
    private int CompareLoadCar(CarLoad x, CarLoad y)
    {
        return x.position.CompareTo(y.position);
    }

    /// <summary>
    /// Waits the value MusicManager.GetChangeCar returns for the chosen car plus 0.5 seconds, then
    /// starts the garage background music. Time is counted in unscaled seconds, so the wait also
    /// advances when timeScale is 0. Example: a value of 2 gives about 2.5 s.
    /// </summary>
    IEnumerator StartMusic()
    {

        float currentTime = 0f;
        float maxTime = MusicManager.GetChangeCar(ProgressCokies.progressGame.choosenCar) + 0.5f;

        while (currentTime < maxTime)
        {
            currentTime += Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
        }

        MusicManager.GarageBackMusic();
    }

    /// <summary>
    /// Reacts to the steps of the upgrade tutorial dialog only. Step 1 blocks clicks and moves the
    /// dialog up with its next button disabled. Step 2 lets clicks through so an upgrade can be
    /// picked. Step 4 enables the next button again. Bought and UpgradeSet advance the dialog from
    /// the player's actions.
    /// </summary>
    void NextDialog(int index)
    {
        if (ShowTutorial != GUIDataTutorial.eTypeTurorial.upgradeCar)
        {
            return;
        }

        view._animatorTutorial.SetInteger("Tutorial", index);

        switch (index)
        {
            case 1://show up dialog
                view.alphaTutorial.blocksRaycasts = true;
                view.tutorialData.dialog.SetTriggerAnimation("ShowUpDialog");
                view.tutorialData.dialog.isUpDialog = true;
                view.tutorialData.dialog.InteractableNextButton = false;
                break;
            case 2://click on first upgrade
                view.alphaTutorial.blocksRaycasts = false;
                view.tutorialData.dialog.InteractableNextButton = false;
                break;
            case 3:
                break;
            case 4:
                view.tutorialData.dialog.InteractableNextButton = true;
                break;
        }
    }

    /// <summary>
    /// Focuses the last car in shop order whose bluePrintShow equals 2; any other value leaves
    /// currentCar unchanged. The result is a position in _loadCars, or -1 if that car was not
    /// loaded.
    /// </summary>
    private void CheckSecondBlueprint()
    {

        for (int i = 0; i < ProgressCokies.shop.cars.Length; i++)
        {
            int showP = ProgressCokies.shop.cars[i].bluePrintShow;
            bool show = (ProgressCokies.shop.cars[i].BluePrint >= ConfigLoader.CarUpgrade.Cars[i].CountBluePrint) && showP != 0;
            if (showP == 2)
            {
                currentCar = _loadCars.FindIndex(w => w.idConfig == i);
            }
        }
    }

    /// <summary>
    /// Waits in unscaled time for the length of the portrait animator's current state on layer 0.
    /// It then reveals the first car, hides the portrait, enables the dialog's next button again
    /// and drops the empty back action that SetNextTutorialDialog registered.
    /// </summary>
    private IEnumerator FamilyLost()
    {
        float time = view.FamilyPortrate.GetCurrentAnimatorStateInfo(0).length;
        float currentTime = 0f;

        while (currentTime < time)
        {
            currentTime += Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
        }

        view.ActiveCarInGarage(0, true, HeightSpawn);
        view.FamilyPortrate.gameObject.SetActive(false);
        view.NameCars.SetActive(true);
        view.FamilyPortrateParent.gameObject.SetActive(false);
        view.dialogue.InteractableNextButton = true;
        MANInputBackManager.Instance.DestroyLast(EmptyFunc);
        view.TapToContinueParent.SetActive(true);
        view.alphaPortrate.gameObject.SetActive(true);
    }

    /// <summary>
    /// At step 1 the portrait is shown and the dialog cannot advance. EmptyFunc is registered as
    /// the back action so that the back key does nothing until FamilyLost ends the step.
    /// </summary>
    void SetNextTutorialDialog(int index)
    {
        switch (index)
        {
            case 1:
                view.dialogue.InteractableNextButton = false;
                view.alphaPortrate.gameObject.SetActive(false);
                view.FamilyPortrateParent.SetActive(true);
                view.TapToContinueParent.SetActive(false);
                view.FamilyPortrate.gameObject.SetActive(true);
                MANInputBackManager.Instance.RegisterAction(EmptyFunc);
                StartCoroutine(FamilyLost());
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// No-op back action. The same delegate is registered in SetNextTutorialDialog and passed to
    /// DestroyLast in FamilyLost.
    /// </summary>
    private void EmptyFunc()
    {

    }


    /// <summary>
    /// Hides the garage UI, the upgrades and the first car, and locks car switching while the
    /// scripted first-run dialog plays.
    /// </summary>
    private void SetTutorial()
    {
        view.progresses.gameObject.SetActive(false);
        view.ParentBl.gameObject.SetActive(false);
        GUIUpperPanel.Instance.ButtonsInteractable = false;
        GUIUpperPanel.Instance.ActivePlus = false;
        view.BlockChange = true;

        for (int i = 0; i < view.ChildsUpgrades.Length; i++)
        {
            view.ChildsUpgrades[i].SetActive(false);
        }


        view.ActiveCarInGarage(0, false, 0);
        view.previewButton.gameObject.SetActive(false);
        view.NameCars.SetActive(false);

        view.FamilyPortrateParent.SetActive(true);
        view.ActiveUpgrades = false;
        view.Stars.DisableStarsEffect();
        GUIUpperPanel.Instance.backButton.gameObject.SetActive(false);

        SCRDialogueBase packDialogueNotEnoughMoney = ConfigLoader.Dialogue("TutMechanic");

        // The flag is set before the dialog plays, so a later Start takes the normal path even if
        // this dialog is never finished.
        ProgressCokies.progressGame.TutorialPassed = true;


        // The fourth callback marks the focused car bought. After that car's reveal animation, it
        // opens the closing tutorial dialog.
        view.dialogue.ShowDialogPack(packDialogueNotEnoughMoney, 
            null,
                          SetNextTutorialDialog,
                          () => {                              
                              SetCarBought(() =>
                              {
                                  SetEndDialogue();
                              });
                          },
                          false
                          );
    }

    /// <summary>
    /// Plays the upgrade-timer sound while the focused car has any unfinished timer, and stops it
    /// otherwise. It is called after anything that changes the timers or the focus.
    /// </summary>
    void TimersUpgrade()
    {
        if (Timers.FindAll((w) => !w.ready && w.currentCar == currentCar).Count != 0)
        {
            MusicManager.SoundTimeUpgrade();
        }
        else
        {
            MusicManager.StopTimeUpgrade();
        }
    }

    /// <summary>
    /// When this last tutorial dialog closes, the level marked activatedLevel is opened and loaded,
    /// car switching is unlocked and the tutorial step is logged. The closing code expects such a
    /// level to exist, because Find returns null when none matches.
    /// </summary>
    void SetEndDialogue()
    {
        SCRDialogueBase packDialogueNotEnoughMoney = ConfigLoader.Dialogue("TutMechanicEnd");

        view.dialogue.ShowDialogPack(packDialogueNotEnoughMoney, () =>
                          {
                              ProgressCokies.Levels.LevelsItem lvl = ProgressCokies.levels.levelTasks.Find(w => w.activatedLevel);
                              lvl.isOpen = true;
                              view.BlockChange = false;
                              MANLevelBuilder.LoadLevel(lvl.id, false);
                              GlobalGame.Instance.LogEvent("Tutorial", new Dictionary<string, object>{
                                  {"step_name", "Garage"},
                              });

                          },
                          null,
                          null,
                          false
                          );
    }

    /// <summary>
    /// For every timer of the focused car, whether running or ready, the view shows the stat value
    /// that upgrade will reach. The view's progress is cleared first so that entries from the
    /// previously focused car disappear.
    /// </summary>
    void GetProgress()
    {
        List<TimeInfo> upgingTimers = Timers.FindAll((w) => w.currentCar == currentCar);

        view.ClearProgressSet();
        if (upgingTimers == null)
        {
            return;
        }

        for (int i = 0; i < upgingTimers.Count; i++)
        {
            int nextUpgrade;
            // nextUpgrade comes out as the stat's current level plus 1, which is the level the
            // timer is building.
            var carUp = CarUpgrade(upgingTimers[i].name, currentCar, out nextUpgrade);
            view.SetModeProgressGet(upgingTimers[i].name, DPGameConfig.GetSelfCoofByKey(currentCar, upgingTimers[i].name, nextUpgrade));
        }
    }

    void ClearProgress()
    {
        view.ClearProgressSet();
    }

    /// <summary>
    /// Wires the view's upgrade and boost events and the skip panel, then focuses the start car.
    /// The shop-close handler and the back button listener are added on every call.
    /// </summary>
    void Init()
    {
        view.upgradeButton += UpgradeChange;
        view.boostButton += Boost;
        view.GoToCar(currentCar);

        view.SkipBossCar.OnSkipCar += BossCarSkip;

        for (int i = 0; i < carSkinners.Count; i++)
        {
            // Cars not yet bought are drawn holographic; _loadCars[i].idConfig picks the shop
            // entry that belongs to skinner i.
            carSkinners[i].SetAllCarHolographic(!ProgressCokies.shop.cars[_loadCars[i].idConfig].bought);
        }

        ChangedCar(currentCar);

        GUIUpperPanel.Instance.ChangeTypePanel(GUIUpperPanel.eTypePanel.Garage);
        GUIUpperPanel.Instance._newShopPanel.OnClose += () =>
        {
            // The handler stays subscribed after this screen is hidden, so it does nothing while
            // the object is inactive. Otherwise it redraws the buy panel and the car, because a
            // purchase may have changed money or blueprints.
            if (!gameObject.activeSelf) return;

            BuyStatsUpdate(_choosenUp);
            ChangedCar(showCurrentCar);
        };

        GUIUpperPanel.Instance.Money = ProgressCokies.shop.Money;
        GUIUpperPanel.Instance.Premium = ProgressCokies.shop.premMoney;
        GUIUpperPanel.Instance.backButton.onClick.AddListener(() =>
        {
            GetBack();
        });
     }

    /// <summary>
    /// obj is the premium cost of the skip. If premium money is short, the premium shop opens
    /// instead. Otherwise the cost is paid and timeNextPlay is set a year back, so the check in
    /// GetBack (timeNextPlay &lt;= now) treats the car as playable at once.
    /// </summary>
    void BossCarSkip(int obj)
    {
        if (ProgressCokies.shop.premMoney < obj)
        {
            GUIUpperPanel.Instance.OpenWindowShop(GUIShopPanel.eTypePanel.Premium, obj, SCRShopMagazine.eTypeShopBuy.Coins);
            return;
        }
        ProgressCokies.shop.AddPremMoney(-obj, "skip boss car", string.Empty);

        ProgressCokies.shop.cars[currentCar].timeNextPlay = DateTime.UtcNow.AddYears(-1);
        view.SkipBossCar.Init(currentCar);
    }

    /// <summary>
    /// The focused car becomes the chosen car only if it is bought and is either not special or
    /// past its timeNextPlay; a non-special car is also saved as choosenNoBossCar. The cross menu
    /// then loads and user properties are sent.
    /// </summary>
    void GetBack()
    {
        if (ProgressCokies.shop.cars[currentCar].bought && (!ProgressCokies.shop.cars[currentCar].isSpecialCar || ProgressCokies.shop.cars[currentCar].timeNextPlay <= DateTime.UtcNow))
        {
            ProgressCokies.progressGame.choosenCar = currentCar;
            if (!ProgressCokies.shop.cars[currentCar].isSpecialCar)
            {
                ProgressCokies.progressGame.choosenNoBossCar = currentCar;
            }
        }

        MANGameManager.LoadScene(MANGameManager.eScenes.CrossMenu, true, true);
		LogicCrossMenu.StartState = MANGameManager.PrevState;
        // stars_car_rating uses integer division, so 12 completed upgrades give 2 and 4 give 0.
        GlobalGame.Instance.SetUserProperties(new Dictionary<string, object>{
            { "curr_car",                   ProgressCokies.progressGame.choosenCar                                      },
            { "stars_car_rating",           ProgressCokies.shop.cars[ProgressCokies.progressGame.choosenCar].CountUpgrades / 5    },
            { "level_missile",              ProgressCokies.shop.cars[ProgressCokies.progressGame.choosenCar].damageProgress },
            { "level_armor",                ProgressCokies.shop.cars[ProgressCokies.progressGame.choosenCar].armorProgress  },
            { "level_engine",               ProgressCokies.shop.cars[ProgressCokies.progressGame.choosenCar].speedProgress  },
            { "level_fuel",                 ProgressCokies.shop.cars[ProgressCokies.progressGame.choosenCar].fuelProgress   }
        });
    }

    /// <summary>
    /// Blueprints owned minus those not yet revealed gives the count already seen. Example: 10
    /// owned with 3 still to show gives 7, and newBP is true if 7 meets the car's requirement.
    /// Unrevealed blueprints start the reward animation, and CheckAnimation then replays the
    /// progress with the full count.
    /// </summary>
    void SetBlueprints(int car, bool showupg = true, bool payAndBuild = false)
    {
        int BluePrintAdd = ProgressCokies.shop.cars[car].BluePrint - ProgressCokies.shop.cars[car].bluePrintShow;

        bool newBP = BluePrintAdd >= ConfigLoader.CarUpgrade.Cars[currentCar].CountBluePrint;

        StartCoroutine(view.SetBluePrintProgress(!ProgressCokies.shop.cars[car].bought, currentCar, BluePrintAdd, ProgressCokies.shop.cars[car].bluePrintShow, newBP, showupg, payAndBuild));
        if (ProgressCokies.shop.cars[car].bluePrintShow != 0)
        {
            mainCanvasAnimator.SetTrigger(KEYBLUEPRINT);
            rewardBlueprint.SetIndex(currentCar - 1);
            rewardBlueprint.GetCount(ProgressCokies.shop.cars[car].bluePrintShow);
            _showReward = CheckAnimation(car, (ProgressCokies.shop.cars[car].BluePrint >= ConfigLoader.CarUpgrade.Cars[currentCar].CountBluePrint), showupg, payAndBuild);
            StartCoroutine(_showReward);
        }

        BuyStatsUpdate(_choosenUp);
        // A car that is still building gets its countdown restarted, because ChangedCar stops the
        // previous build coroutine.
        if (ProgressCokies.shop.cars[car].building)
        {
            view.SetBuilding();
            Build();
        }

        // With nothing left to reveal, the pay-and-build option is shown at once; otherwise
        // CheckAnimation shows it after the reward animation.
        if (payAndBuild && ProgressCokies.shop.cars[car].bluePrintShow == 0)
        {
            view.PayAndBuild();
        }
    }

    /// <summary>
    /// Polls every frame until layer 0 of the main canvas animator is in the "blueprint_reward"
    /// state. It then plays the reward sound, waits that state's length plus 0.5 s in real time,
    /// and animates the progress with all owned blueprints. ChangedCar stops this coroutine through
    /// _showReward.
    /// </summary>
    private IEnumerator CheckAnimation(int car, bool show, bool showUpg, bool payAndBuild = false)
    {
        while (!mainCanvasAnimator.GetCurrentAnimatorStateInfo(0).IsName("blueprint_reward"))
        {
            yield return null;
        }

        MusicManager.SoundRewardInSaloon();
        yield return new WaitForSecondsRealtime(mainCanvasAnimator.GetCurrentAnimatorStateInfo(0).length + 0.5f);
        _showCard = view.SetBluePrintProgress(!ProgressCokies.shop.cars[car].bought, currentCar, ProgressCokies.shop.cars[car].BluePrint, ProgressCokies.shop.cars[car].bluePrintShow, show, showUpg, payAndBuild);

        if (payAndBuild)
        {
            view.PayAndBuild();
        }

        StartCoroutine(_showCard);
    }

    /// <summary>
    /// Rebuilds Timers from the saved upgrade records. Time left is the config duration of the next
    /// level minus the time elapsed since the saved start, clamped at 0, so time spent away from
    /// the garage is counted here.
    /// </summary>
    void SetTimers()
    {
        List<ProgressCokies.Shop.TimersUpgrade> timers = ProgressCokies.shop.upgrades;

        for (int i = 0; i < timers.Count; i++)
        {
            TimeInfo info = new TimeInfo();
            info.currentCar = timers[i].car;
            info.name = timers[i].key;

            float priceTimer = DPPrices.GetPriceForMinute();

            info.beginTime = timers[i].timerStart;

            TimeSpan t = DateTime.UtcNow - timers[i].timerStart;

            var playconfig = CarUpgrade(info.name, info.currentCar);
            var price = CarUpgradePrice(info.name, info.currentCar);
            // The level used is the saved level plus 1, because the saved level only rises when
            // UpgradeSet collects the finished upgrade.
            float sec = DPGameConfig.GetTimeConfig(info.currentCar, info.name, CurrentUpgrade(info.name, info.currentCar) + 1);

            // Example: a 600 s upgrade started 150 s ago gives 450 s left. At 2 per minute,
            // startPremPrice is 2×ceil(10)=20 and pricePrem is 2×ceil(7.5)=16.
            info.time = Mathf.Clamp(sec - (float)t.TotalSeconds, 0, float.PositiveInfinity);
            info.startPremPrice = priceTimer * Mathf.Ceil(sec / 60f);
            info.pricePrem = priceTimer * Mathf.Ceil(info.time / 60f);
            info.startTime = sec;

            Timers.Add(info);
            // Only timers of the focused car are pushed to the view; the others stay in Timers
            // until that car is focused.
            if (info.currentCar == currentCar)
                view.SetBought(info.name, info.startTime, info.pricePrem);
        }
    }

    void AddTimer()
    {

    }

    /// <summary>
    /// Current preview state. Each PreviewModeChange call inverts it.
    /// </summary>
    bool _previewMode;
    IEnumerator setBuildTime;




    /// <summary>
    /// Entering preview shows the capture button only for a bought car, draws the skin at the real
    /// stat levels without holograms and hides the skip panel. Leaving preview restores the
    /// hologram for a car that is not bought and refocuses through ChangedCar, which rebuilds the
    /// normal view.
    /// </summary>
    public void PreviewModeChange(bool shot)
    {
        view.SwipeObject.SetActive(false);
        _previewMode = !_previewMode;
        rotator.PreviewMode = _previewMode;
        mainCanvasAnimator.SetBool(PREVIEWKEY, _previewMode);
        if (_previewMode)
        {
            snapshotManager.captureButton.gameObject.SetActive(ProgressCokies.shop.cars[currentCar].bought);

            ProgressCokies.Shop.Car pl = ProgressCokies.shop.cars[currentCar];

            carSkinners[showCurrentCar].SetAllUpgrades(pl.damageProgress, pl.speedProgress, pl.armorProgress, pl.fuelProgress);

            carSkinners[showCurrentCar].SetAllCarHolographic(false);
            view.SkipBossCar.gameObject.SetActive(false);
        }
        else
        {
            carSkinners[showCurrentCar].SetAllCarHolographic(!ProgressCokies.shop.cars[currentCar].bought);
            ChangedCar(showCurrentCar);
            view.SkipBossCar.Init(currentCar);
        }
    }

    public void BluePrintCheck(Action callback = null)
    {
        // Nothing happens until the car's blueprints reach the configured count. After that the
        // car is marked building, its construction end time is now plus the configured seconds,
        // and the countdown starts.
        if (ProgressCokies.shop.cars[currentCar].BluePrint < ConfigLoader.CarUpgrade.Cars[currentCar].CountBluePrint) return;
        ProgressCokies.shop.cars[currentCar].building = true;
        float time = DPGameConfig.GetConstructTime(currentCar);
        ProgressCokies.shop.cars[currentCar].constructTime = DateTime.UtcNow.AddSeconds(time);
        view.SetBuilding();
        Build();
    }


    public void PayAndOpenCarMotherFucker()
    {
        // The configured construction price is paid in premium money. If premium money is short,
        // the premium shop opens and the car stays unbought.
        int priceConstruct = ConfigLoader.CarUpgrade.Cars[currentCar].PriceConstuct;

        if (ProgressCokies.shop.premMoney < priceConstruct)
        {
            GUIUpperPanel.Instance.OpenWindowShop(GUIShopPanel.eTypePanel.Premium, priceConstruct, SCRShopMagazine.eTypeShopBuy.Prem);
            return;
        }
        ProgressCokies.shop.AddPremMoney(-priceConstruct, "buy boss car", string.Empty);

        SetCarBought();
    }


    /// <summary>
    /// Marks the focused car bought and no longer building. The callback runs only after the skin's
    /// reveal animation finishes.
    /// </summary>
    public void SetCarBought(Action callback = null)
    {
        MusicManager.AddBluePrintFinish();
        GlobalGame.Instance.LogEvent("Get_New_Car", new Dictionary<string, object>
        {
            {"car_id", currentCar}
        });
        ProgressCokies.shop.cars[currentCar].bought = true;
        GlobalGame.Instance.UpdateMaxCapacity();
        ProgressCokies.shop.cars[currentCar].building = false;
        // Cars flagged as fully upgraded get DPGameConfig.COUNTUPS on every stat. The boss check
        // comes after it, so a car with both flags ends at COUNTUPGRADEBOSSCAR.
        if (ConfigLoader.CarUpgrade.Cars[currentCar].CarIsFullUpgrade)
        {
            ProgressCokies.Shop.Car car = ProgressCokies.shop.cars[currentCar];
            car.armorProgress = car.damageProgress = car.fuelProgress = car.speedProgress = DPGameConfig.COUNTUPS;
        }

        if (ConfigLoader.CarUpgrade.Cars[currentCar].CarIsBoss)
        {
            ProgressCokies.Shop.Car car = ProgressCokies.shop.cars[currentCar];
            car.armorProgress = car.damageProgress = car.fuelProgress = car.speedProgress = COUNTUPGRADEBOSSCAR;
        }

        AnalyticsManager.Log_Event("garage", "Open car_" + (currentCar + 1), "level_" + ConfigLoader.TaskRelations.Task(ProgressCokies.progressGame.lastid).indexMission, -1);

        // For car id 0, ChangedCar receives currentCar itself rather than the display position,
        // and stars are hidden.
        if (currentCar != 0)
            ChangedCar(showCurrentCar);
        else
            ChangedCar(currentCar, false);

        particleUpd.Play();

        carSkinners[showCurrentCar].SetAllCarNormalWithAnimation(() =>
        {
            OnComplete();
            if (callback != null)
            {
                callback();
            }
        });
        // Car switching stays blocked from here until the reveal animation's callback reaches
        // OnComplete.
        view.BlockChange = true;
    }

    /// <summary>
    /// The handle is stored so that ChangedCar can stop this countdown when focus moves.
    /// </summary>
    private void Build()
    {
        setBuildTime = SetBuildTime();
        StartCoroutine(setBuildTime);
    }

    /// <summary>
    /// Every frame the remaining construction seconds and the fraction done go to the view,
    /// together with the finish price. Example: a 3600 s build with 900 s left gives progress 0.75
    /// and PriceBuilding(900). When the end time passes, the loop ends and the car shows as ready
    /// to build.
    /// </summary>
    IEnumerator SetBuildTime()
    {
        while (DateTime.UtcNow.Ticks < ProgressCokies.shop.cars[currentCar].constructTime.Ticks)
        {
            float seconds = Mathf.Clamp((float)(ProgressCokies.shop.cars[currentCar].constructTime - DateTime.UtcNow).TotalSeconds, 0, float.PositiveInfinity);
            float needTime = DPGameConfig.GetConstructTime(currentCar);

            float progress = (needTime - seconds) / needTime;

            view.SetBuildTime(seconds, progress, PriceBuilding(seconds));

            yield return new WaitForEndOfFrame();
        }
        view.SetReadyToBuild();
    }

    /// <summary>
    /// The price comes from the time left. If premium money is enough, the construction end is set
    /// to now, so the SetBuildTime loop ends on its next check. Otherwise the premium shop opens.
    /// </summary>
    public void BoostBuildTime()
    {
        float totalSecond = (float)(ProgressCokies.shop.cars[currentCar].constructTime - DateTime.UtcNow).TotalSeconds;
        float priceBuild = PriceBuilding(totalSecond);
        if (ProgressCokies.shop.premMoney < priceBuild)
        {
            GUIUpperPanel.Instance.OpenWindowShop(GUIShopPanel.eTypePanel.Premium, (int)priceBuild, SCRShopMagazine.eTypeShopBuy.Coins);
        }
        else
        {
            ProgressCokies.shop.cars[currentCar].constructTime = DateTime.UtcNow;
            view.SetBuildTime(0, 1, PriceBuilding(totalSecond));
            ProgressCokies.shop.AddPremMoney(-(int)priceBuild, "Boost Build Car " + currentCar, string.Empty);
        }
    }

    void OnComplete()
    {
        view.BlockChange = false;
    }

    /// <summary>
    /// Clears the ChangeCar bool one frame after ChangedCar sets it, so the animator sees a short
    /// pulse.
    /// </summary>
    IEnumerator ChangeCarAnimator()
    {
        yield return new WaitForEndOfFrame();
        mainCanvasAnimator.SetBool("ChangeCar", false);
    }

    /// <summary>
    /// index is a position in _loadCars. It sets currentCar to that entry's config id and
    /// showCurrentCar to index, then redraws stats, stars, skin, markers, timers, blueprints and
    /// sounds for that car.
    /// </summary>
    public void ChangedCar(int index, bool showUpg = true)
    {

        _choosenUp = string.Empty;
        // Compared before currentCar is overwritten, so star effects reset only on a real switch.
        bool changeCar = currentCar != _loadCars[index].idConfig;
        currentCar = _loadCars[index].idConfig;
        showCurrentCar = index;
        mainCanvasAnimator.SetBool("ChangeCar", true);
        StartCoroutine(ChangeCarAnimator());

        if (_showReward != null)
        {
            StopCoroutine(_showReward);
        }

        if (view.SwipeObject.activeSelf)
        {
            view.SwipeObject.SetActive(false);
        }

        view.HideBuyStatistics();

        if (changeCar)
        {
            view.Stars.ChangeCar();

        }
        if (showUpg)
        {
            view.Stars.EnableObject();
            view.Stars.SetStarProgress(currentCar);
        }
        else
        {
            view.Stars.DisableStarsEffect();
        }

        playerCar = ProgressCokies.shop.cars[currentCar];

        view.SetToAllParameters(playerCar.damageProgress, playerCar.armorProgress, playerCar.speedProgress, playerCar.fuelProgress);
        UpdateUpgradesPanel();

        view.SetAllNewStatistics(Timers.ToArray(), currentCar);

        view.SetFuelCost(DPGameConfig.GetNeedFuel(currentCar));


        // Any running build countdown is stopped here; SetBlueprints restarts it if the new car is
        // building.
        if (setBuildTime != null) StopCoroutine(setBuildTime);

        if (_choosenUp != string.Empty && Timers.FindIndex(w => w.currentCar == currentCar && w.name == _choosenUp) == -1)
        {
            if (!isMaxStats(_choosenUp))
            {
                var upgradeInfo = CarUpgrade(_choosenUp, currentCar);
                var upgradePrice = CarUpgradePrice(_choosenUp, currentCar);

                float secTimer = DPGameConfig.GetTimeConfig(currentCar, _choosenUp, CurrentUpgrade(_choosenUp) + 1);

                int money = DPPrices.CurrencyId2Name(upgradePrice[0].prices[0].currencyId) == "Coins" ? ProgressCokies.shop.Money : ProgressCokies.shop.premMoney;

                view.SetBuyStatistics(_choosenUp, _choosenUp, secTimer, CountBluePrints(_choosenUp), money, upgradePrice, upgradeInfo.UpgradeTexture);
            }
            else
            {
                view.HideBuyStatistics();
            }
        }

        // The pay-and-build option applies to special cars that are not yet bought.
        bool show = playerCar.isSpecialCar && !playerCar.bought;
        SetBlueprints(currentCar, showUpg, show);

        UpdateProgressCar();
        // Only a bought car gets the animator on its skinner's second child enabled. Any exception
        // here, such as a skinner with fewer than two children, is ignored.
        try
        {
            if (playerCar.bought)
            {
                view.SkinnerCars[showCurrentCar].transform.GetChild(1).GetComponent<Animator>().enabled = true;

            }
            else
            {
                view.SkinnerCars[showCurrentCar].transform.GetChild(1).GetComponent<Animator>().enabled = false;

            }
        }
        catch (Exception)
        {
        }



        // The boss skip panel is set up only for bought special cars; it is hidden for all others.
        if (playerCar.isSpecialCar && playerCar.bought)
        {
            view.SkipBossCar.Init(currentCar);
        }
        else
        {
            view.SkipBossCar.Active = false;
        }

        SetCurrentSkinner(currentCar);



        SetMarkerUpgrade(currentCar);
        GetProgress();

        TimersUpgrade();

        // Name labels are picked by child index, so child i is the label for config id i.
        for (int i = 0; i < view.NameCars.transform.childCount; i++)
        {
            view.NameCars.transform.GetChild(i).gameObject.SetActive(i == currentCar);
        }

        // The motor sound plays only for a bought car. The change-car sound is chosen by position
        // and plays only when that position differs from the config id.
        MusicManager.StopGarageMotor();
        if (currentCar != index && playerCar.bought)
            MusicManager.SetChangeCar(index);
        if (playerCar.bought)
            MusicManager.MotorGarageCar();
    }



    /// <summary>
    /// For each saved upgrade record of the focused car, the view gets that stat's level before
    /// completion. playerCar must already point at the focused car, because this method reads
    /// levels from it.
    /// </summary>
    void UpdateUpgradesPanel()
    {
        List<ProgressCokies.Shop.TimersUpgrade> upgings = ProgressCokies.shop.upgrades.FindAll(w => w.car == currentCar);

        ProgressCokies.Shop.Car cPlayer = playerCar;
        int currentUpgrade = 0;
        for (int i = 0; i < upgings.Count; i++)
        {
            switch (upgings[i].key)
            {
                case "Damage":
                    currentUpgrade = cPlayer.damageProgress;
                    break;
                case "Fuel":
                    currentUpgrade = cPlayer.fuelProgress;
                    break;
                case "Speed":
                    currentUpgrade = cPlayer.speedProgress;
                    break;
                case "Armor":
                    currentUpgrade = cPlayer.armorProgress;
                    break;
            }

            view.UpgradePanel(upgings[i].key, currentUpgrade);
        }
    }

    /// <summary>
    /// Drops the chosen upgrade, so the skin no longer previews its extra level, and redraws stats,
    /// stars and timers for the focused car.
    /// </summary>
    public void ClosedBuy()
    {
        _choosenUp = string.Empty;
        view.SetProgressGet(string.Empty, 0);
        SetCurrentSkinner(currentCar);
        view.Stars.SetStarProgress(currentCar);
        playerCar = ProgressCokies.shop.cars[currentCar];

        view.SetToAllParameters(playerCar.damageProgress, playerCar.armorProgress, playerCar.speedProgress, playerCar.fuelProgress);
        UpdateUpgradesPanel();
        GetProgress();
    }



    /// <summary>
    /// Finishes a running timer with premium money. The saved start is moved back by the full
    /// duration and time is set to 0, so the next Update marks the timer ready. The charge is the
    /// current pricePrem truncated to an integer. If there is no timer for the key, nothing
    /// happens.
    /// </summary>
    void Boost(string key)
    {
        TimeInfo info = Timers.Find(w => w.name == key && w.currentCar == currentCar);
        ProgressCokies.Shop.TimersUpgrade upg = ProgressCokies.shop.upgrades.Find(w => w.car == currentCar && w.key == key);
        if (info != null)
        {
            if (info.pricePrem > ProgressCokies.shop.premMoney)
            {
                GUIUpperPanel.Instance.CoinsWindow.gameObject.SetActive(true);
            }
            else
            {
                List<GUIShopPanel.UpAnimation> prmAch = new List<GUIShopPanel.UpAnimation>();
                upg.timerStart = DateTime.UtcNow.AddSeconds(-upg.totalTime);
                info.time = 0;

                Debug.Log("minus price prem = " + info.pricePrem);

                prmAch.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.Premium, -(int)info.pricePrem));

                ProgressCokies.shop.AddPremMoney(-(int)info.pricePrem, "Boost Timer Upgrade " + info.name + " on car " + info.currentCar, "Garage");

                GUIUpperPanel.Instance._shopPanelAnimationDownPlay(prmAch);
                GUIUpperPanel.Instance.UpdatePanel();
            }
        }
    }

    /// <summary>
    /// needB is the number of blueprints needed and countB the number owned. money is the currency
    /// name of price, "Coins" or "Gold". Coins, then gold, then blueprints are checked, and the
    /// first shortage opens the matching shop and returns.
    /// </summary>
    public void Bought(int needB, int countB, int price, string key, string money)
    {
        // During the upgrade tutorial the picked key becomes the chosen upgrade if none is set,
        // and the dialog moves to its next step.
        if (ShowTutorial == GUIDataTutorial.eTypeTurorial.upgradeCar)
        {
            if (_choosenUp == string.Empty)
            {
                _choosenUp = key;
            }
            view.tutorialData.dialog.NextStep();
        }

        // Maps the stat to its blueprint shop page. Armor is the default for any other key.
        SCRShopMagazine.eTypeShopBuy eType = SCRShopMagazine.eTypeShopBuy.BluePrintArmor;

        switch (key)
        {
            case "Armor":
                eType = SCRShopMagazine.eTypeShopBuy.BluePrintArmor;
                break;
            case "Fuel":
                eType = SCRShopMagazine.eTypeShopBuy.BluePrintFuel;
                break;
            case "Damage":
                eType = SCRShopMagazine.eTypeShopBuy.BluePrintRocket;
                break;
            case "Speed":
                eType = SCRShopMagazine.eTypeShopBuy.BluePrintEngine;
                break;
        }

        if (price > ProgressCokies.shop.Money && money == "Coins")
        {
            MusicManager.SetButtonMusic();
            GUIUpperPanel.Instance.OpenWindowShop(GUIShopPanel.eTypePanel.Coins, price, SCRShopMagazine.eTypeShopBuy.Coins);
            return;
        }

        if (price > ProgressCokies.shop.premMoney && money == "Gold")
        {
            MusicManager.SetButtonMusic();
            GUIUpperPanel.Instance.OpenWindowShop(GUIShopPanel.eTypePanel.Premium, price, SCRShopMagazine.eTypeShopBuy.Coins);
            return;
        }
        if (needB > countB)
        {
            MusicManager.SetButtonMusic();
            GUIUpperPanel.Instance.OpenWindowShop(GUIShopPanel.eTypePanel.Blueprints, needB, eType);
            return;
        }
        MusicManager.OnBayShop(0);

        // Next-level prices are read before any money is taken. Their third bundle's first value
        // is later passed to view.SetBought.
        var upnext = CarUpgradePrice(_choosenUp, currentCar);

        TimeInfo info = new TimeInfo();
        ProgressCokies.Shop.TimersUpgrade upg = new ProgressCokies.Shop.TimersUpgrade();

        upg.timerStart = info.beginTime = DateTime.UtcNow;
        float priceTimer = DPPrices.GetPriceForMinute();

        // The duration is the config time for the next level of the chosen stat, read through
        // playerCar. The same value is used for the saved total, the remaining time and the full
        // time.
        info.time = upg.totalTime = info.startTime = DPGameConfig.GetTimeConfig(currentCar, _choosenUp, CurrentUpgrade(_choosenUp, -1) + 1);
        info.name = upg.key = _choosenUp;
        info.currentCar = upg.car = currentCar;
        // The premium finish price is minutes × price per minute, at least 1. Example: 300 s at 4
        // per minute gives 20, while 10 s gives 0.67, which becomes 1.
        info.startPremPrice = info.pricePrem = Mathf.Clamp((upg.totalTime / 60f * priceTimer), 1f, float.PositiveInfinity);


        List<GUIShopPanel.UpAnimation> moneyTake = new List<GUIShopPanel.UpAnimation>();

        // Any currency name other than "Coins" is charged as premium money.
        if (money == "Coins")
        {
            moneyTake.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.Coins, price));
            ProgressCokies.shop.SetMoney(-price, "Upgrage " + info.name + " on car " + info.currentCar, "Garage");
        }
        else {
            moneyTake.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.Premium, price));
            ProgressCokies.shop.AddPremMoney(-price, "Upgrade " + info.name + " on car " + info.currentCar, "Garage");
        }

        // Blueprints come from the shared per-stat pool, not from the car.
        switch (key)
        {
            case "Armor":
                moneyTake.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.BlArror, needB));
                ProgressCokies.shop.bluePrintArmor -= needB;
                break;
            case "Fuel":
                moneyTake.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.BlFuel, needB));
                ProgressCokies.shop.bluePrintFuel -= needB;
                break;
            case "Damage":
                moneyTake.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.BlDamege, needB));
                ProgressCokies.shop.bluePrintDamage -= needB;
                break;
            case "Speed":
                moneyTake.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.BlEngine, needB));
                ProgressCokies.shop.bluePrintSpeed -= needB;
                break;
        }

        // The saved record and the runtime entry are added together; Timers is filled before
        // TimersUpgrade runs, so the timer sound starts.
        ProgressCokies.shop.upgrades.Add(upg);
        view.Stars.SetStarProgress(currentCar);
        Timers.Add(info);
        TimersUpgrade();
        view.SetBought(_choosenUp, info.startTime, upnext[2].prices[0].value);
        SetMarkerUpgrade(currentCar);
        GUIUpperPanel.Instance._shopPanelAnimationDownPlay(moneyTake);
        GUIUpperPanel.Instance.UpdatePanel();
        // Every started upgrade adds one to each of these three achievement counters.
        ProgressCokies.achivs.Mech1.IncreaseValue(1);
        ProgressCokies.achivs.Mech2.IncreaseValue(1);
        ProgressCokies.achivs.Mech3.IncreaseValue(1);

        UpdateUpgradesPanel();
    }

    /// <summary>
    /// Stops every garage sound and every coroutine this component started when the screen is
    /// hidden.
    /// </summary>
    void OnDisable()
    {
        MusicManager.StopBackGarage();
        MusicManager.StopGarageMotor();
        MusicManager.StopGarageEffect();
        MusicManager.StopTimeUpgrade();
        StopAllCoroutines();
        if (StartBackMusic != null)
        {
            StopCoroutine(StartBackMusic);
        }
    }

    void UpgradeChange(string key)
    {
        BuyStatsUpdate(key);
    }

    /// <summary>
    /// Collects a finished upgrade. A timer for key on the focused car must exist in both lists;
    /// otherwise FindIndex returns -1 and RemoveAt throws. The level rises in UpgradeComplete, and
    /// then the view is redrawn.
    /// </summary>
    public void UpgradeSet(string key)
    {
        if (ShowTutorial == GUIDataTutorial.eTypeTurorial.upgradeCar)
        {
            view.tutorialData.dialog.NextStep();
        }
        Timers.RemoveAt(Timers.FindIndex(w => w.name == key && w.currentCar == currentCar));
        ProgressCokies.shop.upgrades.RemoveAt(ProgressCokies.shop.upgrades.FindIndex(w => w.key == key && w.car == currentCar));
        UpgradeComplete(key);
        view.HideItem(key);
        UpdateProgressCar();
        ClearProgress();
        GetProgress();

        CarUpgreding carUpInfo = ConfigLoader.CarUpgrade.Cars[currentCar];
        int upgrades = ProgressCokies.shop.cars[currentCar].CountUpgrades;
        // The large particle plays when the completed upgrade count reaches one of the first three
        // star thresholds. Otherwise the small upgrade particle is restarted by switching it off
        // and on. Example: with thresholds 4, 8 and 12, reaching 8 plays the large one.
        if (upgrades == carUpInfo.StarsPosition[0] || upgrades == carUpInfo.StarsPosition[1] || upgrades == carUpInfo.StarsPosition[2])
        {
            particleUpd.Play();
        }
        else
        {
            if (view._upgParticle != null)
            {
                view._upgParticle.gameObject.SetActive(false);
                view._upgParticle.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Takes a config id and finds its position to select the skinner; it returns if that car was
    /// not loaded. A stat is drawn one level up while it is the chosen upgrade or has a timer for
    /// the focused car. The second argument tells the skin whether a timer exists.
    /// </summary>
    void SetCurrentSkinner(int car)
    {
        int savedCar = car;

        ProgressCokies.Shop.Car savedInfo = ProgressCokies.shop.cars[car];

        car = _loadCars.FindIndex(w => w.idConfig == car);

        if (car < 0 || carSkinners[car] == null) return;

        carSkinners[car].SetFuelUpgrade(savedInfo.fuelProgress + (_choosenUp == "Fuel" || HasTimersKey("Fuel") ? 1 : 0), HasTimersKey("Fuel"), ProgressCokies.shop.cars[savedCar].bought);
        carSkinners[car].SetDamageUpgrade(savedInfo.damageProgress + (_choosenUp == "Damage" || HasTimersKey("Damage") ? 1 : 0), HasTimersKey("Damage"), ProgressCokies.shop.cars[savedCar].bought);
        carSkinners[car].SetSpeedUpgrade(savedInfo.speedProgress + (_choosenUp == "Speed" || HasTimersKey("Speed") ? 1 : 0), HasTimersKey("Speed"), ProgressCokies.shop.cars[savedCar].bought);
        carSkinners[car].SetArmorUpgrade(savedInfo.armorProgress + (_choosenUp == "Armor" || HasTimersKey("Armor") ? 1 : 0), HasTimersKey("Armor"), ProgressCokies.shop.cars[savedCar].bought);
    }

    int lastBlDm;
    int lastBlAr;
    int lastBlEn;
    int lastBlFu;
    /// <summary>
    /// Markers are redrawn only when money, premium money or any blueprint pool changes. Timers
    /// count down in unscaled time only while this object runs; time away is covered by SetTimers
    /// at the next Start.
    /// </summary>
    void Update()
    {
        if (LastMoney != ProgressCokies.shop.Money || LastPrem != ProgressCokies.shop.premMoney ||
            lastBlAr != ProgressCokies.shop.bluePrintArmor || lastBlDm != ProgressCokies.shop.bluePrintDamage ||
            lastBlEn != ProgressCokies.shop.bluePrintSpeed || lastBlFu != ProgressCokies.shop.bluePrintFuel)
        {
            LastMoney = ProgressCokies.shop.Money;
            LastPrem = ProgressCokies.shop.premMoney;
            lastBlAr = ProgressCokies.shop.bluePrintArmor;
            lastBlDm = ProgressCokies.shop.bluePrintDamage;
            lastBlEn = ProgressCokies.shop.bluePrintSpeed;
            lastBlFu = ProgressCokies.shop.bluePrintFuel;
            SetMarkerUpgrade(currentCar);
        }
        // The loop runs from the end of the list; timers are only flagged here, not removed.
        for (int i = Timers.Count - 1; i >= 0; i--)
        {
            var key = Timers[i];
            key.time -= Time.unscaledDeltaTime;
            key.time = Mathf.Clamp(key.time, 0, float.PositiveInfinity);
            if (key.currentCar == currentCar)
            {
                view.SetTimeTo(key.name, key.time);
                // The premium price falls in proportion to the time left, is rounded up and is at
                // least 1. Example: 450 of 600 s left with a start price of 20 gives 15.
                key.pricePrem = Mathf.Ceil(key.time / key.startTime * key.startPremPrice);
                if (key.pricePrem < 1)
                {
                    key.pricePrem = 1;
                }
                view.SetPriceTo(key.name, key.pricePrem);
            }

            // ready is set once, so the inventory entry for the next level is added only once. The
            // matching saved record must exist, because Find's result is written without a check.
            if (key.time == 0 && key.ready == false)
            {
                key.ready = true;
                DPPrices.InventoryUpAdd(key.currentCar, CurrentUpgrade(key.name, key.currentCar) + 1, key.name, "time");
                if (currentCar == key.currentCar)
                    view.SetReady(key.name);
                ProgressCokies.shop.upgrades.Find(w => w.car == key.currentCar && w.key == key.name).ready = true;
                TimersUpgrade();
                continue;
            }
        }
    }

    /// <summary>
    /// Looks only at timers of the focused car, whether running or ready.
    /// </summary>
    bool HasTimersKey(string key)
    {
        return Timers.FindIndex(w => (w.name == key && w.currentCar == currentCar)) != -1;
    }

    /// <summary>
    /// Raises the saved level of the given stat on the focused car, logs analytics (per-stat events
    /// only for car id 0), bumps the daily and mission counters, then redraws values and plays the
    /// skin's upgrade animation.
    /// </summary>
    void UpgradeComplete(string info)
    {
        switch (info)
        {
            case "Damage":
                ProgressCokies.shop.cars[currentCar].damageProgress++;
                if (currentCar == 0)
                {
                    AnalyticsManager.Log_Event("upgrades", "car_1", ProgressCokies.shop.cars[currentCar].damageProgress.ToString(), -1);
                }
                break;
            case "Fuel":
                ProgressCokies.shop.cars[currentCar].fuelProgress++;
                if (currentCar == 0)
                {
                    AnalyticsManager.Log_Event("upgrades", "car_1", ProgressCokies.shop.cars[currentCar].fuelProgress.ToString(), -1);
                }
                break;
            case "Speed":
                ProgressCokies.shop.cars[currentCar].speedProgress++;
                if (currentCar == 0)
                {
                    AnalyticsManager.Log_Event("upgrades", "car_1", ProgressCokies.shop.cars[currentCar].speedProgress.ToString(), -1);
                }
                break;
            case "Armor":
                ProgressCokies.shop.cars[currentCar].armorProgress++;

                if (currentCar == 0)
                {
                    AnalyticsManager.Log_Event("upgrades", "car_1", ProgressCokies.shop.cars[currentCar].armorProgress.ToString(), -1);
                }
                break;
        }
        ProgressCokies.Daily.upgrades.count++;
        ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.Upgrade).MyValues++;
        string name = "garage";
        string param1 = "car_" + (currentCar + 1);
        int param2 = ProgressCokies.shop.cars[currentCar].CountUpgrades;

        AnalyticsManager.Log_Event(name, param1, param2.ToString(), -1);

        GlobalGame.Instance.LogEvent("Upgrade_Car", new Dictionary<string, object>
        {
            {"car_id", currentCar},
            {"upgrade_type", info}
        });

        UpdateProgressCar();

        view.SetToAllParameters(playerCar.damageProgress, playerCar.armorProgress, playerCar.speedProgress, playerCar.fuelProgress);
        // By this point CurrentUpgrade already returns the raised level, so the inventory entry
        // names the level just reached.
        DPPrices.InventoryUpAdd(currentCar, CurrentUpgrade(info, currentCar), info, "coins");

        carSkinners[showCurrentCar].AnimateUpgrade(info, CurrentUpgrade(info, -1));
        view.Stars.SetStarProgress(currentCar);
    }

    /// <summary>
    /// Shows the buy panel only when key is not empty, the stat is below its maximum and no timer
    /// for it runs on the focused car. The key then becomes the chosen upgrade and is previewed on
    /// the skin. Otherwise the buy panel is hidden.
    /// </summary>
    void BuyStatsUpdate(string key)
    {
        view.SetToAllParameters(playerCar.damageProgress, playerCar.armorProgress, playerCar.speedProgress, playerCar.fuelProgress);
        UpdateUpgradesPanel();

        if (!isMaxStats(key) && Timers.FindIndex(w => w.currentCar == currentCar && w.name == key) == -1 && key != string.Empty)
        {
            _choosenUp = key;
            SetCurrentSkinner(currentCar);

            int upgrade;
            var upnext = CarUpgrade(key, currentCar, out upgrade);
            var upgradePrice = CarUpgradePrice(key, currentCar);

            ProgressCokies.Shop.Car playershop = ProgressCokies.shop.cars[currentCar];

            view.SetProgressGet(key, DPGameConfig.GetSelfCoofByKey(currentCar, key, upgrade));

            float secTimer = DPGameConfig.GetTimeConfig(currentCar, _choosenUp, CurrentUpgrade(_choosenUp) + 1);

            int money = DPPrices.CurrencyId2Name(upgradePrice[0].prices[0].currencyId) == "Coins" ? ProgressCokies.shop.Money : ProgressCokies.shop.premMoney;

            view.SetBuyStatistics(key, _choosenUp, secTimer, CountBluePrints(_choosenUp), money, upgradePrice, upnext.UpgradeTexture);

            List<ProgressCokies.Shop.TimersUpgrade> upgings = ProgressCokies.shop.upgrades.FindAll(w => w.car == currentCar);

            // Stars preview the count of completed upgrades plus every saved upgrade record of
            // this car.
            view.Stars.NextUpgrage(ProgressCokies.shop.cars[currentCar].CountUpgrades + upgings.Count);

            int currentUpgrade = 0;
            switch (key)
            {
                case "Damage":
                    currentUpgrade = playershop.damageProgress;
                    break;
                case "Fuel":
                    currentUpgrade = playershop.fuelProgress;
                    break;
                case "Speed":
                    currentUpgrade = playershop.speedProgress;
                    break;
                case "Armor":
                    currentUpgrade = playershop.armorProgress;
                    break;
            }

            view.UpgradePanel(key, currentUpgrade);
        }
        else
        {
            view.HideBuyStatistics();
        }
    }

    /// <summary>
    /// Each stat's text pairs its value at the current level with its value at level 4. Bars show
    /// the car's own coefficient, and borders show the level-4 coefficients.
    /// </summary>
    void UpdateProgressCar()
    {

        ProgressCokies.Shop.Car pl = ProgressCokies.shop.cars[currentCar];

        DPGameConfig.GetValueConfig(currentCar, "Damage", pl.damageProgress);
        view.SetTextProgress(DPGameConfig.GetValueConfig(currentCar, "Damage", pl.damageProgress), DPGameConfig.GetValueConfig(currentCar, "Damage", 4), DPGameConfig.GetValueConfig(currentCar, "Armor", pl.armorProgress), DPGameConfig.GetValueConfig(currentCar, "Armor", 4), DPGameConfig.GetValueConfig(currentCar, "Speed", pl.speedProgress), DPGameConfig.GetValueConfig(currentCar, "Speed", 4), DPGameConfig.GetValueConfig(currentCar, "Fuel", pl.fuelProgress), DPGameConfig.GetValueConfig(currentCar, "Fuel", 4));
        view.SetProgress(DPGameConfig.GetSelfCoofByKey(currentCar, "Damage", pl.damageProgress), DPGameConfig.GetSelfCoofByKey(currentCar, "Armor", pl.armorProgress), DPGameConfig.GetSelfCoofByKey(currentCar, "Speed", pl.speedProgress), DPGameConfig.GetSelfCoofByKey(currentCar, "Fuel", pl.fuelProgress), 0.6f);
        view.SetBordersProgress(DPGameConfig.GetCoofByKey(currentCar, "Damage", 4), DPGameConfig.GetCoofByKey(currentCar, "Armor", 4), DPGameConfig.GetCoofByKey(currentCar, "Speed", 4), DPGameConfig.GetCoofByKey(currentCar, "Fuel", 4), 0.6f);

        SetMarkerUpgrade(currentCar);
    }

    /// <summary>
    /// A negative car reads the levels from playerCar instead of the shop list. An unknown key
    /// gives 0.
    /// </summary>
    int CurrentUpgrade(string key, int car = -1)
    {
        ProgressCokies.Shop.Car playerShop = car >= 0 ? ProgressCokies.shop.cars[car] : playerCar;


        switch (key)
        {
            case "Damage":
                return playerShop.damageProgress;
            case "Fuel":
                return playerShop.fuelProgress;
            case "Speed":
                return playerShop.speedProgress;
            case "Armor":
                return playerShop.armorProgress;
        }
        return 0;
    }

    /// <summary>
    /// Level 4 counts as the maximum for every stat. An empty or unknown key is never maxed, so
    /// callers also check for an empty key.
    /// </summary>
    bool isMaxStats(string key)
    {
        switch (key)
        {
            case "Damage":
                return playerCar.damageProgress >= 4;
            case "Fuel":
                return playerCar.fuelProgress >= 4;
            case "Speed":
                return playerCar.speedProgress >= 4;
            case "Armor":
                return playerCar.armorProgress >= 4;
        }
        return false;
    }

    /// <summary>
    /// Returns the config entry at level+1 (or at the current level when next is false). Example:
    /// damage level 2 returns CarDmg[3]. An unknown key gives null.
    /// </summary>
    DataCarUpgrade CarUpgrade(string key, int car, bool next = true)
    {
        int nextUp = next ? 1 : 0;

        ProgressCokies.Shop.Car carplayer = ProgressCokies.shop.cars[car];

        switch (key)
        {
            case "Damage":
                return _carUpgrade[car].CarDmg[carplayer.damageProgress + nextUp];
            case "Fuel":
                return _carUpgrade[car].CarFuel[carplayer.fuelProgress + nextUp];
            case "Speed":
                return _carUpgrade[car].CarSpeed[carplayer.speedProgress + nextUp];
            case "Armor":
                return _carUpgrade[car].CarHp[carplayer.armorProgress + nextUp];
        }

        return null;
    }

    /// <summary>
    /// Price lookups use car+1 and stat names that differ from the keys (Damage is rocket, Speed is
    /// engine, Armor is health). SetMarkerUpgrade reads bundle 0 as the money price and bundle 1 as
    /// the blueprint count.
    /// </summary>
    JSONBundle[] CarUpgradePrice(string key, int car, bool next = true)
    {
        int nextUp = next ? 1 : 0;

        ProgressCokies.Shop.Car carplayer = ProgressCokies.shop.cars[car];

        switch (key)
        {
            case "Damage":
                return DPPrices.GetCarUpgrade(car + 1, carplayer.damageProgress + nextUp, "rocket");
            case "Fuel":
                return DPPrices.GetCarUpgrade(car + 1, carplayer.fuelProgress + nextUp, "fuel");
            case "Speed":
                return DPPrices.GetCarUpgrade(car + 1, carplayer.speedProgress + nextUp, "engine");
            case "Armor":
                return DPPrices.GetCarUpgrade(car + 1, carplayer.armorProgress + nextUp, "health");
        }

        return null;
    }

    /// <summary>
    /// Same lookup as the two-argument overload, but it also returns the level index it used. That
    /// index stays 0 for an unknown key.
    /// </summary>
    DataCarUpgrade CarUpgrade(string key, int car, out int upgrade, bool next = true)
    {
        int nextUp = next ? 1 : 0;
        upgrade = default(int);

        ProgressCokies.Shop.Car carplayer = ProgressCokies.shop.cars[car];

        switch (key)
        {
            case "Damage":
                upgrade = carplayer.damageProgress + nextUp;
                return _carUpgrade[car].CarDmg[carplayer.damageProgress + nextUp];
            case "Fuel":
                upgrade = carplayer.fuelProgress + nextUp;
                return _carUpgrade[car].CarFuel[carplayer.fuelProgress + nextUp];
            case "Speed":
                upgrade = carplayer.speedProgress + nextUp;
                return _carUpgrade[car].CarSpeed[carplayer.speedProgress + nextUp];
            case "Armor":
                upgrade = carplayer.armorProgress + nextUp;
                return _carUpgrade[car].CarHp[carplayer.armorProgress + nextUp];
        }

        return null;
    }

    /// <summary>
    /// Blueprints are held in one pool per stat, shared by all cars. An unknown key gives 0.
    /// </summary>
    int CountBluePrints(string key)
    {
        switch (key)
        {
            case "Damage":
                return ProgressCokies.shop.bluePrintDamage;
            case "Fuel":
                return ProgressCokies.shop.bluePrintFuel;
            case "Speed":
                return ProgressCokies.shop.bluePrintSpeed;
            case "Armor":
                return ProgressCokies.shop.bluePrintArmor;
        }
        return 0;
    }


    /// <summary>
    /// All markers are hidden first. A stat below its last config level with no saved upgrade
    /// record then gets green, blue or yellow according to whether its blueprint count and currency
    /// price for the next level are covered. If neither is covered, the stat stays unmarked.
    /// </summary>
    public void SetMarkerUpgrade(int indexCar, string key = "", int _nextLevel = 0)
    {
        realCar = indexCar;
        // Returns early only for an index greater than the config count.
        if (indexCar > ConfigLoader.CarUpgrade.Cars.Count) return;
        MarkerSpeed.ActiveMarker(MarkerUpgrade.ETypeMarker.none);
        MarkerArmor.ActiveMarker(MarkerUpgrade.ETypeMarker.none);
        MarkerFuel.ActiveMarker(MarkerUpgrade.ETypeMarker.none);
        MarkerDamage.ActiveMarker(MarkerUpgrade.ETypeMarker.none);

        CarUpgreding carConfig = ConfigLoader.CarUpgrade.Cars[indexCar];

        int playerArmor = ProgressCokies.shop.cars[realCar].armorProgress;
        int playerDamage = ProgressCokies.shop.cars[realCar].damageProgress;
        int playerSpeed = ProgressCokies.shop.cars[realCar].speedProgress;
        int playerFuel = ProgressCokies.shop.cars[realCar].fuelProgress;

        CarUpgreding playerCarConfig = ConfigLoader.CarUpgrade.Cars[realCar];

        ProgressCokies.Shop.TimersUpgrade upgBuy = null;

        if (playerArmor < playerCarConfig.CarHp.Count - 1)
        {
            upgBuy = ProgressCokies.shop.upgrades.Find(w => w.car == indexCar && w.key == "Armor");
            if (playerArmor < playerCarConfig.CarHp.Count - 1 && upgBuy == null)
            {
                if (ProgressCokies.shop.bluePrintArmor >= DPPrices.GetCarUpgrade(indexCar + 1, playerArmor + 1, "health")[1].prices[0].value)
                {
                    var m = DPPrices.GetCarUpgrade(indexCar + 1, playerArmor + 1, "health")[0].prices[0];
                    if ((DPPrices.CurrencyId2Name(m.currencyId) == "Coins" && ProgressCokies.shop.Money >= m.value) ||
                        (DPPrices.CurrencyId2Name(m.currencyId) == "Gold" && ProgressCokies.shop.premMoney >= m.value))
                    {
                        MarkerArmor.ActiveMarker(MarkerUpgrade.ETypeMarker.green);
                    }
                    else
                    {
                        MarkerArmor.ActiveMarker(MarkerUpgrade.ETypeMarker.blue);
                    }
                }
                else
                {
                    var m = DPPrices.GetCarUpgrade(indexCar + 1, playerArmor + 1, "health")[0].prices[0];
                    if ((DPPrices.CurrencyId2Name(m.currencyId) == "Coins" && ProgressCokies.shop.Money >= m.value) ||
                        (DPPrices.CurrencyId2Name(m.currencyId) == "Gold" && ProgressCokies.shop.premMoney >= m.value))
                    {
                        MarkerArmor.ActiveMarker(MarkerUpgrade.ETypeMarker.yellow);
                    }
                }
            }
        }
        if (playerDamage < playerCarConfig.CarDmg.Count - 1)
        {
            upgBuy = ProgressCokies.shop.upgrades.Find(w => w.car == indexCar && w.key == "Damage");
            if (playerDamage < playerCarConfig.CarDmg.Count - 1 && upgBuy == null)
            {
                if (ProgressCokies.shop.bluePrintDamage >= DPPrices.GetCarUpgrade(indexCar + 1, playerDamage + 1, "rocket")[1].prices[0].value)
                {
                    var m = DPPrices.GetCarUpgrade(indexCar + 1, playerDamage + 1, "rocket")[0].prices[0];
                    if ((DPPrices.CurrencyId2Name(m.currencyId) == "Coins" && ProgressCokies.shop.Money >= m.value) ||
                        (DPPrices.CurrencyId2Name(m.currencyId) == "Gold" && ProgressCokies.shop.premMoney >= m.value))
                    {
                        MarkerDamage.ActiveMarker(MarkerUpgrade.ETypeMarker.green);
                    }
                    else
                    {
                        MarkerDamage.ActiveMarker(MarkerUpgrade.ETypeMarker.blue);
                    }
                }
                else
                {
                    var m = DPPrices.GetCarUpgrade(indexCar + 1, playerDamage + 1, "rocket")[0].prices[0];
                    if ((DPPrices.CurrencyId2Name(m.currencyId) == "Coins" && ProgressCokies.shop.Money >= m.value) ||
                        (DPPrices.CurrencyId2Name(m.currencyId) == "Gold" && ProgressCokies.shop.premMoney >= m.value))
                    {
                        MarkerDamage.ActiveMarker(MarkerUpgrade.ETypeMarker.yellow);
                    }
                }
            }
        }
        if (playerFuel < playerCarConfig.CarFuel.Count - 1)
        {
            upgBuy = ProgressCokies.shop.upgrades.Find(w => w.car == indexCar && w.key == "Fuel");
            if (playerFuel < playerCarConfig.CarFuel.Count - 1 && upgBuy == null)
            {
                if (ProgressCokies.shop.bluePrintFuel >= DPPrices.GetCarUpgrade(indexCar + 1, playerFuel + 1, "fuel")[1].prices[0].value)
                {
                    var m = DPPrices.GetCarUpgrade(indexCar + 1, playerFuel + 1, "fuel")[0].prices[0];
                    if ((DPPrices.CurrencyId2Name(m.currencyId) == "Coins" && ProgressCokies.shop.Money >= m.value) ||
                       (DPPrices.CurrencyId2Name(m.currencyId) == "Gold" && ProgressCokies.shop.premMoney >= m.value))
                    {
                        MarkerFuel.ActiveMarker(MarkerUpgrade.ETypeMarker.green);
                    }
                    else
                    {
                        MarkerFuel.ActiveMarker(MarkerUpgrade.ETypeMarker.blue);
                    }
                }
                else
                {
                    var m = DPPrices.GetCarUpgrade(indexCar + 1, playerFuel + 1, "fuel")[0].prices[0];
                    if ((DPPrices.CurrencyId2Name(m.currencyId) == "Coins" && ProgressCokies.shop.Money >= m.value) ||
                       (DPPrices.CurrencyId2Name(m.currencyId) == "Gold" && ProgressCokies.shop.premMoney >= m.value))
                    {
                        MarkerFuel.ActiveMarker(MarkerUpgrade.ETypeMarker.yellow);
                    }
                }
            }
        }
        if (playerSpeed < playerCarConfig.CarSpeed.Count - 1)
        {
            upgBuy = ProgressCokies.shop.upgrades.Find(w => w.car == indexCar && w.key == "Speed");
            if (playerSpeed < playerCarConfig.CarSpeed.Count - 1 && upgBuy == null)
            {
                if (ProgressCokies.shop.bluePrintSpeed >= DPPrices.GetCarUpgrade(indexCar + 1, playerSpeed + 1, "engine")[1].prices[0].value)
                {
                    var m = DPPrices.GetCarUpgrade(indexCar + 1, playerSpeed + 1, "engine")[0].prices[0];
                    if ((DPPrices.CurrencyId2Name(m.currencyId) == "Coins" && ProgressCokies.shop.Money >= m.value) ||
                      (DPPrices.CurrencyId2Name(m.currencyId) == "Gold" && ProgressCokies.shop.premMoney >= m.value))
                    {
                        MarkerSpeed.ActiveMarker(MarkerUpgrade.ETypeMarker.green);
                    }
                    else
                    {
                        MarkerSpeed.ActiveMarker(MarkerUpgrade.ETypeMarker.blue);
                    }
                }
                else
                {
                    var m = DPPrices.GetCarUpgrade(indexCar + 1, playerSpeed + 1, "engine")[0].prices[0];
                    if ((DPPrices.CurrencyId2Name(m.currencyId) == "Coins" && ProgressCokies.shop.Money >= m.value) ||
                       (DPPrices.CurrencyId2Name(m.currencyId) == "Gold" && ProgressCokies.shop.premMoney >= m.value))
                    {
                        MarkerSpeed.ActiveMarker(MarkerUpgrade.ETypeMarker.yellow);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Build finish price is minutes left × the price per build minute, at least 1 and truncated to
    /// an integer. Example: 900 s at 3 per minute gives 45, and 5 s gives 0.25, which becomes 1.
    /// </summary>
    int PriceBuilding(float time)
    {
        return (int)Mathf.Clamp(time / 60f * DPPrices.GetPriceForBuildMinute(), 1f, float.PositiveInfinity);
    }
}
