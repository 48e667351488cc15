/*
 * Runs the garage screen's UI and passes player input on to a GUIGarageModel. Init fills a
 * key-to-item map for the four stats (Damage, Armor, Speed, Fuel) and wires buttons, info slots,
 * buy panels and the car scroller to model calls or to this class's events. The model then pushes
 * state back through the Set* methods. Many methods choose between a regular and a tutorial copy
 * of the same widgets from the static GUIGarageModel.ShowTutorial value, which must not change
 * between related calls. Bar animations run as coroutines held in fields, so a new request stops
 * the one already running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GUIGarageView : MonoBehaviour
{ 
    /// <summary>
    /// Shared signature for the three events; the argument is the key string of the stat or info
    /// slot that raised it.
    /// </summary>
    public delegate void OnButtonEvent(string key);

    /// <summary>
    /// Raised by UpgradeClicked with the stat key, whether the press came from a regular stat
    /// button or from the tutorial Armor button.
    /// </summary>
    public event OnButtonEvent upgradeButton;
    public event OnButtonEvent setButton;
    /// <summary>
    /// Raised through OnBoostButton when any regular or tutorial info slot reports a boost press.
    /// </summary>
    public event OnButtonEvent boostButton;
    
    [Header("Buttons")]
    public Button previewButton;

    [Header("GameObject")]
    public GameObject progresses;
    
    public GameObject NameCars;
    public GameObject FamilyPortrateParent;
    public GameObject TapToContinueParent;
    public GameObject[] ChildsUpgrades;
    public GameObject SwipeObject;

    [SerializeField]
    private GameObject _upgrades;
    public GameObject UpgradeTutorials;
    public GameObject TutorialArrow;

    [Header("Scrits")]
    public GUIGarageModel model;
    public GUIGarageBayPrem premWindow;
    public BluePrintSection[] blueprint;

    /// <summary>
    /// Info slots for timed upgrades in normal play; a slot counts as taken while its Activated
    /// flag is true, and FindByKeyInfo and FreeItemInfo search by that flag.
    /// </summary>
    [SerializeField]
    private GUIGarageBuyInfo[] infos;
    /// <summary>
    /// Tutorial copies of the info slots, used instead of infos whenever ShowTutorial is
    /// upgradeCar.
    /// </summary>
    [SerializeField]
    private GUIGarageBuyInfo[] infosTutorial;
    [SerializeField]
    private GUIGarageCarSelect _garageSelect;
    [SerializeField]
    private GUIGarageBuyPanel _buyPanel;
    [SerializeField]
    private GUIGarageBuyPanelNew _buyPanelNew;
    [SerializeField]
    private GUIGarageBuyPanel _buyPanelTutorial;
    [SerializeField]
    private GUIGarageBuyPanelNew _buyPanelTutorialNew;

    
    public GUISkipBossCar SkipBossCar;
    public GUIGarageStar Stars;
    public GUIDialogueController dialogue;
    

    public GUIRateUs rateusWindow;

    /// <summary>
    /// True from the moment SetBluePrintProgress lays out a blueprint card until one frame later,
    /// when it is cleared again.
    /// </summary>
    public bool BlockAnim = false;

    public GUIDataTutorial tutorialData;

    [Header("Others")]
    [SerializeField]
    private ParticleSystem _system;
    [SerializeField]
    private CanvasGroup canvasUpgrades;
    public CanvasGroup alphaPortrate;
    public CanvasGroup alphaTutorial;
    public ParticleSystem _upgParticle;

    [Header("Upgrade item")]
    [SerializeField]
    private Text fuelCost;
    [SerializeField]
    private GarageUpgradeItem _damageUpgrade;
    [SerializeField]
    private GarageUpgradeItem _armorUpgrade;
    [SerializeField]
    private GarageUpgradeItem _speedUpgrade;
    [SerializeField]
    private GarageUpgradeItem _fuelUpgrade;

    [Header("Animator")]
    public Animator FamilyPortrate;
    public Animator _animatorTutorial;
    public Animator _showPreviewAnimationButton;

    [Header("New BluePrint")]
    public Image[] CarsCard;
    public Button constructBtn;
    public Button BuyBtn;
    public Button buildBtn;
    public Button shopBluePrint;
    public Button payAndConstruct;
    public Image Bar;
    public Image TimerBar;
    public Text BarText;
    public Text CounterText;
    public Text PriceText;
    public Text PriceConstruct;
    public GameObject ParentBl;
    public GameObject ParentBar;
    public GameObject ParentPayAndConstruct;
    public GameObject SimpleCard;
    public GameObject GoldCard;
    public GameObject PlusObject;
    public GameObject TimerConstruct;
    public GameObject[] CarNames;

    /// <summary>
    /// Maps the stat keys "Damage", "Armor", "Speed" and "Fuel" to their widget groups; every keyed
    /// lookup below throws if Init has not filled it yet.
    /// </summary>
    Dictionary<string, GarageUpgradeItem> upItems = new Dictionary<string, GarageUpgradeItem>();

    public void Init(GUIGarageModel.CarLoad[] cars)
    {
        // Dictionary.Add throws on a duplicate key, so Init may run only once per instance.
        upItems.Add("Damage", _damageUpgrade);
        upItems.Add("Armor", _armorUpgrade);
        upItems.Add("Speed", _speedUpgrade);
        upItems.Add("Fuel", _fuelUpgrade);
        foreach (var k in upItems.Keys)
        {
            // Each lambda captures its own copy of the key, so every button reports its own stat.
            var localKey = k;
            upItems[k].button.onClick.AddListener(() =>
            {
                UpgradeClicked(localKey);
            });
            // The tutorial button is wired only for Armor, and only if the upgradeCar tutorial is
            // active at the moment Init runs; turning the tutorial on later leaves it unwired.
            if(GUIGarageModel.ShowTutorial == GUIDataTutorial.eTypeTurorial.upgradeCar && k == "Armor")
            {
                upItems[k].buttonTutorial.onClick.AddListener(() =>
                {
                    UpgradeClicked(localKey);
                });
            }
        }

        foreach (var k in infos)
        {
            k.OnSetPressed += OnSetUpgrade;
            k.OnBoostPressed += OnBoostButton;
            // All info slots start hidden and are shown later by SetAllNewStatistics or SetBought.
            k.gameObject.SetActive(false);
        }

        foreach (var k in infosTutorial)
        {
            k.OnSetPressed += OnSetUpgrade;
            k.OnBoostPressed += OnBoostButton;
            k.gameObject.SetActive(false);
        }

        // The car selector must be initialised before the loop below, because SkinnerCars reads
        // its carSkinners list.
        _garageSelect.Init(cars);

        try
        {
            // Cars past the end of the saved shop list are skipped. If SkinnerCars is shorter than
            // cars or a child has no Animator, the exception ends the loop and the remaining cars
            // keep their current animator state.
            for (int f = 0; f < cars.Length; f++)
            {
                if (f < ProgressCokies.shop.cars.Length)
                {
                    if (!ProgressCokies.shop.cars[f].bought)
                    {
                        // The Animator on child index 1 of each car runs only for cars already
                        // bought.
                        SkinnerCars[f].transform.GetChild(1).GetComponent<Animator>().enabled = false;
                    }
                    else
                    {
                        SkinnerCars[f].transform.GetChild(1).GetComponent<Animator>().enabled = true;
                    }
                }
            }
        }
        catch(Exception)
        {

        }

        // Every scroll to another car goes through Changed, which hides the construct controls and
        // tells the model.
        _garageSelect.scrollSnap.OnChange += Changed;

        _buyPanelNew.OnBuy += OnBought;
        _buyPanelTutorialNew.OnBuy += OnBought;

        // Closing the regular buy panel notifies the model and restores the upgrade panel's alpha,
        // which SetBuyStatistics had set to 0.
        _buyPanelNew.onClose += model.ClosedBuy;
        _buyPanelNew.onClose += SetAlphaUpgradeStats;

        // The tutorial panel's close notifies only the model; its alpha is restored by
        // HideBuyStatistics.
        _buyPanelTutorialNew.onClose += model.ClosedBuy;

        constructBtn.onClick.AddListener(()=> {
            // Passes null to the model's blueprint check.
            model.BluePrintCheck(null);
        });

        BuyBtn.onClick.AddListener(()=> {
            model.BoostBuildTime();
        });

        payAndConstruct.onClick.AddListener(() => {
            // Hands the pay-and-construct press to the model without arguments.
            model.PayAndOpenCarMotherFucker();
        });

        buildBtn.onClick.AddListener(()=> {
            model.SetCarBought(null);
        });

        previewButton.onClick.AddListener(()=> {
            model.PreviewModeChange(true);
        });

        shopBluePrint.onClick.AddListener(OpenBluePrintShop);

    }

    /// <summary>
    /// Opens the shop on the blueprint offer for the current car. It does nothing while any
    /// tutorial is active or when the car already has enough blueprints.
    /// </summary>
    void OpenBluePrintShop()
    {
        int idx = GUIGarageModel.currentCar;
        if (GUIGarageModel.ShowTutorial != GUIDataTutorial.eTypeTurorial.Nothing)
        {
            return;
        }

        // Example: a car with BluePrint 10 and CountBluePrint 10 returns here, so no shop opens.
        if (ProgressCokies.shop.cars[idx].BluePrint >= ConfigLoader.CarUpgrade.Cars[idx].CountBluePrint)
        {
            return;
        }

        // Indexes 1 to 4 map to BlueCar2 to BlueCar5, so index 3 gives BlueCar4; any other index
        // keeps the BlueCar2 default.
        SCRShopMagazine.eTypeShopBuy item = SCRShopMagazine.eTypeShopBuy.BlueCar2;
        switch (idx)
        {
            case 1:
                item = SCRShopMagazine.eTypeShopBuy.BlueCar2;
                break;
            case 2:
                item = SCRShopMagazine.eTypeShopBuy.BlueCar3;
                break;
            case 3:
                item = SCRShopMagazine.eTypeShopBuy.BlueCar4;
                break;
            case 4:
                item = SCRShopMagazine.eTypeShopBuy.BlueCar5;
                break;
        }

        GUIUpperPanel.Instance.OpenWindowShop(GUIShopPanel.eTypePanel.CarsBluePrints, 1, item);
    }

    public void SetFuelCost(int cost)
    {
        fuelCost.text = cost.ToString();
    }

    public void GoToCar(int car)
    {
        _garageSelect.scrollSnap.SetPositionImmediate(car);
    }

    public void SetAlphaUpgradeStats()
    {
        canvasUpgrades.alpha = 1;
    }

    /// <summary>
    /// Shows or hides one car model. On showing it, plusPosition is added to the current local y,
    /// so repeated calls with a non-zero value add up. An index past the list is ignored.
    /// </summary>
    public void ActiveCarInGarage(int index, bool state, float plusPosition = 0)
    {
        if(index < _garageSelect.carSkinners.Count)
        {
            _garageSelect.carSkinners[index].gameObject.SetActive(state);
            if (state)
            {
                _garageSelect.carSkinners[index].gameObject.transform.localPosition = new Vector3(_garageSelect.carSkinners[index].gameObject.transform.localPosition.x, 
                    _garageSelect.carSkinners[index].gameObject.transform.localPosition.y + plusPosition, _garageSelect.carSkinners[index].gameObject.transform.localPosition.z);
            }
        }
    }

    /// <summary>
    /// Forwards the buy panels' OnBuy arguments to the model unchanged.
    /// </summary>
    void OnBought(int needB, int currentB, int current, string key, string name)
    {
        model.Bought(needB, currentB, current, key, name);
    }

    void OnBoostButton(string key)
    {
        if(boostButton != null)
        {
            boostButton(key);
        }
    }

    /// <summary>
    /// Writes each stat's text as "value/max", for example 3 and 10 give "3/10".
    /// </summary>
    public void SetTextProgress(float damage, float maxDamage, float armor, float maxArmor, float speed, float maxSpeed, float fuel, float maxFuel)
    {
        upItems["Damage"].progressText.text = string.Format("{0}/{1}", damage, maxDamage);
        upItems["Armor"].progressText.text = string.Format("{0}/{1}", armor, maxArmor);
        upItems["Speed"].progressText.text = string.Format("{0}/{1}", speed, maxSpeed);
        upItems["Fuel"].progressText.text = string.Format("{0}/{1}", fuel, maxFuel);
    }

    /// <summary>
    /// The running fill-bar animation, kept so a new SetProgress call can stop it before starting
    /// another.
    /// </summary>
    IEnumerator progressBarRoutine;

    public void SetProgress(float damage, float armor, float speed, float fuel, float time)
    {
        // A time of 0 sets the fills at once; any other value animates over that many seconds.
        if(time == 0)
        {
            upItems["Damage"].progressBar.fillAmount = damage;
            upItems["Armor"].progressBar.fillAmount = armor;
            upItems["Speed"].progressBar.fillAmount = speed;
            upItems["Fuel"].progressBar.fillAmount = fuel;
        }
        else
        {
            // Stopping the old routine keeps two coroutines from writing the same bars at once.
            if (progressBarRoutine != null)
            {
                StopCoroutine(progressBarRoutine);
            }
            progressBarRoutine = ProgressTime(damage, armor, speed, fuel, time);
            StartCoroutine(progressBarRoutine);
        }
    }

    /// <summary>
    /// The running border-slider animation, kept for the same reason as progressBarRoutine.
    /// </summary>
    IEnumerator progressBarGetRoutine;

    public void SetBordersProgress(float damage, float armor, float speed, float fuel, float time)
    {
        if (time == 0)
        {
            upItems["Damage"].border.value = damage;
            upItems["Armor"].border.value = armor;
            upItems["Speed"].border.value = speed;
            upItems["Fuel"].border.value = fuel;
        }
        else
        {
            if (progressBarGetRoutine != null)
            {
                StopCoroutine(progressBarGetRoutine);
            }
            progressBarGetRoutine = ProgressBorderTime(damage, armor, speed, fuel, time);
            StartCoroutine(progressBarGetRoutine);
        }
    }

    /// <summary>
    /// Shows the preview bar only for the given key and hides the other three. An unknown key hides
    /// all four and sets nothing.
    /// </summary>
    public void SetProgressGet(string key, float value)
    {
        foreach (var k in upItems.Keys)
        {
            upItems[k].progressGet.gameObject.SetActive(key == k);
        }

        if (upItems.ContainsKey(key))
        {
            upItems[key].progressGet.fillAmount = value;
        }
    }

    /// <summary>
    /// Unlike SetProgressGet, this leaves the other keys' preview bars as they are.
    /// </summary>
    public void SetModeProgressGet(string key, float value)
    {
        if (upItems.ContainsKey(key))
        {
            upItems[key].progressGet.gameObject.SetActive(true);
            upItems[key].progressGet.fillAmount = value;
        }
    }

    public void ClearProgressSet()
    {
        foreach (var k in upItems.Keys)
        {
            upItems[k].progressGet.gameObject.SetActive(false);
        }
    }

    public void SetTutorialArrowBack()
    {
        TutorialArrow.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Each frame moves every slider part of the way from its current value toward the target,
    /// using the elapsed share of time as the step. Mathf.Lerp clamps that share to 1, so the last
    /// frame lands exactly on the target.
    /// </summary>
    IEnumerator ProgressBorderTime(float damage, float armor, float speed, float fuel, float time)
    {
        float currentTime = 0;
        while(currentTime < time)
        {
            currentTime += Time.deltaTime;
            // Example: with time 0.5 s and the first frame 0.1 s, the step is 0.2, so a slider at
            // 0 heading for 1 moves to 0.2; the next frame moves 40% of the gap that remains.
            upItems["Damage"].border.value = Mathf.Lerp(upItems["Damage"].border.value, damage, currentTime / time);
            upItems["Armor"].border.value = Mathf.Lerp(upItems["Armor"].border.value, armor, currentTime / time);
            upItems["Speed"].border.value = Mathf.Lerp(upItems["Speed"].border.value, speed, currentTime / time);
            upItems["Fuel"].border.value = Mathf.Lerp(upItems["Fuel"].border.value, fuel, currentTime / time);
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Same stepping as ProgressBorderTime, applied to the fill images instead of the sliders.
    /// </summary>
    IEnumerator ProgressTime(float damage, float armor, float speed, float fuel, float time)
    {
        float currentTime = 0;
        while (currentTime < time)
        {
            currentTime += Time.deltaTime;
            upItems["Damage"].progressBar.fillAmount = Mathf.Lerp(upItems["Damage"].progressBar.fillAmount, damage, currentTime / time);
            upItems["Armor"].progressBar.fillAmount = Mathf.Lerp(upItems["Armor"].progressBar.fillAmount, armor, currentTime / time);
            upItems["Speed"].progressBar.fillAmount = Mathf.Lerp(upItems["Speed"].progressBar.fillAmount, speed, currentTime / time);
            upItems["Fuel"].progressBar.fillAmount = Mathf.Lerp(upItems["Fuel"].progressBar.fillAmount, fuel, currentTime / time);
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Blends the particle start colour to c over 0.2 seconds.
    /// </summary>
    IEnumerator ColorParticle(Color c)
    {
        Color oldColor = _system.startColor;
        // The old alpha is kept, so only the hue changes.
        c.a = oldColor.a;
        float time = 0;
        float maxTime = 0.2f;
        while(time < maxTime)
        {
            time += Time.deltaTime;
            _system.startColor = Color.Lerp(oldColor, c, time / maxTime);
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Construction-in-progress layout: hides the blueprint bar and the construct and pay controls,
    /// and shows the timer, its bar and the speed-up button.
    /// </summary>
    public void SetBuilding()
    {
        Bar.gameObject.SetActive(false);
        constructBtn.gameObject.SetActive(false);
        payAndConstruct.gameObject.SetActive(false);
        PlusObject.SetActive(false);
        TimerConstruct.SetActive(true);
        ParentPayAndConstruct.SetActive(false);
        TimerBar.gameObject.SetActive(true);
        BuyBtn.gameObject.SetActive(true);
    }

    /// <summary>
    /// Construction-finished layout: only the build button is left to press.
    /// </summary>
    public void SetReadyToBuild()
    {
        BuyBtn.gameObject.SetActive(false);
        payAndConstruct.gameObject.SetActive(false);
        ParentPayAndConstruct.SetActive(false);
        buildBtn.gameObject.SetActive(true);
    }

    /// <summary>
    /// Layout for paying to construct: hides boost and build and shows the pay controls.
    /// </summary>
    public void PayAndBuild()
    {
        BuyBtn.gameObject.SetActive(false);
        buildBtn.gameObject.SetActive(false);
        payAndConstruct.gameObject.SetActive(true);
        ParentPayAndConstruct.gameObject.SetActive(true);
    }

    /// <summary>
    /// A remaining time of 0 hides the bar's parent; the fill is written either way.
    /// </summary>
    public void SetBuildTime(float time, float progress, float currentCost)
    {
        PriceText.text = currentCost.ToString();
        BarText.text = Helpers.TimeToString(time);
        if(time == 0)
        {
            if(ParentBar.activeSelf)
            ParentBar.SetActive(false);
        }
        TimerBar.fillAmount = progress;
    }

    /// <summary>
    /// Coroutine that lays out the blueprint card for a car. The button states are reset first, and
    /// the card details follow only when show is true and carIndex is above 0, so car 0 never gets
    /// a card.
    /// </summary>
    public IEnumerator SetBluePrintProgress(bool show, int carIndex, int blueprints, int showBlueprint, bool showBuyBtn, bool showUpgrades = true, bool payAndBuild = false)
    {
        // The construct button and the pay controls are exclusive: payAndBuild true shows the pay
        // group and hides construct.
        constructBtn.gameObject.SetActive(showBuyBtn && !payAndBuild);
        ParentPayAndConstruct.SetActive(payAndBuild);
        payAndConstruct.gameObject.SetActive(payAndBuild);
        PriceConstruct.gameObject.SetActive(payAndBuild);

        Bar.gameObject.SetActive(true);
        ParentBar.SetActive(true);
        BuyBtn.gameObject.SetActive(false);
        buildBtn.gameObject.SetActive(false);
        TimerBar.gameObject.SetActive(false);
        ParentBl.SetActive(show);
        _showPreviewAnimationButton.SetBool("show_glow", show);
        // With showUpgrades the stat panel is the inverse of the blueprint panel; otherwise its
        // state is left alone.
        if (showUpgrades)
        {
            _upgrades.SetActive(!show);
        }

        
        if (show && carIndex > 0)
        {
            BlockAnim = true;
            SimpleCard.gameObject.SetActive(true);
            for (int i = 0; i < CarsCard.Length; i++)
            {
                // Cards and names are indexed from car 1, so carIndex 2 shows CarsCard[1] and
                // CarNames[1]. CarNames must be at least as long as CarsCard.
                CarsCard[i].gameObject.SetActive(i == carIndex - 1);
                CarNames[i].gameObject.SetActive(i == carIndex - 1);
            }
            int needBl = ConfigLoader.CarUpgrade.Cars[carIndex].CountBluePrint;
            CounterText.text = string.Format("{0}", blueprints);
            // A finished build that is still flagged building hides the progress bar.
            if(ProgressCokies.shop.cars[carIndex].constructTime <= DateTime.UtcNow && ProgressCokies.shop.cars[carIndex].building)
            {
                ParentBar.SetActive(false);
            }
            TimerConstruct.SetActive(ProgressCokies.shop.cars[carIndex].building);
            BarText.text = string.Format("{0}/{1}", blueprints, needBl);
            PriceConstruct.text = string.Format("{0}", ConfigLoader.CarUpgrade.Cars[carIndex].PriceConstuct);
            // The plus button appears only when blueprints are still missing, the car is not
            // special and it is not being built.
            PlusObject.SetActive(blueprints < needBl && !ProgressCokies.shop.cars[carIndex].isSpecialCar && !ProgressCokies.shop.cars[carIndex].building);
            // Example: 3 of 10 blueprints fills the bar to 0.3.
            Bar.fillAmount = (float)blueprints / (float)needBl;
            bool isSpecialCar = ConfigLoader.CarUpgrade.Cars[carIndex].CarIsBoss && !ProgressCokies.shop.cars[carIndex].building;
            
            BuyBtn.gameObject.SetActive(false);

            // Waits one frame before clearing the car's blueprint display counters and BlockAnim.
            yield return new WaitForEndOfFrame();
            ProgressCokies.shop.cars[carIndex].bluePrintShow = 0;
            ProgressCokies.shop.cars[carIndex].showPrint = 0;
            BlockAnim = false;
        }
    }

    public bool ActiveUpgrades
    {
        get
        {
            return _upgrades.activeSelf;
        }
        set
        {
            _upgrades.SetActive(value);
        }
    }

    /// <summary>
    /// Scroll-snap change handler: hides the construct and pay controls before the model redraws
    /// for the new car index.
    /// </summary>
    void Changed(int obj)
    {
        constructBtn.gameObject.SetActive(false);
        ParentPayAndConstruct.gameObject.SetActive(false);
        model.ChangedCar(obj, true);
    }

    void OnSetUpgrade(string key)
    {
        model.UpgradeSet(key);
    }

    public void SetToAllParameters(int damage, int armor, int speed, int fuel)
    {
        upItems["Damage"].bricks.CurrentUpgrade = damage;
        upItems["Armor"].bricks.CurrentUpgrade = armor;
        upItems["Speed"].bricks.CurrentUpgrade = speed;
        upItems["Fuel"].bricks.CurrentUpgrade = fuel;

        // Tutorial bricks are kept in step only while the upgradeCar tutorial is active.
        if (GUIGarageModel.ShowTutorial == GUIDataTutorial.eTypeTurorial.upgradeCar)
        {
            upItems["Damage"].bricksTutorial.CurrentUpgrade = damage;
            upItems["Armor"].bricksTutorial.CurrentUpgrade = armor;
            upItems["Speed"].bricksTutorial.CurrentUpgrade = speed;
            upItems["Fuel"].bricksTutorial.CurrentUpgrade = fuel;
        }
    }

    public void UpgradePanel(string key, int upg)
    {
        // Throws for a key not in upItems.
        upItems[key].bricks.Upgrades(upg);    
    }

    public void UpgradeClicked(string key)
    {
        if (upgradeButton != null)
        {
            upgradeButton(key);
        }
        // In the upgrade tutorial every upgrade click also moves the tutorial dialogue on one
        // step, after the event has been raised.
        if(GUIGarageModel.ShowTutorial == GUIDataTutorial.eTypeTurorial.upgradeCar)
        {
            tutorialData.dialog.NextStep();
        }

    }

    /// <summary>
    /// Opens the buy window for a stat and hides the stat panel by setting its alpha to 0. The prev
    /// and texture parameters are not read here.
    /// </summary>
    public void SetBuyStatistics(string key, string prev, float time, int countBlue, int currentMoney, JSONBundle[] bundles, Texture texture)
    {
        canvasUpgrades.alpha = 0;
        if (GUIGarageModel.ShowTutorial != GUIDataTutorial.eTypeTurorial.upgradeCar)
        {
            _buyPanelNew.SetBuyWindow(key, countBlue, bundles, time, currentMoney);
        }
        else
        {
            _buyPanelTutorialNew.SetBuyWindow(key, countBlue, bundles, time, currentMoney);
        }
    }

    public void HideBuyStatistics()
    {
        canvasUpgrades.alpha = 1;
        if (GUIGarageModel.ShowTutorial != GUIDataTutorial.eTypeTurorial.upgradeCar)
        {
            _buyPanelNew.Close();
        }
        else
        {
            _buyPanelTutorialNew.Close();
        }
    }

    /// <summary>
    /// Rebuilds the info slots for one car: hides the slots first, then fills them in order with
    /// the timed upgrades that belong to car id.
    /// </summary>
    public void SetAllNewStatistics(GUIGarageModel.TimeInfo[] times, int id)
    {
        for (int k = 0; k < infos.Length; k++)
        {
            if (GUIGarageModel.ShowTutorial != GUIDataTutorial.eTypeTurorial.upgradeCar)
            {
                infos[k].Hide();
            }
            else
            {
                infosTutorial[k].Hide();
            }
        }

        // h counts only the matching entries, so they fill consecutive slots; example: entries for
        // cars 2, 1 and 2 with id 2 fill slots 0 and 1.
        int h = 0;
        for (int k = 0; k < times.Length; k ++)
        {
            if (id != times[k].currentCar)
            {
                continue;
            }
            if (GUIGarageModel.ShowTutorial != GUIDataTutorial.eTypeTurorial.upgradeCar)
            {
                infos[h].RegisterInfo(times[k].name, times[k].startTime, 0, times[k].pricePrem);
                // An upgrade that is not ready shows its running timer; a ready one shows the
                // finished state.
                if (!times[k].ready)
                {
                    infos[h].SetBought(times[k].startTime);
                }
                else
                {
                    infos[h].SetPressed();
                }
            }
            else
            {
                infosTutorial[h].RegisterInfo(times[k].name, times[k].startTime, 0, times[k].pricePrem);
                if (!times[k].ready)
                {
                    infosTutorial[h].SetBought(times[k].startTime);
                }
                else
                {
                    infosTutorial[h].SetPressed();
                }
            }
            h++;
        }
    }

    /// <summary>
    /// Puts a newly bought upgrade into the first free slot, starts its timer and closes the buy
    /// panel in use; in the tutorial both tutorial panels are closed.
    /// </summary>
    public void SetBought(string key, float startTime, float pricePrem)
    {
        GUIGarageBuyInfo info = FreeItemInfo;
        info.RegisterInfo(key, startTime, 0, pricePrem);
        info.SetBought(startTime);
        if (GUIGarageModel.ShowTutorial != GUIDataTutorial.eTypeTurorial.upgradeCar)
        {
            _buyPanelNew.Close();
        }
        else
        {
            _buyPanelTutorial.Close();
            _buyPanelTutorialNew.Close();
        }
    }

    /// <summary>
    /// Marks a key's slot as ready. If no active slot holds the key, the first free slot is marked
    /// without registering the key.
    /// </summary>
    public void SetReady(string key)
    {
        GUIGarageBuyInfo info;
        if (FindByKeyInfo(key, out info))
        {
            info.SetPressed();
        }
        else
        {
            info = FreeItemInfo;
            info.SetPressed();
        }
    }

    public void SetTimeTo(string key, float time)
    {
        GUIGarageBuyInfo info;
        if (FindByKeyInfo(key, out info))  
        {
            info.Time = time;
        }
    }

    public void SetPriceTo(string key, float price)
    {
        GUIGarageBuyInfo info;
        if (FindByKeyInfo(key, out info))
        {
            info.Price = price;
        }
    }

    public void HideItem(string key)
    {
        GUIGarageBuyInfo info;
        if (FindByKeyInfo(key, out info))
        {
            info.Hide();
        }
    }

    /// <summary>
    /// Returns the first active slot whose upKey equals key in the set chosen by the tutorial
    /// state; Array.Find gives null and the method returns false when none match.
    /// </summary>
    public bool FindByKeyInfo(string key, out GUIGarageBuyInfo info)
    {
        if (GUIGarageModel.ShowTutorial != GUIDataTutorial.eTypeTurorial.upgradeCar)
        {
            info = System.Array.Find(infos, (w) =>
            {
                return w.upKey == key && w.Activated;
            });
        }
        else
        {
            info = System.Array.Find(infosTutorial, (w) =>
            {
                return w.upKey == key && w.Activated;
            });
        }
        return info != null;
    }

    /// <summary>
    /// First slot not yet Activated in the current set, or null when every slot is taken.
    /// </summary>
    public GUIGarageBuyInfo FreeItemInfo
    {
        get
        {
            if (GUIGarageModel.ShowTutorial != GUIDataTutorial.eTypeTurorial.upgradeCar)
            {
                return System.Array.Find(infos, (w) =>
                {
                    return !w.Activated;
                });
            }
            else
            {
                return System.Array.Find(infosTutorial, (w) =>
                {
                    return !w.Activated;
                });
            }
        }
    }

    public List<CONSkinnerController> SkinnerCars
    {
        get
        {
            return _garageSelect.carSkinners;
        }
    }

    /// <summary>
    /// Passes through to the scroll snap's flag.
    /// </summary>
    public bool BlockChange
    {
        get
        {
            return _garageSelect.scrollSnap.blockChange;
        }
        set
        {
            _garageSelect.scrollSnap.blockChange = value;
        }
    }
    #region Classes

    /// <summary>
    /// The widgets for one stat, stored in upItems under its key; the tutorial fields are used only
    /// in the upgradeCar tutorial.
    /// </summary>
    [Serializable]
    public class GarageUpgradeItem
    {
        public Image progressBar;
        public Image progressGet;
        public Button button;
        public Button buttonTutorial;
        public Slider border;
        public GUIGarageBricks bricks;
        public GUIGarageBricks bricksTutorial;
        public Text progressText;
    }

    [Serializable]
    public class BluePrintSection
    {
        public GameObject mainGo;
        public Transform arts;
    }
    #endregion

}
