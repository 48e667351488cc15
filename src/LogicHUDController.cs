/*
 * Keeps the race HUD in step with the player's car and the game state, and turns taps on the
 * overlay into string commands for the gameplay code. Every frame, Update reads the player's fuel,
 * boosters, rockets and health, plus the health of each registered enemy and of the support car.
 * UpdatePlayerStats and UpdateProgressPositions then show those values, and a caller must supply
 * the camera for the bars to follow the cars on the canvas. Enemy bars come from a pool of cloned
 * images that Init sizes from the enemies found in the scene and RegisterProgress grows when
 * needed. Pause, options, restart and exit change the game state and push and pop back-button
 * actions, guarded by the animating, pauseActive and blockFinichWindow flags.
 */
using SmartLocalization;
using Lorvizo.Audio;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LogicHUDController : MonoBehaviour
{

    /// <summary>
    /// Health range used by SetWidthProgressBar: a car whose MaxHealth is at or below MINHP gets
    /// the shortest bar, and one at or above MAXHP gets the longest.
    /// </summary>
    public const float MINHP = 450;
    public const float MAXHP = 20000;

    /// <summary>
    /// Multipliers on defaultWidth at the two ends of that health range, so bars span from 0.44 to
    /// 3 times the player bar's width as laid out in the scene.
    /// </summary>
    public const float MINPROGRESBARCOOF = 0.44f;
    public const float MAXPROGRESBARCOOF = 3f;

    /// <summary>
    /// World-space height above a car at which its bar is projected onto the canvas.
    /// </summary>
    public const float HEIGHTPROGRESSBARS = 2.8f;

    /// <summary>
    /// Extra factor on booster bar width, applied on top of the last computed health bar width.
    /// </summary>
    public const float MULTIPLAYBOOSTERBAR = 1.2f;

    /// <summary>
    /// SetValue is the single outgoing channel: controls and dialogs report as plain strings such
    /// as "Gas", "Break", "Nitro", "Turel", "Rocket", "Pause", "Resume", "Reset" or "Exit". Every
    /// sender checks for null first, so with no subscriber the message is dropped.
    /// </summary>
    public delegate void SetValueData(string message);
    public event SetValueData SetValue;
    private static LogicHUDController _instance;

    /// <summary>
    /// Objects switched on one second after EnableSpawn, by StartNitroEffect.
    /// </summary>
    [SerializeField] private List<GameObject> _enableParticleEffectNitro = new List<GameObject>();

    [Header("GameObjects")]
    public GameObject TypeControlsOne;
    public GameObject TypeControlsTwo;
    public GameObject OptionWindow;
    public GameObject AreYouSureWindow;
    public GameObject AnimButtonPause;

    private GameObject ObjectEnemyHpBar;

    [Header("Button Controls")]
    public GUIButtonSelect Gas;
    public GUIButtonSelect Break;
    public GUIButtonSelect Turrel;
    public GUIButtonSelect rocket;
    public GUIButtonSelect Gas2;
    public GUIButtonSelect Break2;
    public GUIButtonSelect Turrel2;
    public GUIButtonSelect rocket2;
    public GUIButtonSelect nitro;
    public GUIButtonSelect nitroSwipe;
    [Header("Animators")]
    public Animator AnimationFuel;

    [Header("Buttons")]
    public Button AreYouYes;
    public Button AreYouNo;

    [Header("Scripts")]
    public GUIBriefingGame brifWindows;
    public VisibleHUDManager HUD;
    [SerializeField] ReviveHUDWindow revive;
    public GUIBossPbr bossHpBar;
    [SerializeField] private GUIUpperBarBriefing _briefing;

    /// <summary>
    /// Resolved by a scene search on first access and cached. Unity objects compare equal to null
    /// once destroyed, so a destroyed instance makes the next read search again.
    /// </summary>
    public static LogicHUDController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<LogicHUDController>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Assigned from outside. Until it is set, UpdatePlayerStats returns early, while
    /// UpdateProgressPositions reads its transform directly.
    /// </summary>
    [HideInInspector]
    public CONPlayerControlls player;
    /// <summary>
    /// Callback handed to OpenGameShop and run by CloseShop when the shop is closed.
    /// </summary>
    private Action OnCloseShop;
    private RectTransform CanvasRect;
    /// <summary>
    /// Bar for the support car, built or adopted in InstanceHpBarEnamy and shown by
    /// RegisterSupport.
    /// </summary>
    private ImageHpEnemy HpBarSupport;

    /// <summary>
    /// One entry per car passed to RegisterProgress. Entries are only ever added, so the IndexImage
    /// each one holds keeps pointing at the same pooled image.
    /// </summary>
    public List<ProgressItemPos> progressItems = new List<ProgressItemPos>();
    private ProgressItemPos SupportCar = new ProgressItemPos();

    /// <summary>
    /// Set by exit and reset. Once true, SetFinishWindow shows nothing for the rest of this
    /// component's life, because nothing in this class clears it.
    /// </summary>
    private bool PauseAndExit;
    /// <summary>
    /// Last alpha written to the damage overlay images. It starts at 0, matching what Init writes,
    /// so a car at full health causes no rewrite.
    /// </summary>
    private float lastAlpha;
    /// <summary>
    /// True after RegisterSupport; Update and UpdateProgressPositions only touch SupportCar while
    /// it is set.
    /// </summary>
    private bool IsSupport;
    /// <summary>
    /// True while the pause window is open, so a second pause press does not change state or reopen
    /// the window.
    /// </summary>
    private bool pauseActive;
    /// <summary>
    /// Number of enemy bars pre-built by InstanceHpBarEnamy, computed by CountHpBarEnamy.
    /// </summary>
    private int countObjectEnemy;
    private CONPlayerControlls Issupportcar;
    /// <summary>
    /// Для избежания появления меню завершения по одиночной пуле
    /// </summary>
    private bool blockFinichWindow;

    /// <summary>
    /// Starts at -1 so the first SetCountRocket call with any real count updates the text.
    /// </summary>
    private int LastRockets = -1;

    /// <summary>
    /// Width of the player's hp bar frame, read at the end of ListingButton. Every bar width is
    /// scaled from it, so Init must run before any Register call.
    /// </summary>
    private float defaultWidth;
    /// <summary>
    /// True while AnimationPlayBack runs; ClickHandlerOption and ClickHandlerResume ignore clicks
    /// meanwhile.
    /// </summary>
    private bool animating;
    private float fuelvalue;
    private float _supportHp;
    private bool _isNitroActive;
    /// <summary>
    /// Width produced by the most recent SetWidthProgressBar call for any car, reused by
    /// SetWidthProgressBoosterBar.
    /// </summary>
    private float widthPlayerHp;
    /// <summary>
    /// Pool of enemy bar images; an entry's appointed flag marks it as taken by a registered car.
    /// </summary>
    private List<ImageHpEnemy> imageHpEnemy = new List<ImageHpEnemy>();
    /// <summary>
    /// Enemy position scrollbars, seeded in Start with the scene's HUD.EnemyPosition so
    /// SetEnemyProgress can reuse it.
    /// </summary>
    private List<Scrollbar> enemiesScrolls = new List<Scrollbar>();

    /// <summary>
    /// Hides the pause and options windows at start, builds the bar pools through Init, wires the
    /// finish buttons and subscribes to the manager's booster events.
    /// </summary>
    private void Start()
    {
        LanguageManager.Instance.OnChangeLanguage += ChangeLocalization;

        System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();
        stopWatch.Start();

        if (HUD.PauseObject.activeSelf) HUD.PauseObject.SetActive(false);
        if (OptionWindow.activeSelf) OptionWindow.SetActive(false);

        ObjectEnemyHpBar = new GameObject("Eneny Pool HP");
        ObjectEnemyHpBar.name = "Eneny Pool HP";
        ObjectEnemyHpBar.transform.SetParent(HUD.ParentHpBar.transform);
        Init();

        stopWatch.Stop();
        System.TimeSpan sp = stopWatch.Elapsed; //This is TimeSpan that contains elapsed Time on executing your code.
        string elapsedTime = String.Format("{0:00}:{1:00}:{2}", sp.Minutes, sp.Seconds, sp.Milliseconds);

        // The canvas size is what UpdateProgressPositions multiplies viewport points by to get
        // anchored positions.
        CanvasRect = GetComponent<RectTransform>();

        enemiesScrolls.Add(HUD.EnemyPosition);

        HUD.ResetFinich.onClick.AddListener(() =>
        {
            ClickHandlerReset();
        });

        HUD.ExitFinich.onClick.AddListener(() =>
        {
            ClickHandlerExit();
        });

        if (MANBaseManager.Instance != null)
        {
            // Removing before adding keeps each handler from being attached twice to the manager's
            // events.
            MANBaseManager.Instance.PlayerBoosterFuel -= AddFuel;
            MANBaseManager.Instance.PlayerBoosterFuel += AddFuel;

            MANBaseManager.Instance.PlayerBoosterRocket -= AddRocket;
            MANBaseManager.Instance.PlayerBoosterRocket += AddRocket;
        }
    }

    /// <summary>
    /// Rebuilds the mission name and number texts in the newly chosen language.
    /// </summary>
    private void ChangeLocalization(LanguageManager thisLanguageManager)
    {
        NameMission();

    }

    private void OnDestroy()
    {
        if (LanguageManager.HasInstance)
        {
            LanguageManager.Instance.OnChangeLanguage -= ChangeLocalization;
        }
    }

    private void AddRocket()
    {
        HUD.AnimatorRocketAdd.SetTrigger("AddRocket");
    }

    /// <summary>
    /// Pulses the AddFuel animator bool: it is set true here and cleared by UpdateAddFuel at the
    /// end of the frame, so the animator sees it for about one frame.
    /// </summary>
    private void AddFuel()
    {
        StartCoroutine(UpdateAddFuel());

        HUD.AnimationFuel.SetBool("AddFuel", true);
    }

    /// <summary>
    /// Detaches from the booster events so the manager holds no handler of a disabled HUD.
    /// </summary>
    private void OnDisable()
    {
        if (MANBaseManager.Instance != null)
        {
            MANBaseManager.Instance.PlayerBoosterFuel -= AddFuel;
            MANBaseManager.Instance.PlayerBoosterRocket -= AddRocket;
        }
    }

    private IEnumerator UpdateAddFuel()
    {
        yield return new WaitForEndOfFrame();
        HUD.AnimationFuel.SetBool("AddFuel", false);
    }

    /// <summary>
    /// Lets other components send a message through the same SetValue channel the HUD buttons use.
    /// </summary>
    public void SetEvantSetValue(string value)
    {
        if (SetValue != null)
        {
            SetValue(value);
        }
    }

    /// <summary>
    /// Hides the main HUD groups. Several calls switch off parent objects, so every widget under
    /// them disappears too.
    /// </summary>
    public void DisableHud()
    {
        HUD.CountRockets.transform.parent.gameObject.SetActive(false);
        HUD.LeftDown.gameObject.SetActive(false);
        HUD.LeftUp.gameObject.SetActive(false);
        HUD.RightDown.gameObject.SetActive(false);
        HUD.RightUp.gameObject.SetActive(false);
        HUD.AnimationFuel.gameObject.SetActive(false);
        HUD.VisibleTimer.gameObject.SetActive(false);
        HUD.AnimatorTimer.gameObject.SetActive(false);
        HUD.Pause.gameObject.SetActive(false);
        HUD.AnimationKills.gameObject.SetActive(false);
        HUD.HpBarImage.transform.parent.gameObject.SetActive(false);
        HUD.TaskParent.transform.parent.gameObject.SetActive(false);
        HUD.SkipCinematics.gameObject.SetActive(false);
    }

    public void SetStateTimer(bool stateTimer)
    {
        HUD.VisibleTimer.gameObject.SetActive(stateTimer);
        HUD.AnimatorTimer.gameObject.SetActive(stateTimer);
    }

    /// <summary>
    /// Strips the HUD for the tutorial. SetVisibleTuttorial later turns the control buttons back on
    /// one at a time as each tip appears.
    /// </summary>
    public void SetTutorialHUD() //TURN OFF INTERFACE IN TUDIAL
    {
        HUD.PauseObject.gameObject.SetActive(false);
        HUD.ProgressBar.transform.parent.gameObject.SetActive(false);
        HUD.FuelImage.transform.parent.gameObject.SetActive(false);
        HUD.textCount.transform.parent.gameObject.SetActive(false);
        HUD.AnimatorTimer.gameObject.SetActive(false); //таймер
        HUD.VisibleTimer.gameObject.SetActive(false); //таймер
        HUD.Pause.gameObject.SetActive(false); //кнопка паузы
        Gas.gameObject.SetActive(false);
        for (int i = 0; i < HUD.Boosters.Length; i++)
            HUD.Boosters[i].transform.parent.gameObject.SetActive(false);
        Break.gameObject.SetActive(false);
        Turrel.gameObject.SetActive(false);
        rocket.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each control layout has its own rocket button, so both are toggled together.
    /// </summary>
    public void SetRocket(bool enable)
    {
        rocket.gameObject.SetActive(enable);
        rocket2.gameObject.SetActive(enable);
    }

    /// <summary>
    /// Same pairing as SetRocket, for the turret buttons of both layouts.
    /// </summary>
    public void SetTurret(bool enable)
    {
        Turrel.gameObject.SetActive(enable);
        Turrel2.gameObject.SetActive(enable);
    }

    /// <summary>
    /// Builds the mission title from the current task. The number text replaces every "*" in the
    /// localized template with indexMapNumber; for example, a template "Mission *" with index "3"
    /// gives "Mission 3".
    /// </summary>
    public void NameMission()
    {
        SCRTasksRelations.TaskItem taskItem = ConfigLoader.TaskRelations.Task(MANBaseManager.taskId);
        HUD.MissionName.text = MANLocalizationManager.Instance.GetWord(taskItem.realNameMission);
        string numberAsString = MANLocalizationManager.Instance.GetWord(HUD.LocalozadMissionNumber.localizedKey);
        HUD.MissionNumber.text = numberAsString.Replace("*", taskItem.indexMapNumber);
    }

    /// <summary>
    /// Fires the Fuel animation and counts the current state's length in unscaled time before
    /// sending "Reset". Unscaled time keeps the count running even when the time scale is zero.
    /// </summary>
    private IEnumerator PlayRestartFuel()
    {
        AnimationFuel.SetTrigger("Fuel");
        float MaxTime = AnimationFuel.GetCurrentAnimatorStateInfo(0).length;
        float currectTime = 0;
        while (currectTime < MaxTime)
        {
            currectTime += Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
        }

        if (SetValue != null)
        {
            SetValue("Reset");
        }
    }

    /// <summary>
    /// Opens the fuel tab of the briefing shop inside a screen transition. The callback, the
    /// OnClose subscription and the back action are only set once the transition runs the lambda.
    /// CloseShop later undoes each of them.
    /// </summary>
    public void OpenGameShop(Action closeShop = null, bool backTransition = false)
    {
        MANGameManager.Transition(() =>
        {
            _briefing.UpperBar.SetActive(true);
            _briefing.shop.SetPanel(SCRShopMagazine.eTypePurchases.Fuel);
            _briefing.shop.OnClose += CloseShop;
            _briefing.BackTransition = backTransition;
            OnCloseShop = closeShop;
            _briefing.shop.DestroyBackClick();
            MANInputBackManager.Instance.RegisterAction(CloseBackShop);
        });
    }

    /// <summary>
    /// Back-button action: asks the shop to close, which raises OnClose and so reaches CloseShop.
    /// </summary>
    private void CloseBackShop()
    {
        _briefing.shop.CloseShop();
    }

    /// <summary>
    /// Pops the back action and unsubscribes before running the stored callback, so a callback that
    /// reopens the shop starts from a clean state.
    /// </summary>
    private void CloseShop()
    {
        MANInputBackManager.Instance.DestroyLast(CloseBackShop);
        _briefing.shop.OnClose -= CloseShop;
        if (OnCloseShop != null)
        {
            OnCloseShop();
        }
        _briefing.BackTransition = false;
    }

    /// <summary>
    /// Shows or hides the tutorial arrow, and reveals the control the tip is about. Buttons are
    /// only switched on here, whatever value is.
    /// </summary>
    public void SetVisibleTuttorial(bool value, ELLETECTutorial.eTypeTutorialTip type)
    {
        HUD.SetVisibleTutorialArrow(value, type);
        switch (type)
        {
            case ELLETECTutorial.eTypeTutorialTip.Acceleration:
                Gas.gameObject.SetActive(true);
                break;
            case ELLETECTutorial.eTypeTutorialTip.BrakeSpeed:
                Break.gameObject.SetActive(true);
                break;
            case ELLETECTutorial.eTypeTutorialTip.ChangeWeapon:
                Turrel.gameObject.SetActive(true);
                ShowChangeWeapon(true);
                break;
            case ELLETECTutorial.eTypeTutorialTip.Rocket:
                rocket.gameObject.SetActive(true);
                break;
        }

    }

    public void DisableBoosterItems()
    {
        brifWindows.DisableBoosters();
    }

    /// <summary>
    /// 0 hides both layouts, and 1 or 2 shows exactly one of them; any other value leaves both as
    /// they are. ShowNitroButton ties type 0 to the swipe nitro.
    /// </summary>
    public void ChangeControls(int typeControls)
    {
        switch (typeControls)
        {
            case 0:
                TypeControlsOne.SetActive(false);
                TypeControlsTwo.SetActive(false);
                break;
            case 1:
                TypeControlsOne.SetActive(true);
                TypeControlsTwo.SetActive(false);
                break;
            case 2:
                TypeControlsOne.SetActive(false);
                TypeControlsTwo.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Order matters. First the overlay alpha is reset, then ListingButton binds the buttons and
    /// captures defaultWidth, then the enemies are counted, and finally that many bars are pooled.
    /// </summary>
    public void Init()
    {
        // Makes every damage overlay image fully transparent while keeping its colour.
        for (int i = 0; i < HUD.ListAnimation.Count; i++)
            HUD.ListAnimation[i].color = new Color(HUD.ListAnimation[i].color.r, HUD.ListAnimation[i].color.g, HUD.ListAnimation[i].color.b, 0);
        ListingButton();
        CountHpBarEnamy();
        InstanceHpBarEnamy();
    }

    /// <summary>
    /// Binds every HUD button once. Both control layouts and the swipe nitro feed the same
    /// handlers, so game code sees one message per action whichever layout is active.
    /// </summary>
    private void ListingButton()
    {
        #region Buttons Binding
        HUD.Resume.onClick.AddListener(() =>
        {
            ClickHandlerResume();
        });

        HUD.Pause.onClick.AddListener(() =>
        {
            ClickHandlerPause();
        });

        HUD.Reset.onClick.AddListener(() =>
        {
            // Fuel cost comes from the chosen car and may be replaced through the ref argument by
            // a fixed price for this task.
            int NeedFuel = DPGameConfig.GetNeedFuel(ProgressCokies.progressGame.choosenCar);

            MANGameManager.IsStaticPriceFuel(ConfigLoader.TaskRelations.Task(MANBaseManager.taskId).task, ref NeedFuel);


            // With too little fuel, the shop opens and "Reset" is sent once it closes. Otherwise
            // the restart confirmation appears, with the back button bound to dismiss it.
            if (NeedFuel > ProgressCokies.progressGame.CountFuel)
            {
                OpenGameShop(() =>
                {
                    if (SetValue != null)
                    {
                        SetValue("Reset");
                    }
                }, true);
            }
            else
            {
                MANInputBackManager.Instance.RegisterAction(AreYouSureRestartDisable);
                HUD.AreYouSure.gameObject.SetActive(true);
            }
        });

        HUD.Exit.onClick.AddListener(() =>
        {
            ClickHandlerAreYouSure();
        });

        #region AreYouClickYesNo Binding

        AreYouYes.onClick.AddListener(() =>
        {
            ClickHandlerExit();
        });

        AreYouNo.onClick.AddListener(() =>
        {
            ClickHandlerAreYouNo();
        });
        #endregion

        HUD.ButtonOption.onClick.AddListener(() =>
        {
            ClickHandlerOption();
        });

        nitro.onDown += delegate ()
        {
            ClickHandlerNitro();
        };

        nitroSwipe.onDown += delegate ()
        {
            ClickHandlerNitro();
        };

        Turrel.onDown += delegate ()
        {
            ClickHandlerTurel();
        }; ;

        rocket.onDown += delegate ()
        {
            ClickHandlerRocket();
        };

        Break.onPress += delegate ()
        {
            ClickedEvent("Break");
        }; ;

        Gas.onPress += delegate ()
        {
            ClickedEvent("Gas");
        }; ;

        Turrel2.onDown += delegate ()
        {
            ClickHandlerTurel();
        };

        rocket2.onDown += delegate ()
        {
            ClickHandlerRocket();
        };

        Break2.onPress += delegate ()
        {
            ClickedEvent("Break");
        };

        Gas2.onPress += delegate ()
        {
            ClickedEvent("Gas");
        };

        #endregion

        // Pops the confirmation's back action before resetting, so the back stack stays balanced.
        HUD.ButtonYesRestart.onClick.AddListener(() =>
        {
            MANInputBackManager.Instance.DestroyLast(AreYouSureRestartDisable);
            ClickHandlerReset();

        });

        HUD.ButtonNoRestart.onClick.AddListener(() =>
        {
            AreYouSureRestartDisable();
        });

        // Captured here, after Init's other setup, and read by every later width calculation.
        defaultWidth = (HUD.HpBarImage.transform.parent as RectTransform).sizeDelta.x;
    }

    /// <summary>
    /// Serves both as the No button handler and as the back action, and removes its own
    /// registration each time.
    /// </summary>
    private void AreYouSureRestartDisable()
    {
        MANInputBackManager.Instance.DestroyLast(AreYouSureRestartDisable);
        HUD.AreYouSure.gameObject.SetActive(false);
    }

    /// <summary>
    /// Back action and No handler of the exit confirmation; ClickHandlerAreYouSure registers it
    /// when the window opens.
    /// </summary>
    private void ClickHandlerAreYouNo()
    {
        MANInputBackManager.Instance.DestroyLast(ClickHandlerAreYouNo);
        AreYouSureWindow.SetActive(false);
    }

    private void ClickHandlerAreYouSure()
    {
        MANInputBackManager.Instance.RegisterAction(ClickHandlerAreYouNo);
        AreYouSureWindow.SetActive(true);
    }

    /// <summary>
    /// Forwards gas and brake presses as their own names.
    /// </summary>
    private void ClickedEvent(string e)
    {
        if (SetValue != null)
        {
            SetValue(e);
        }
    }

    /// <summary>
    /// Estimates how many enemy bars the level can need: with an enemy pool, all pooled objects
    /// plus shootable enemies; without one, enemy activators plus shootable enemies.
    /// </summary>
    private void CountHpBarEnamy()
    {
        countObjectEnemy = 0;
        if (CarPoolEnemy.Instance != null)
        {
            for (int i = 0; i < CarPoolEnemy.Instance.Pool.Count; i++)
                countObjectEnemy += CarPoolEnemy.Instance.Pool[i].stackGameObject.Count;
            countObjectEnemy += FindObjectsOfType<CONEnemyShootable>().Length;
        }
        else
        {
            countObjectEnemy = FindObjectsOfType<ELLETECEnemyActivator>().Length;
            countObjectEnemy += FindObjectsOfType<CONEnemyShootable>().Length;
        }
    }

    private void InstanceHpBarEnamy()
    {
        for (int i = 0; i < countObjectEnemy; i++)
        {
            Image tmpImg;
            // Without a dedicated enemy template, the player's bar image itself is cloned.
            // Otherwise the whole frame holding HpEnemyBar is cloned.
            if (HUD.HpEnemyBar == null)
            {
                tmpImg = Instantiate(HUD.HpBarImage);
            }
            else
            {
                GameObject tmpIstanti = Instantiate(HUD.HpEnemyBar.transform.parent.gameObject);
                tmpImg = tmpIstanti.GetComponent<Image>();
            }
            if (tmpImg == null) Debug.Log("tmpImg == null");
            tmpImg.transform.SetParent(HUD.ParentHpBar.transform);
            tmpImg.transform.localScale = new Vector3(1, 1, 1);
            tmpImg.gameObject.SetActive(false);
            // The first child of each clone is taken as the fill image that Update drives.
            imageHpEnemy.Add(new ImageHpEnemy(tmpImg, tmpImg.transform.GetChild(0).gameObject.GetComponent<Image>()));
        }

        Image tmp = null;

        // If no support bar is set in the scene, the player's bar frame is cloned and its fill is
        // written back into HUD.SupportHpBar. Otherwise the existing one is wrapped. Either way it
        // starts hidden.
        if (HUD.SupportHpBar == null)
        {
            GameObject tmpObj = Instantiate(HUD.HpBarImage.transform.parent.gameObject);
            tmp = tmpObj.GetComponent<Image>();
            HUD.SupportHpBar = tmp.transform.GetChild(0).gameObject.GetComponent<Image>();
            tmp.transform.SetParent(HUD.ParentHpBar.transform);
            tmp.transform.localScale = Vector3.one;
            HpBarSupport = new ImageHpEnemy(tmp, HUD.SupportHpBar);
        }
        else
        {
            HpBarSupport = new ImageHpEnemy(HUD.SupportHpBar.transform.parent.GetComponent<Image>(), HUD.SupportHpBar);
        }
        HpBarSupport.Img.gameObject.SetActive(false);
    }

    /// <summary>
    /// At most one nitro control is visible: the swipe one for control type 0 and the button for
    /// every other type. With show false, both are hidden.
    /// </summary>
    public void ShowNitroButton(bool show)
    {
        nitro.gameObject.SetActive(show && ProgressCokies.progressGame.controls != 0);
        nitroSwipe.gameObject.SetActive(show && ProgressCokies.progressGame.controls == 0);
    }

    public void SetDialogueWindow(SCRDialogueBase dialogue, Action callback = null)
    {
        HUD.dialogue.ShowDialogPack(dialogue, callback);
    }

    public void HideDialogue()
    {
        HUD.dialogue.ForceClose();
    }

    /// <summary>
    /// The overlay alpha is the missing health, and it is only rewritten when it changes. For
    /// example, value 0.25 gives alpha 0.75, and the bar gets 0.25 raised to 1.3, about 0.165, so
    /// the bar falls faster than health.
    /// </summary>
    public void SetHpBar(float value)
    {
        float alpha = 1 - value;
        if (lastAlpha != alpha)
        {
            lastAlpha = alpha;
            for (int i = 0; i < HUD.ListAnimation.Count; i++) { HUD.ListAnimation[i].color = new Color(HUD.ListAnimation[i].color.r, HUD.ListAnimation[i].color.g, HUD.ListAnimation[i].color.b, alpha); }
        }
        HUD.SetHpBar(Mathf.Pow(value, 1.3f));
    }

    public void OnHpBoosterInRevive()
    {
        revive.BoosterHpEndRevive();
    }

    public bool ActiveRevive
    {
        // True while the revive window's object is active.
        get { return revive.gameObject.activeSelf; }
    }

    /// <summary>
    /// Closes the revive window, passing true.
    /// </summary>
    public void ReviveFinishOk(bool res)
    {
        revive.Close(true);
    }

    public void SetBoosterHpBar(float value)
    {
        HUD.SetBoosterHpBar(value);
    }

    public void SetBoosterFuelBar(float value)
    {
        HUD.SetBoosterFuelBar(value);
    }

    public void SetFuelBar(float value)
    {
        HUD.SetFuelBar(value);
    }

    public void SetProgressBar(float value)
    {
        HUD.SetProgressBar(value);
    }

    public void SetAllyProgressBar(float value)
    {
        HUD.SetAllyProgress(value);
    }

    public void EnableAllyProgreesBar()
    {
        HUD.EnableAllyProgress(true);
    }

    /// <summary>
    /// Ignored while a window animation runs. It closes the exit confirmation, switches to
    /// Settings, animates from pause to options and binds the back button to return to pause.
    /// </summary>
    public void ClickHandlerOption()
    {
        if (animating)
        {
            return;
        }

        if (AreYouSureWindow.activeSelf)
            AreYouSureWindow.SetActive(false);

        MANGameManager.StateChange(MANGameManager.eStates.Settings, true);
        Animator an = HUD.PauseObject.GetComponent<Animator>();
        StartCoroutine(AnimationPlayBack(an, "PauseShadow"));

        MANInputBackManager.Instance.RegisterAction(ClickHandlerBackInOption);
    }

    /// <summary>
    /// Only acts while the visible timer is shown. A negative value hides both timer objects.
    /// </summary>
    public void SetTimer(float sec)
    {
        if (!HUD.VisibleTimer.gameObject.activeSelf) return;
        if (sec < 0)
        {
            HUD.VisibleTimer.gameObject.SetActive(false);
            HUD.AnimatorTimer.gameObject.SetActive(false);
        }
        // The cast binds before the division: for sec 125.7 the whole seconds are 125, giving
        // minutes 2 and seconds 5, shown as "02:05".
        int minutes = (int)sec / 60;
        int seconds = (int)sec % 60;
        HUD.SetVisibleTime(string.Format("{0:D2}:{1:D2}", minutes, seconds));

        // The raw seconds are passed as well, for whatever the HUD does with the numeric value.
        HUD.SetVisibleTime(sec);
    }

    /// <summary>
    /// Same minute and second split as SetTimer; show decides whether the death match timer is
    /// visible.
    /// </summary>
    public void SetDeathMatch(float time, bool show)
    {
        int minutes = (int)time / 60;
        int seconds = (int)time % 60;
        HUD.SetDeathMatch(show, string.Format("{0:D2}:{1:D2}", minutes, seconds));
    }


    /// <summary>
    /// The finish buttons' parent is only switched on, never off; hiding just hides the two
    /// buttons.
    /// </summary>
    public void ActiveFinishButton(bool value)
    {
        if (value)
        {
            HUD.ExitFinich.transform.parent.gameObject.SetActive(value);
        }
        HUD.ExitFinich.gameObject.SetActive(value);
        HUD.ResetFinich.gameObject.SetActive(value);
    }

    /// <summary>
    /// Nitro, turret and rocket presses from any layout end here and go out as a single message
    /// each.
    /// </summary>
    public void ClickHandlerNitro()
    {
        if (SetValue != null)
        {
            SetValue("Nitro");
        }
    }

    public void ClickHandlerTurel()
    {
        if (SetValue != null)
        {
            SetValue("Turel");
        }
    }

    public void SetPlayerDamage(int value)
    {
        HUD.SetPlayerDamage(value);
    }

    public void ClickHandlerRocket()
    {
        if (SetValue != null)
        {
            SetValue("Rocket");
        }
    }

    /// <summary>
    /// Ignored while a window animation runs. It undoes what ClickHandlerPause hid, resumes music,
    /// returns to the Game state and plays the closing animation before sending "Resume".
    /// </summary>
    public void ClickHandlerResume()
    {
        if (animating)
        {
            return;
        }

        if (AreYouSureWindow.activeSelf)
            AreYouSureWindow.SetActive(false);

        HUD.TaskParent.SetActive(true);

        isPause = false;
        // Removes the back action that ClickHandlerPause registered.
        MANInputBackManager.Instance.DestroyLast(ClickHandlerResume);
        LogicHUDController.Instance.HUD.TutorialParent.SetActive(true);
        for (int i = 0; i < HUD.NitroButtonAnimatorEffect.Length; i++)
        {
            HUD.NitroButtonAnimatorEffect[i].gameObject.SetActive(true);
        }
        MusicManager.Resume();
        MusicManager.SetButtonMusic();

        pauseActive = false;
        MANGameManager.StateChange(MANGameManager.eStates.Game, true);

        Animator an = HUD.PauseObject.GetComponent<Animator>();
        StartCoroutine(AnimationPlayBack(an, "Resume"));

        if (SetValue != null)
        {
            SetValue("Resume");
        }
    }

    /// <summary>
    /// animating stays true until the chosen branch ends, which blocks Option and Resume clicks
    /// during the animation. All waits count unscaled time, so they still advance while the game is
    /// paused.
    /// </summary>
    private IEnumerator AnimationPlayBack(Animator an, string type)
    {
        animating = true;
        switch (type)
        {
            case "Resume":
                if (an.gameObject.activeSelf)
                {
                    an.SetTrigger("CloseWindow");
                    // Waits the closing state's length, then hides the pause window. If the window
                    // was already inactive, it is simply hidden.
                    for (float time = 0f; time < an.GetCurrentAnimatorStateInfo(0).length; time += Time.unscaledDeltaTime)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }

                HUD.PauseObject.SetActive(false);
                break;
            case "PauseShadow":
                an.SetTrigger("Subwindow");
                DateTime nowDate = DateTime.Now;
                TimeSpan disableTime = nowDate.TimeOfDay;
                TimeSpan targetTime = disableTime.Add(new TimeSpan(0, 0, 0, 0, (int)(an.GetCurrentAnimatorStateInfo(0).length * 1000)));
                // Once the transition has begun, the length is read from the next state, because
                // the current state is still the one being left.
                while (!an.IsInTransition(0))
                {
                    yield return new WaitForEndOfFrame();
                }
                AnimatorStateInfo tmpAnimState = an.GetNextAnimatorStateInfo(0);
                float maxTime = tmpAnimState.length;

                float currentTime = 0;
                while (currentTime < maxTime)
                {
                    currentTime += Time.unscaledDeltaTime;
                    yield return new WaitForEndOfFrame();
                }
                // Options are shown only after the pause window's animation finishes, then the
                // pause window is hidden.
                OptionWindow.SetActive(true);
                HUD.PauseObject.SetActive(false); ;
                break;
            case "OptionBackPause":
                // The same wait on the options window's own animator, ending with options hidden
                // and the pause window shown again.
                an.SetTrigger("OptionsBackOrSubwindow");
                float currentTimeBack = 0f;
                while (!an.IsInTransition(0))
                {
                    yield return new WaitForEndOfFrame();
                }
                AnimatorStateInfo tmpAnimStateBack = an.GetNextAnimatorStateInfo(0);
                float maxTimeBack = tmpAnimStateBack.length;

                while (currentTimeBack < maxTimeBack)
                {
                    currentTimeBack += Time.unscaledDeltaTime;
                    yield return new WaitForEndOfFrame();
                }
                OptionWindow.SetActive(false);
                Animator tmpan = HUD.PauseObject.GetComponent<Animator>();
                HUD.PauseObject.SetActive(true);
                {
                    DateTime nowDateBack = DateTime.Now;
                    TimeSpan disableTimeBack = nowDateBack.TimeOfDay;
                    targetTime = disableTimeBack.Add(new TimeSpan(0, 0, 0, 0, (int)(tmpan.GetCurrentAnimatorStateInfo(0).length * 1000) + 100));
                }
                break;
        }
        animating = false;
    }

    /// <summary>
    /// Clears the finish-window guard but sets PauseAndExit, so no results window appears after
    /// leaving, and sends "Exit".
    /// </summary>
    public void ClickHandlerExit()
    {
        blockFinichWindow = false;
        PauseAndExit = true;

        pauseActive = false;

        if (SetValue != null)
        {
            SetValue("Exit");
        }
    }

    public void ClickHandlerReset()
    {
        // Music stops and sound is muted before any reset path runs.
        MusicManager.StopAllMusic();
        AudioManager.instance.soundVolume = 0f;

        if (AreYouSureWindow.activeSelf)
        {
            AreYouSureWindow.SetActive(false);
        }
        pauseActive = false;

        PauseAndExit = true;
        blockFinichWindow = false;

        // From pause, the Reset button listener has already checked fuel before showing the
        // confirmation, so only the fuel animation plays before "Reset".
        if (isPause)
        {
            StartCoroutine(PlayRestartFuel());
        }
        else
        {
            int NeedFuel = DPGameConfig.GetNeedFuel(ProgressCokies.progressGame.choosenCar);

            MANGameManager.IsStaticPriceFuel(ConfigLoader.TaskRelations.Task(MANBaseManager.taskId).task, ref NeedFuel);

            // Outside pause, a shortage opens the shop and returns early, so "Reset" is only sent
            // when the shop closes.
            if (NeedFuel > ProgressCokies.progressGame.CountFuel)
            {
                OpenGameShop(() =>
                {
                    if (SetValue != null)
                    {
                        SetValue("Reset");
                    }
                }, true);
                return;
            }
            else
            {
                if (SetValue != null)
                {
                    SetValue("Reset");
                }
            }
        }

        MusicManager.SetButtonMusic();
    }

    /// <summary>
    /// Hides the frame around every booster slot.
    /// </summary>
    public void DisableBoosterParent()
    {
        for (int i = 0; i < HUD.Boosters.Length; i++)
            HUD.Boosters[i].transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Refused on the win screen and during revive. In BriefGame no back action is registered.
    /// Everything after the fuel colouring runs only for the first press, while pauseActive is
    /// false.
    /// </summary>
    public void ClickHandlerPause()
    {
        if (MANGameManager.CurrentState == MANGameManager.eStates.FinishWin || MANGameManager.CurrentState == MANGameManager.eStates.Revive) return;
        MusicManager.Pause();
        MusicManager.SetButtonMusic();
        isPause = true;
        if (!pauseActive && MANGameManager.CurrentState != MANGameManager.eStates.BriefGame)
        {
            MANInputBackManager.Instance.RegisterAction(ClickHandlerResume);
        }
        HUD.TutorialParent.SetActive(false);
        for (int i = 0; i < HUD.NitroButtonAnimatorEffect.Length; i++)
        {
            HUD.NitroButtonAnimatorEffect[i].gameObject.SetActive(false);
        }

        SCRTasksRelations.TaskItem taskItem = ConfigLoader.TaskRelations.Task(MANBaseManager.taskId);

        ProgressCokies.Levels.LevelsItem levelItem = ProgressCokies.levels.GetLevelByID(MANBaseManager.taskId);

        // Both arrays are keyed by the level's rewardBluePrint: only the entry at that index is
        // shown, and an index outside the array shows none.
        int indexChest = 0;
        for (indexChest = 0; indexChest < HUD.PauseChest.Length; indexChest++)
        {
            HUD.PauseChest[indexChest].SetActive(indexChest == levelItem.rewardBluePrint);
        }

        int indexDifficle = 0;
        for (indexDifficle = 0; indexDifficle < HUD.PauseDificle.Length; indexDifficle++)
        {
            HUD.PauseDificle[indexDifficle].SetActive(indexDifficle == levelItem.rewardBluePrint);
        }

        bool IsNeededfuel = MANGameManager.IsNeedFuel(taskItem.task);

        int NeedFuel = DPGameConfig.GetNeedFuel(ProgressCokies.progressGame.choosenCar);

        MANGameManager.IsStaticPriceFuel(taskItem.task, ref NeedFuel);

        // For example, a needed amount of 5 shows "-5", and a task that uses no fuel shows "0".
        HUD.TextCountFuel.text = IsNeededfuel ? string.Format("-{0}", NeedFuel) : "0";

        // If fuel is needed and the player has too little without infinite fuel, the Reset button
        // texts and the cost turn the no-fuel colour.
        if (IsNeededfuel && (ProgressCokies.progressGame.CountFuel < NeedFuel && !ProgressCokies.progressGame.InfinityFuel))
        {
            Text[] h = HUD.Reset.GetComponentsInChildren<Text>();
            if (h != null)
            {
                for (int i = 0; i < h.Length; i++)
                {
                    h[i].color = HUD.ColorNotFuel;
                }
            }
            HUD.TextCountFuel.color = HUD.ColorNotFuel;
        }

        if (!pauseActive)
        {
            MANGameManager.StateChange(MANGameManager.eStates.Pause, true);

            HUD.TaskParent.SetActive(false);

            pauseActive = true;
            HUD.PauseObject.SetActive(true);
            Animator an = HUD.PauseObject.GetComponent<Animator>();

            if (SetValue != null)
            {
                SetValue("Pause");
            }

            // A taskId of -1 means no task. For kill tasks, the HUD task panel is refreshed.
            if (MANBaseManager.taskId != -1)
            {
                if (taskItem.task == MANTaskManager.eTypeTask.KillEnemies || taskItem.task == MANTaskManager.eTypeTask.KillEnemiesByTime)
                {
                    HUD.OnChange(null);
                }
            }
        }
    }

    /// <summary>
    /// Waits a tenth of a second in unscaled time, then refreshes the task panel.
    /// </summary>
    private IEnumerator HUDOnChange()
    {
        float currentTime = 0;
        while (currentTime < 0.1f)
        {
            currentTime += Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
        }
        HUD.OnChange(null);
    }

    /// <summary>
    /// Back action and back button of the options window: returns to Pause and plays the
    /// options-to-pause animation.
    /// </summary>
    public void ClickHandlerBackInOption()
    {
        MANInputBackManager.Instance.DestroyLast(ClickHandlerBackInOption);
        MANGameManager.StateChange(MANGameManager.eStates.Pause, true);

        Animator an = OptionWindow.GetComponent<Animator>();
        StartCoroutine(AnimationPlayBack(an, "OptionBackPause"));
    }

    /// <summary>
    /// Booster slots are fixed by index: 0 health, 1 fuel, 2 rocket.
    /// </summary>
    public void ActiveTypeBoosterWindow(SCRBoosters.ETypeBossters type)
    {
        switch (type)
        {
            case SCRBoosters.ETypeBossters.hp:
                HUD.Boosters[0].SetActive(true);
                break;
            case SCRBoosters.ETypeBossters.fuel:
                HUD.Boosters[1].SetActive(true);
                break;
            case SCRBoosters.ETypeBossters.rocket:
                HUD.Boosters[2].SetActive(true);
                break;
        }
    }

    public void SetFamilyLost(Action callback)
    {
        StartCoroutine(ToGarage(callback));
    }

    /// <summary>
    /// Defers the callback by one frame; a null callback is skipped.
    /// </summary>
    private IEnumerator ToGarage(Action callback)
    {
        yield return new WaitForEndOfFrame();
        if (callback != null)
        {
            callback.Invoke();
        }
    }

    /// <summary>
    /// Shows or hides the whole HUD through the canvas group, and stops the spawn animator so it no
    /// longer drives the HUD.
    /// </summary>
    public void SetCanvasAlpha(int c)
    {
        HUD.groupHud.alpha = c;
        HUD.AnimationSpawn.enabled = false;
    }

    public void EnableSpawn()
    {
        HUD.AnimationSpawn.enabled = true;
        // WaitForSeconds counts scaled time, so the nitro effects appear later when time runs
        // slowly.
        StartCoroutine(StartNitroEffect());
    }

    private IEnumerator StartNitroEffect()
    {
        yield return new WaitForSeconds(1f);
        for (int i = 0; i < _enableParticleEffectNitro.Count; i++)
        {
            _enableParticleEffectNitro[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Shows the results only once per race and never after exit or reset. It hides the playing
    /// HUD, forces the HUD visible and passes whether the double-coins period is still running.
    /// </summary>
    public void SetFinishWindow(MANTaskManager.eTypeOver type, int countMoney, int countKills, float GameTime, bool WinOrLose, int ComboKills = 0, int countEnemy = 0)
    {
        if (!blockFinichWindow && !PauseAndExit)
        {
            blockFinichWindow = true;
            MANGameManager.StateChange(MANGameManager.eStates.FinishWin, true);
            DisableObjectHUD();
            ActiveFinishButton(false);

            if (HUD.groupHud.alpha != 1)
            {
                SetCanvasAlpha(1);
            }

            MusicManager.FinishStopMusic();
            brifWindows.NameParentWindow.gameObject.SetActive(false);
            HUD.FinishResult.gameObject.SetActive(true);

            HUD.FinishResult.Init(countKills, countMoney, GameTime, WinOrLose, ComboKills, type, countEnemy, ProgressCokies.progressGame.doubleCoins > DateTime.UtcNow);
        }
    }

    /// <summary>
    /// Coroutine form of the first steps of SetFinishWindow, waiting a frame before the state
    /// change and another after it.
    /// </summary>
    private IEnumerator FinishAnimation(MANTaskManager.eTypeOver type, int countMoney, int countKills, float GameTime, bool WinOrLose, int ComboKills = 0, int countEnemy = 0)
    {
        if (!blockFinichWindow && !PauseAndExit)
        {
            blockFinichWindow = true;
            yield return new WaitForEndOfFrame();

            MANGameManager.StateChange(MANGameManager.eStates.FinishWin, true);
            DisableObjectHUD();

            ActiveFinishButton(false);

            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Credits coins for the race. A finished win pays the money plus every reward: for example,
    /// 100+20+30+10+15 = 175, or 350 during double coins. Any other ending pays only the money,
    /// doubled in the same way.
    /// </summary>
    public void InitStatistik(MANTaskManager.eTypeOver type, bool isWin, int countMoney, int leftFuel, int leftRocket, int leftHealth, int rewardRocket, int rewardCombo, int rewardFuel, int rewardHealth)
    {
        if (type == MANTaskManager.eTypeOver.Finish && isWin == true)
        {
            int cashResult = countMoney + rewardRocket + rewardFuel + rewardHealth + rewardCombo;

            if (ProgressCokies.progressGame.doubleCoins > System.DateTime.UtcNow)
            {
                cashResult *= 2;
            }
            ProgressCokies.shop.SetMoney(cashResult, "Finish result", "Finish");
        }
        else
        {
            // Zeroing these here also makes the statistics window show no leftovers or rewards for
            // a loss.
            rewardHealth = rewardFuel = rewardRocket = leftHealth = leftRocket = leftFuel = 0;
            int cash = countMoney;
            if (ProgressCokies.progressGame.doubleCoins > System.DateTime.UtcNow)
            {
                cash *= 2;
            }
            ProgressCokies.shop.SetMoney(cash, "Finish result", "Lose");
        }
        HUD.FinishResult.InitFinishStatistik(countMoney, leftRocket, leftHealth, leftFuel, rewardRocket, rewardHealth, rewardFuel, rewardCombo);
    }

    /// <summary>
    /// Skips the text rebuild when the count is unchanged, since UpdatePlayerStats calls this every
    /// frame.
    /// </summary>
    public void SetCountRocket(int _newCount)
    {
        if (LastRockets == _newCount)
        {
            return;
        }

        LastRockets = _newCount;

        HUD.SetVisibleCountRocket("" + _newCount);
    }

    public void SetCountRocketFB(int _newCount)
    {
        HUD.SetVisibleCountFBRocket("" + _newCount);
    }

    public void SetPositionPlayerStat(Vector3 _newPosition)
    {
        HUD.SetPositionPlayerStat(_newPosition);
    }

    public void SetPositionFbPlayerStat(Vector3 _newPosition)
    {
        HUD.SetPoisitionFBPlayerStat(_newPosition);
    }

    /// <summary>
    /// The kill counter is flagged visible only while enemies remain.
    /// </summary>
    public void SetKills(int Remains)
    {
        HUD.SetKills(Remains, (Remains != 0 ? true : false));
    }

    public void SetCountKilsEnemy(int Remains)
    {
        HUD.SetCountKilsEnemy(Remains);
    }

    public void SetTaskInHUD()
    {
        // A boss task whose level has a blueprint reward shows the enum's default task in the HUD;
        // any other task shows itself.
        HUD.SetTaskBar((ConfigLoader.TaskRelations.Task(MANBaseManager.taskId).task == MANTaskManager.eTypeTask.KillBoss && ProgressCokies.levels.GetLevelByID(MANBaseManager.taskId).rewardBluePrint > 0) ? default(MANTaskManager.eTypeTask) : ConfigLoader.TaskRelations.Task(MANBaseManager.taskId).task);
    }

    /// <summary>
    /// Projects each tracked car to viewport space, scales by the canvas size and subtracts half of
    /// it to get a centre-based anchored position. For example, on a 1920x1080 canvas, viewport
    /// (0.75, 0.5) becomes (1440, 540) minus (960, 540), which is (480, 0).
    /// </summary>
    public void UpdateProgressPositions(Camera maincam)
    {
        Vector3 pos;
        Vector3 result;

        // The player's bar uses the local position of its transform, while enemy bars below use
        // world positions.
        pos = player.transform.localPosition + Vector3.up * HEIGHTPROGRESSBARS;
        result = maincam.WorldToViewportPoint(pos);
        result = Vector3.Scale(result, CanvasRect.sizeDelta);

        SetPositionPlayerStat(result - (Vector3)CanvasRect.sizeDelta / 2);

        for (int i = 0; i < progressItems.Count; i++)
        {
            if (progressItems[i].car.gameObject.activeSelf)
            {
                pos = progressItems[i].car.transform.position + Vector3.up * 1.8f;
                result = maincam.WorldToViewportPoint(progressItems[i].car.transform.position + Vector3.up * HEIGHTPROGRESSBARS);
                result = Vector3.Scale(result, CanvasRect.sizeDelta);


                if (progressItems[i].progressTransform == null)
                {
                    Debug.Log("ProgressItems null");
                }
                progressItems[i].RectPosition.anchoredPosition = result - (Vector3)CanvasRect.sizeDelta / 2;
                // z is zeroed so the projected depth does not push the bar off the canvas plane.
                progressItems[i].RectPosition.localPosition = new Vector3(progressItems[i].RectPosition.localPosition.x, progressItems[i].RectPosition.localPosition.y, 0);
            }
            else if (progressItems[i].IndexImage != -1)
            {
                imageHpEnemy[progressItems[i].IndexImage].Img.gameObject.SetActive(false);
            }
        }
        if (IsSupport)
        {
            pos = SupportCar.car.transform.localPosition + Vector3.up * HEIGHTPROGRESSBARS;
            result = maincam.WorldToViewportPoint(pos);
            result = Vector3.Scale(result, CanvasRect.sizeDelta);
            SetPositionFbPlayerStat(result - (Vector3)CanvasRect.sizeDelta / 2);

            // The support car's rocket count is only shown when RegisterSupport received its
            // controls.
            if (Issupportcar != null)
            {
                SetCountRocketFB(Issupportcar.Rockets);
            }
        }
    }


    /// <summary>
    /// Builds one more pooled enemy bar the same way InstanceHpBarEnamy does, for when every pooled
    /// bar is taken.
    /// </summary>
    private void AddNewImage()
    {
        Image tmpImg;
        if (HUD.HpEnemyBar == null)
        {
            tmpImg = Instantiate(HUD.HpBarImage);
        }
        else
        {
            GameObject tmpIstanti = Instantiate(HUD.HpEnemyBar.transform.parent.gameObject);
            tmpImg = tmpIstanti.GetComponent<Image>();
        }
        if (tmpImg == null) Debug.Log("tmpImg == null");
        tmpImg.transform.SetParent(HUD.ParentHpBar.transform);
        tmpImg.transform.localScale = new Vector3(1, 1, 1);
        tmpImg.gameObject.SetActive(false);
        imageHpEnemy.Add(new ImageHpEnemy(tmpImg, tmpImg.transform.GetChild(0).gameObject.GetComponent<Image>()));
    }

    public void DisableResetButton()
    {
        HUD.Reset.gameObject.SetActive(false);
    }

    /// <summary>
    /// Binds the support bar to a car, sizes its frame by the car's health and hides it when the
    /// car dies. With controls given, the support rocket counter is also shown.
    /// </summary>
    public void RegisterSupport(CONDamageActor car, CONPlayerControlls issupportcar = null)
    {
        SupportCar.car = car;
        IsSupport = true;

        SupportCar.progressTransform = HpBarSupport.Img.transform;
        car.onActorDead += DeadSupport;
        SupportCar.RectPosition = HpBarSupport.Img.GetComponent<RectTransform>();
        SetWidthProgressBar(car, SupportCar.RectPosition.parent as RectTransform);
        HpBarSupport.Img.gameObject.SetActive(true);

        if (issupportcar != null)
        {
            Issupportcar = issupportcar;
            HUD.CountRocketFb.transform.parent.gameObject.SetActive(true);
        }
    }

    private void DeadSupport()
    {
        HpBarSupport.Img.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sizes the player's hp bar frame by the car's health, which also sets widthPlayerHp.
    /// </summary>
    public void RegisterPlayerCar(CONDamageActor car)
    {
        RectTransform parentTransform = HUD.HpBarImage.transform.parent as RectTransform;
        SetWidthProgressBar(car, parentTransform);
    }

    /// <summary>
    /// Uses widthPlayerHp from the latest width call, so the player car should be registered just
    /// before this. For example, a width of 200 and coef 0.5 give 200 × 0.5 × 1.2 = 120.
    /// </summary>
    public void RegisterBoosterPlayerCar(float coef)
    {
        RectTransform parentTransform = HUD.BoosterImage.transform.parent as RectTransform;
        SetWidthProgressBoosterBar(coef, parentTransform);
    }

    /// <summary>
    /// Takes the first free pooled bar, or grows the pool by one, marks it appointed, sizes it by
    /// the car's health and adds the car to the tracked list.
    /// </summary>
    public void RegisterProgress(CONDamageActor car)
    {
        ProgressItemPos tmpPos = new ProgressItemPos();
        tmpPos.car = car;
        bool create = false;

        int indexImage = imageHpEnemy.FindIndex(w => !w.appointed);
        if (indexImage != -1)
        {
            imageHpEnemy[indexImage].appointed = true;
            tmpPos.progressTransform = imageHpEnemy[indexImage].Img.transform;
            tmpPos.RectPosition = imageHpEnemy[indexImage].Img.GetComponent<RectTransform>();
            tmpPos.IndexImage = indexImage;
            imageHpEnemy[indexImage].Img.gameObject.SetActive(true);
        }
        if (indexImage == -1)
        {
            AddNewImage();
            imageHpEnemy[imageHpEnemy.Count - 1].appointed = true;
            tmpPos.progressTransform = imageHpEnemy[imageHpEnemy.Count - 1].Img.transform;
            tmpPos.RectPosition = imageHpEnemy[imageHpEnemy.Count - 1].Img.GetComponent<RectTransform>();
            tmpPos.IndexImage = imageHpEnemy.Count - 1;
            imageHpEnemy[imageHpEnemy.Count - 1].Img.gameObject.SetActive(true);
        }

        // Unlike the player and support bars, the width is set on the bar image itself rather than
        // on its parent.
        SetWidthProgressBar(car, tmpPos.progressTransform as RectTransform);

        progressItems.Add(tmpPos);
    }

    /// <summary>
    /// Отключает все объекты GUI
    /// </summary>
    private void DisableObjectHUD()
    {
        // Besides the control layouts and bars, this also closes the options and revive windows
        // and hides the tutorial arrow through SetVisibleTuttorial.
        TypeControlsOne.SetActive(false);
        TypeControlsTwo.SetActive(false);
        HUD.ComboKills.gameObject.SetActive(false);
        HUD.TaskParent.gameObject.SetActive(false);
        HUD.CountRockets.gameObject.SetActive(false);
        HUD.DeathMatchTimer.gameObject.SetActive(false);
        HUD.FuelImage.transform.parent.gameObject.transform.parent.gameObject.SetActive(false);
        HUD.ParentHpBar.gameObject.SetActive(false);
        HUD.ProgressBar.gameObject.SetActive(false);
        HUD.Pause.gameObject.SetActive(false);
        OptionWindow.gameObject.SetActive(false);
        revive.gameObject.SetActive(false);
        for (int i = 0; i < HUD.ListAnimation.Count; i++) HUD.ListAnimation[i].gameObject.SetActive(false);
        HUD.HpBarImage.gameObject.SetActive(false);
        if (AnimButtonPause != null) AnimButtonPause.gameObject.SetActive(false);
        if (HUD.PauseObject.activeSelf) HUD.PauseObject.SetActive(false);
        HUD.VisibleTimer.gameObject.SetActive(false);
        HUD.AnimatorTimer.gameObject.SetActive(false);
        HUD.AnimationKills.gameObject.SetActive(false);
        SetVisibleTuttorial(false, ELLETECTutorial.eTypeTutorialTip.Acceleration);
        HUD.SkipCinematics.gameObject.SetActive(false);
    }

    public bool ActiveSkipCinematic
    {
        get { return HUD.SkipCinematics.gameObject.activeSelf; }
        // Setting is skipped when no skip button is assigned.
        set { if (HUD.SkipCinematics != null) HUD.SkipCinematics.gameObject.SetActive(value); }
    }

    /// <summary>
    /// Each call adds one more listener; earlier ones stay, so every registered action runs on a
    /// click. A null action does nothing.
    /// </summary>
    public void SkipCinimatic(Action action)
    {
        if (HUD.SkipCinematics != null)
        {
            HUD.SkipCinematics.onClick.AddListener(() =>
            {
                if (action != null)
                    action();
            });
        }
    }

    /// <summary>
    /// Does nothing for a null actor. Otherwise it shows the boss bar at full health with the given
    /// portrait.
    /// </summary>
    public void CreateBossPbr(int bossOrder, CONDamageActor actor)
    {
        if (actor == null)
            return;
        bossHpBar.SetPbr(true);
        bossHpBar.SetPortrait(bossOrder);
        bossHpBar.ProgressHealth(1f);
        bossHpBar.actor = actor;
    }

    public void SetTheftAutoPosition(float value)
    {
        HUD.TheftAuto.value = value;
    }

    public void ShowTheftAuto(bool show)
    {
        HUD.TheftAuto.gameObject.SetActive(show);
    }

    /// <summary>
    /// Reuses the first scrollbar in enemiesScrolls that is not active, or clones HUD.EnemyPosition
    /// under the same parent with the same scale, then shows it at pos.
    /// </summary>
    public void SetEnemyProgress(float pos)
    {
        Scrollbar bar = enemiesScrolls.Find(w => !w.isActiveAndEnabled);

        if (bar == null)
        {
            bar = Instantiate(HUD.EnemyPosition, HUD.EnemyPosition.transform.parent);
            bar.transform.localScale = HUD.EnemyPosition.transform.localScale;
            enemiesScrolls.Add(bar);
        }

        bar.gameObject.SetActive(true);
        bar.value = pos;
    }

    /// <summary>
    /// Refreshes the player widgets, then every enemy bar and the support bar, from current health.
    /// </summary>
    private void Update()
    {
        UpdatePlayerStats();
        for (int i = 0; i < progressItems.Count; i++)
        {
            if (progressItems[i].IndexImage != -1)
            {
                // The 0.85 exponent makes enemy bars read fuller than health: half health fills
                // about 0.555.
                imageHpEnemy[progressItems[i].IndexImage].ChildImg.fillAmount = Mathf.Pow(progressItems[i].car.Health / progressItems[i].car.health, 0.85f);
            }
        }

        if (IsSupport)
        {
            _supportHp = SupportCar.car.Health / SupportCar.car.health;

            // At zero health the support fill keeps its last value; DeadSupport hides the bar when
            // the car dies.
            if (_supportHp != 0)
            {
                HpBarSupport.ChildImg.fillAmount = SupportCar.car.Health / SupportCar.car.health;
            }
        }
    }

    /// <summary>
    /// Set by ClickHandlerPause and cleared by ClickHandlerResume; ClickHandlerReset uses it to
    /// choose its path.
    /// </summary>
    bool isPause;

    /// <summary>
    /// Shows or hides the weapon change indicator, whose animator ChangeWeapon drives.
    /// </summary>
    public void ShowChangeWeapon(bool value)
    {
        HUD.ChangeWeapon.gameObject.SetActive(value);
    }

    public void ChangeWeapon(bool isRight)
    {
        HUD.ChangeWeapon.SetBool("right", isRight);
    }

    /// <summary>
    /// Stores the callback that the revive window calls with its result, then opens it.
    /// </summary>
    public void OpenRevive(Action<bool> reviveAction)
    {
        revive.closeRevive = reviveAction;
        revive.SetRevive(10, 5f);
    }

    /// <summary>
    /// Back-button action for revive: closes it with false and removes its own registration.
    /// </summary>
    public void BackClickInput()
    {
        revive.Close(false);
        MANInputBackManager.Instance.DestroyLast(BackClickInput);
    }

    /// <summary>
    /// Converts the player's current values into 0-to-1 ratios for the HUD bars. Booster fuel is
    /// divided by the same startCapacity as main fuel, so both bars share one scale.
    /// </summary>
    private void UpdatePlayerStats()
    {
        if (player == null)
            return;

        SetCountRocket(player.Rockets);

        fuelvalue = ((float)player.benzineCapacity / player.startCapacity);
        SetFuelBar(fuelvalue);

        SetBoosterHpBar((float)player.boosterHp / player.startHpBoost);
        float bfuelPercents = (float)player.boosterFuel / player.startCapacity;
        SetBoosterFuelBar(bfuelPercents);
        SetHpBar(player.Health / player.health);
    }

    public void ComboKillsVisibleEffect(int value)
    {
        HUD.SetVisibleComboKills(value);
    }

    private void SetWidthProgressBar(CONDamageActor damage, RectTransform transform)
    {
        // Maps MaxHealth into the 0-to-1 range between MINHP and MAXHP, clamped at both ends. For
        // example, 10225 gives t = 9775 / 19550 = 0.5, so the width is 0.44 + 0.5 × 2.56 = 1.72
        // times defaultWidth.
        float t = Mathf.Clamp01((damage.MaxHealth - MINHP) / (MAXHP - MINHP));
        float width = widthPlayerHp = Mathf.Lerp(defaultWidth * MINPROGRESBARCOOF, defaultWidth * MAXPROGRESBARCOOF, t);
        transform.sizeDelta = new Vector2(width, transform.sizeDelta.y);
    }

    private void SetWidthProgressBoosterBar(float coef, RectTransform transform)
    {
        float width = widthPlayerHp * coef * MULTIPLAYBOOSTERBAR;
        transform.sizeDelta = new Vector2(width, transform.sizeDelta.y);
    }

    /// <summary>
    /// Links a tracked car to its bar transform and to the index of its image in the pool.
    /// </summary>
    public class ProgressItemPos
    {
        public CONDamageActor car;
        public Transform progressTransform;
        public RectTransform RectPosition;
        public int IndexImage;
    }

    /// <summary>
    /// Pooled bar: the frame image that gets positioned, the child fill image and whether a car
    /// owns it.
    /// </summary>
    public class ImageHpEnemy
    {
        public Image Img;
        public Image ChildImg;
        public bool appointed;

        public ImageHpEnemy(Image img, Image child)
        {
            Img = img;
            ChildImg = child;
            appointed = false;
        }
    }
}
