/*
 * Drives the front-end menus in a built scene. CrossMenu wires up the upper bar, the menu view and
 * its windows, the settings panel and LogicCrossMenu. Tests then act through taps on the menu's 3D
 * objects, button onClick calls and a one-frame Escape press, with PlayerLoop frames run between
 * steps so transitions can finish. Progress, game state, the Enters stack and the bar instance are
 * statics shared across tests. For that reason each test starts with GlobalGame.Init, and the
 * cloud test restores its statics in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Main menu, top bar, not-enough-currency, sound, language, settings, reset,
// rate us, audio, back button.
public class MenuTests : Scene
{
    // The shop panel, one tab button per SCRShopMagazine.eTypePurchases.
    static GUIShopMagazine Shop(Transform parent)
    {
        GUIShopMagazine shop = Make<GUIShopMagazine>(parent, "Shop", depth: 0, items: 5);
        // The slot template is assigned by field name through Set, unlike the public fields below.
        Set(shop, "prototype", Make<GUISlotMagazine>(shop.transform, "Slot", depth: 0, items: 5));
        shop.BestOfferWindow = Make<GUISlotMagazine>(shop.transform, "BestOffer", depth: 0, items: 5);
        shop.MegaPack = Make<GUIShopMegapack>(shop.transform, "MegaPack", depth: 0, items: 5);
        // An empty list means the shop has no megapack slots to show.
        shop.MegaPack.megapacks = new List<GUISlotMegapack>();
        // Buttons are added in the order Enum.GetValues returns the tabs, which is what later
        // tests rely on when they read a tab as typeButton[(int)tab].
        foreach (SCRShopMagazine.eTypePurchases tab in Enum.GetValues(typeof(SCRShopMagazine.eTypePurchases)))
        {
            var button = new GUIShopMagazine.ShopTypeButton { typePanel = tab };
            Fill(button, shop.transform, depth: 0, items: 5);
            shop.typeButton.Add(button);
        }
        return shop;
    }

    // The CrossMenu scene: the upper panel, the menu's panels and LogicCrossMenu with the 3D objects it is tapped on.
    static LogicCrossMenu CrossMenu()
    {
        // Enters is static and survives between tests, so it is emptied first; otherwise Peek in a
        // later assert could see an entry left by an earlier test.
        LogicCrossMenu.Enters.Clear();
        GUIUpperPanel bar = Make<GUIUpperPanel>(null, "UpperPanel", depth: 0, items: 5);
        bar._newShopPanel = Shop(bar.transform);
        bar.specialOffer = Make<GUISpecialOfferWindow>(bar.transform, "SpecialOffer", depth: 0, items: 5);
        VisibleCrossMenu view = Make<VisibleCrossMenu>(null, "View", depth: 0, items: 5);
        view.briefWindow = Make<GUIBriefingWindow>(view.transform, "Briefing", depth: 0, items: 5);
        view.cloudSave = Make<GUICloudSave>(view.transform, "CloudSave", depth: 0, items: 5);
        view.rewardVideo = Make<GUIRewardVideoWindow>(view.transform, "RewardVideo", depth: 0, items: 5);
        view.weekMission = Make<GUIWeekGameTasks>(view.transform, "WeekTasks", depth: 0, items: 5);
        // The exit prompt starts hidden, so tests can tell when Escape opens it.
        view.AreYouSure.SetActive(false);
        view.SettingPanel = Settings().gameObject;
        LogicCrossMenu menu = Make<LogicCrossMenu>(null, "LogicCrossMenu", depth: 0, items: 5);
        menu.ViewObjectCrossmenu = view;
        menu.boxWindow = Make<GUITimerOpenNextBox>(menu.transform, "BoxWindow", depth: 0, items: 5);
        // Each tappable 3D object gets the handler that Tap calls in place of a real touch.
        foreach (GameObject touched in new[] { menu.mapObject, menu.saloonObject, menu.settingsObject })
            touched.AddComponent<ClickObjectCrossmenu>();
        // Activation comes only after every reference is assigned. The two frames let the objects'
        // start-up and per-frame code run before the test acts.
        bar.gameObject.SetActive(true);
        view.gameObject.SetActive(true);
        menu.gameObject.SetActive(true);
        PlayerLoop.RunFrames(2);
        return menu;
    }

    /// <summary>
    /// Simulates a touch by calling the object's click handler directly, then runs five frames so
    /// the state change the tap starts has finished before anything is asserted.
    /// </summary>
    static void Tap(GameObject touched)
    {
        touched.GetComponent<ClickObjectCrossmenu>().ClickHandlerTouchObject();
        PlayerLoop.RunFrames(5);
    }

    [Fact]
    public void MainMenuTapsOpenTheMapAndSettingsAndTheBackButtonReturns()
    {
        GlobalGame.Init();
        LogicCrossMenu menu = CrossMenu();
        GUIUpperPanel bar = GUIUpperPanel.Instance;
        Assert.Equal(MANGameManager.eStates.CrossMenu, MANGameManager.CurrentState);
        Assert.True(bar.settingsButton.gameObject.activeSelf);
        Assert.False(bar.backButton.gameObject.activeSelf);

        // A map tap moves the game into the Map state, shows RealMap, switches the bar to its Map
        // panel and brings up the back button.
        Tap(menu.mapObject);
        Assert.Equal(MANGameManager.eStates.Map, MANGameManager.CurrentState);
        Assert.True(menu.ViewObjectCrossmenu.RealMap.activeSelf);
        Assert.Equal(GUIUpperPanel.eTypePanel.Map, bar.typePanel);
        Assert.True(bar.backButton.gameObject.activeSelf);

        bar.backButton.onClick.Invoke();
        PlayerLoop.RunFrames(5);
        Assert.Equal(MANGameManager.eStates.CrossMenu, MANGameManager.CurrentState);
        Assert.False(menu.ViewObjectCrossmenu.RealMap.activeSelf);

        // While the settings panel is open, a saloon tap is ignored and the saloon stays hidden.
        Tap(menu.settingsObject);
        Assert.True(menu.ViewObjectCrossmenu.SettingPanel.activeSelf);
        Tap(menu.saloonObject);
        Assert.False(menu.Saloon.activeSelf);

        // Escape closes settings without raising the exit prompt. After that, the same saloon tap
        // opens the saloon and pushes Saloon onto Enters.
        Escape();
        Assert.False(menu.ViewObjectCrossmenu.SettingPanel.activeSelf);
        Assert.False(menu.ViewObjectCrossmenu.AreYouSure.activeSelf);
        Tap(menu.saloonObject);
        Assert.True(menu.Saloon.activeSelf);
        Assert.Equal(GUIUpperPanel.eTypePanel.Saloon, LogicCrossMenu.Enters.Peek());
    }

    /// <summary>
    /// Returns the enabled AudioSource whose clip has the given name, skipping disabled ones;
    /// Array.Find gives null when none matches.
    /// </summary>
    static AudioSource Source(string clip)
    {
        return Array.Find(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.clip != null && s.clip.name == clip && s.enabled);
    }

    /// <summary>
    /// Holds Escape for exactly one frame, so the back handling sees a single press, then releases
    /// it and runs five frames for the result to show.
    /// </summary>
    static void Escape()
    {
        Input.SetKey(KeyCode.Escape, true);
        PlayerLoop.RunFrames(1);
        Input.ResetInput();
        PlayerLoop.RunFrames(5);
    }

    [Fact]
    public void BackKeyRunsTheLastRegisteredActionUnlessBlocked()
    {
        GlobalGame.Init();
        LogicCrossMenu menu = CrossMenu();
        // With nothing else open on the main menu, Escape raises the exit prompt.
        Escape();
        Assert.True(menu.ViewObjectCrossmenu.AreYouSure.activeSelf);

        Tap(menu.mapObject);
        // From the map, Escape only returns to the menu state; the prompt opened by the first
        // Escape is still showing.
        Escape();
        Assert.Equal(MANGameManager.eStates.CrossMenu, MANGameManager.CurrentState);
        Assert.True(menu.ViewObjectCrossmenu.AreYouSure.activeSelf);

        int popped = 0;
        // While blockBacks is set, Escape runs nothing, so popped stays 0. Once it is cleared, one
        // press runs the registered action exactly once and the prompt is left as it was.
        MANInputBackManager.Instance.RegisterAction(() => popped++);
        MANInputBackManager.Instance.blockBacks = true;
        Escape();
        Assert.Equal(0, popped);
        MANInputBackManager.Instance.blockBacks = false;
        Escape();
        Assert.Equal(1, popped);
        Assert.True(menu.ViewObjectCrossmenu.AreYouSure.activeSelf);
    }

    [Fact]
    public void SoundAndMusicSlidersAndMuteButtonsSetTheVolumes()
    {
        GlobalGame.Init();
        ProgressCokies.progressGame.soundVolume = 0.8f;
        ProgressCokies.progressGame.musicVolume = 0.5f;
        // The volumes are set before the interface music starts, so its source picks them up.
        MusicManager.SetInterfaceMusic();
        AudioSource music = Source("InterfaceMusic");
        SoundSetting setting = Make<SoundSetting>(null, "Audio", depth: 0, items: 5);
        setting.gameObject.SetActive(true);
        // On activation the slider takes the saved music volume.
        Assert.Equal(0.5f, setting.musicSlider.value);

        setting.musicSlider.value = 0.25f;
        PlayerLoop.RunFrames(1);
        Assert.Equal(0.25f, ProgressCokies.progressGame.musicVolume);
        // The source plays at 0.6 times the saved music volume: 0.6 × 0.25 = 0.15, compared to
        // three decimals.
        Assert.Equal(0.6f * 0.25f, music.volume, 3);

        // The first press mutes sound and keeps 0.8 in lastSoundVolume; the second press restores
        // that 0.8.
        setting.SoundButton.onClick.Invoke();
        Assert.Equal(0f, Lorvizo.Audio.AudioManager.instance.soundVolume);
        Assert.Equal(0.8f, ProgressCokies.progressGame.lastSoundVolume);
        setting.SoundButton.onClick.Invoke();
        Assert.Equal(0.8f, Lorvizo.Audio.AudioManager.instance.soundVolume);

        // Muting music and then closing the panel leaves both the saved music volume and the
        // source at 0.
        setting.MussicButton.onClick.Invoke();
        setting.gameObject.SetActive(false);
        Assert.Equal(0f, ProgressCokies.progressGame.musicVolume);
        Assert.Equal(0f, music.volume);
    }

    [Fact]
    public void ButtonSoundAndSceneSourcesTakeTheClipAndVolume()
    {
        GlobalGame.Init();
        Lorvizo.Audio.AudioManager.instance.soundVolume = 0.5f;
        ProgressCokies.progressGame.soundVolume = 0.5f;
        // A button with SoundButtonComponent plays the Click clip once, not looping, at the 0.5
        // sound volume.
        var button = new GameObject("Button", typeof(Button), typeof(SoundButtonComponent));
        button.GetComponent<Button>().onClick.Invoke();
        AudioSource click = Source("Click");
        Assert.Equal(0.5f, click.volume);
        Assert.False(click.loop);

        // The object stays inactive until the manager is attached, so the manager only acts when
        // the object is switched on.
        var scene = new GameObject("Engine");
        scene.SetActive(false);
        AudioSource source = scene.AddComponent<AudioSource>();
        source.volume = 0.6f;
        source.Play();
        scene.AddComponent<AudioSourceManager>();
        scene.SetActive(true);
        // On activation the source's own 0.6 is scaled by the 0.5 sound volume to 0.3, and the
        // source is left not playing.
        Assert.Equal(0.3f, source.volume, 3);
        Assert.False(source.isPlaying);

        // With sound disabled, PlayClip returns null; an unknown sound name also gives a null
        // action.
        Lorvizo.Audio.AudioManager.instance.soundEnabled = false;
        Assert.Null(Audio.PlayClip(click.clip));
        Assert.Null(Audio.GetAction("NoSuchSound"));
    }

    [Fact]
    public void LanguageButtonSavesAndShowsTheChosenLanguage()
    {
        PlayerPrefs.SetString("currentlyLanguageCode", "fr-FR");
        GlobalGame.Init();
        // Init does not take the saved fr-FR code; the current language comes out as en-US.
        Assert.Equal("en-US", SmartLocalization.MANLocalizationManager.Instance.currentlyLanguageCode);
        var label = new GameObject("Label", typeof(Text), typeof(SmartLocalization.Editor.LocalizedText));
        label.GetComponent<SmartLocalization.Editor.LocalizedText>().localizedKey = "Fuel refilled. Let`s go!";
        var russian = new GameObject("Russian", typeof(Button), typeof(GUIButtonLanguage));
        russian.GetComponent<GUIButtonLanguage>().language = "ru-RU";
        var german = new GameObject("German", typeof(Button), typeof(GUIButtonLanguage));
        german.GetComponent<GUIButtonLanguage>().language = "de-DE";
        PlayerLoop.RunFrames(1);
        // In English, the label shows its key text unchanged.
        Assert.Equal("Fuel refilled. Let`s go!", label.GetComponent<Text>().text);

        // The German button leaves the saved code at fr-FR, so that language is not applied here.
        german.GetComponent<Button>().onClick.Invoke();
        Assert.Equal("fr-FR", PlayerPrefs.GetString("currentlyLanguageCode"));
        // The Russian button saves ru-RU and relabels the existing text at once.
        russian.GetComponent<Button>().onClick.Invoke();
        Assert.Equal("ru-RU", PlayerPrefs.GetString("currentlyLanguageCode"));
        Assert.Equal("Топливо заправлено. Поехали!", label.GetComponent<Text>().text);

        // Starting again reads ru-RU back from PlayerPrefs. GetWord translates a known key and
        // returns an empty string for an unknown one.
        PlayerLoop.Reset();
        GlobalGame.Init();
        Assert.Equal("ru-RU", SmartLocalization.MANLocalizationManager.Instance.currentlyLanguageCode);
        Assert.Equal("Босс рядом! Пора его добить!", SmartLocalization.MANLocalizationManager.Instance.GetWord("The boss is near! Time to finish him!"));
        Assert.Equal("", SmartLocalization.MANLocalizationManager.Instance.GetWord("no such key"));
    }

    /// <summary>
    /// Builds the settings panel with a CanvasGroup on each of its six panels and an Animator on
    /// the root. The reset dialog is placed inside ProgressResetPanel and left active, so showing
    /// that panel shows the dialog. Three control pages are added.
    /// </summary>
    static SettingCrossMenu Settings()
    {
        SettingCrossMenu settings = Make<SettingCrossMenu>(null, "Settings", depth: 0, items: 5);
        foreach (GameObject panel in new[] { settings.LanguagePanel, settings.ControlsPanel, settings.CreditsPanel, settings.AudioPanel, settings.TutorialPanel, settings.ProgressResetPanel })
            panel.AddComponent<CanvasGroup>();
        settings.ResetProgress = Make<GUIResetProgress>(settings.ProgressResetPanel.transform, "Reset", depth: 0, items: 5);
        settings.ResetProgress.gameObject.SetActive(true);
        settings.gameObject.AddComponent<Animator>();
        Pages(settings.ListControls, settings.transform);
        return settings;
    }

    // The three control schemes' pages.
    static void Pages(List<GameObject> pages, Transform parent)
    {
        // Pages are appended in order, so page i belongs to control scheme i, matching
        // progressGame.controls.
        for (int i = 0; i < 3; i++)
            pages.Add(Child(parent, "ListControls" + i));
    }

    [Fact]
    public void SettingsSwitchControlsOpenCreditsAndSaveTheTutorialToggle()
    {
        GlobalGame.Init();
        // The reset button is shown only in the CrossMenu state; the Map state at the end of the
        // test hides it.
        MANGameManager.StateChange(MANGameManager.eStates.CrossMenu);
        SettingCrossMenu settings = Settings();
        settings.gameObject.SetActive(true);
        PlayerLoop.RunFrames(1);
        // The controls panel is the one shown when settings open.
        Assert.True(settings.ControlsPanel.activeSelf);
        Assert.True(settings.ResetProgressButton.gameObject.activeSelf);

        // NextControls steps from scheme 1 to 2 and shows only page 2, then wraps from 2 back to
        // 0.
        ProgressCokies.progressGame.controls = 1;
        settings.NextControls.onClick.Invoke();
        Assert.Equal(2, ProgressCokies.progressGame.controls);
        Assert.True(settings.ListControls[2].activeSelf && !settings.ListControls[1].activeSelf);
        settings.NextControls.onClick.Invoke();
        Assert.Equal(0, ProgressCokies.progressGame.controls);

        // Credits replaces the controls panel rather than showing next to it.
        settings.CreditsButton.onClick.Invoke();
        PlayerLoop.RunFrames(1);
        Assert.True(settings.CreditsPanel.activeSelf && !settings.ControlsPanel.activeSelf);

        // The toggle is flipped away from the saved value; the new value is saved when the panel
        // is switched off.
        Get<Toggle>(settings, "tutorialToggle").isOn = !ProgressCokies.progressGame.showTutorial;
        bool shown = Get<Toggle>(settings, "tutorialToggle").isOn;
        settings.gameObject.SetActive(false);
        Assert.Equal(shown, ProgressCokies.progressGame.showTutorial);

        // The standalone controls screen shows the page for the saved scheme, 1, on activation and
        // hides the others.
        var controls = Make<ContolsCrossMenu>(null, "Controls", depth: 0, items: 5);
        Pages(controls.ListControls, controls.transform);
        ProgressCokies.progressGame.controls = 1;
        controls.gameObject.SetActive(true);
        Assert.True(controls.ListControls[1].activeSelf && !controls.ListControls[0].activeSelf);

        MANGameManager.StateChange(MANGameManager.eStates.Map);
        settings.gameObject.SetActive(true);
        Assert.False(settings.ResetProgressButton.gameObject.activeSelf);
    }

    [Fact]
    public void ResetProgressGivesANewPlayersProgressAndStartsTheTutorial()
    {
        GlobalGame.Init();
        // Snapshot of a new player's shop and level progress, taken right after Init, for
        // comparison after the reset.
        string fresh = JsonUtility.ToJson(ProgressCokies.shop) + JsonUtility.ToJson(ProgressCokies.levels);
        ProgressCokies.shop.SetMoney(5000, "test", "test");
        ProgressCokies.shop.cars[1].bought = true;
        ProgressCokies.levels.GetLevelByID(1).won = true;
        ProgressCokies.progressGame.rated = true;
        MANGameManager.StateChange(MANGameManager.eStates.CrossMenu);
        SettingCrossMenu settings = Settings();
        settings.gameObject.SetActive(true);
        PlayerLoop.RunFrames(1);

        // The reset button opens the confirmation panel; answering No leaves the 5000 money
        // untouched.
        settings.ResetProgressButton.onClick.Invoke();
        PlayerLoop.RunFrames(1);
        Assert.True(settings.ProgressResetPanel.activeSelf);
        settings.ResetProgress.NoReset.onClick.Invoke();
        Assert.Equal(5000, ProgressCokies.shop.money);

        // Yes loads Lvl_01_00 within 30 frames.
        settings.ResetProgress.YesReset.onClick.Invoke();
        PlayerLoop.RunFrames(30);
        Assert.Equal("Lvl_01_00", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // After restarting, shop and level progress match the snapshot, while the rated flag set
        // above survives the reset.
        PlayerLoop.Reset();
        GlobalGame.Init();
        Assert.Equal(fresh, JsonUtility.ToJson(ProgressCokies.shop) + JsonUtility.ToJson(ProgressCokies.levels));
        Assert.True(ProgressCokies.progressGame.rated);
    }

    [Fact]
    public void RateUsOpensTheStoreForFourStarsOrMoreElseTheMail()
    {
        GlobalGame.Init();
        GUIRateUs rate = Make<GUIRateUs>(null, "RateUs", depth: 0, items: 5);
        rate.gameObject.SetActive(true);
        PlayerLoop.RunFrames(1);
        // The rate button stays hidden until a star is chosen.
        Assert.False(rate.rateBtn.gameObject.activeSelf);

        // Choosing toggle 3, the fourth star, turns on every toggle up to it and leaves the fifth
        // off.
        rate.toggles[3].isOn = true;
        Assert.True(rate.toggles[0].isOn && !rate.toggles[4].isOn);
        // Four stars mark the game as rated, open the store page and close the window.
        rate.rateBtn.onClick.Invoke();
        Assert.True(ProgressCokies.progressGame.rated);
        Assert.Equal("https://play.google.com/store/apps/details?id=<package_name>", Application.lastOpenedURL);
        Assert.False(rate.gameObject.activeSelf);

        rate.gameObject.SetActive(true);
        // Three stars send the player to a feedback mail link instead of the store.
        rate.toggles[2].isOn = true;
        rate.rateBtn.onClick.Invoke();
        Assert.StartsWith("mailto:support@feedback.example?subject=FEEDBACK%2fSUGGESTION", Application.lastOpenedURL, StringComparison.OrdinalIgnoreCase);
    }

    [Fact]
    public void TopBarShowsTheBalancesAndOpensTheShopTabsAndTheGarage()
    {
        GlobalGame.Init();
        ProgressCokies.shop.money = 1234;
        // Adds the difference, so the premium balance ends at exactly 56 whatever Init left; for
        // example, 10 plus 46.
        ProgressCokies.shop.AddPremMoney(56 - ProgressCokies.shop.premMoney, "test");
        ProgressCokies.shop.bluePrintArmor = 3;
        CrossMenu();
        GUIUpperPanel bar = GUIUpperPanel.Instance;
        GUIUpperPanel.UpperBarTexts texts = Get<GUIUpperPanel.UpperBarTexts>(bar, "_texts");
        Assert.Equal("1234", texts._moneyTxt.text);
        Assert.Equal("56", texts._premiumTxt.text);
        Assert.Equal(ProgressCokies.progressGame.CountFuel.ToString(), texts._fuelTxt.text);
        Assert.Equal("3", texts._blueArmorTxt.text);
        // SetMoney takes a change, not a total: 1234 − 234 = 1000, shown after one frame.
        ProgressCokies.shop.SetMoney(-234, "test", "test");
        PlayerLoop.RunFrames(1);
        Assert.Equal("1000", texts._moneyTxt.text);

        // The coins button opens the shop on the Coins tab and marks its arrow; the fuel button
        // then moves the arrow to the Fuel tab.
        Get<Button>(bar, "_coinsButton").onClick.Invoke();
        PlayerLoop.RunFrames(5);
        Assert.Equal(GUIUpperPanel.eTypePanel.Shop, bar.typePanel);
        Assert.True(bar._newShopPanel.Active && texts._shopText.gameObject.activeSelf && bar.backShopButton.gameObject.activeSelf);
        Assert.True(bar._newShopPanel.typeButton[(int)SCRShopMagazine.eTypePurchases.Coins].ArrowClick.activeSelf);
        Get<Button>(bar, "_fuelButton").onClick.Invoke();
        Assert.True(bar._newShopPanel.typeButton[(int)SCRShopMagazine.eTypePurchases.Fuel].ArrowClick.activeSelf);
        Assert.False(bar._newShopPanel.typeButton[(int)SCRShopMagazine.eTypePurchases.Coins].ArrowClick.activeSelf);

        // The shop's back button returns the bar to its Crossmenu panel and closes the shop.
        bar.backShopButton.onClick.Invoke();
        PlayerLoop.RunFrames(5);
        Assert.Equal(GUIUpperPanel.eTypePanel.Crossmenu, bar.typePanel);
        Assert.False(bar._newShopPanel.Active);

        // The garage button loads GarageScene and records Garage on Enters.
        Get<Button>(bar, "_btnGarage").onClick.Invoke();
        PlayerLoop.RunFrames(5);
        Assert.Equal("GarageScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(GUIUpperPanel.eTypePanel.Garage, LogicCrossMenu.Enters.Peek());
    }

    // The shop blocks the menu's taps while it is open, and gives them back when it closes.
    [Fact]
    public void MenuTakesTapsAgainOnceTheShopCloses()
    {
        GlobalGame.Init();
        LogicCrossMenu menu = CrossMenu();
        GUIUpperPanel bar = GUIUpperPanel.Instance;
        Get<Button>(bar, "_coinsButton").onClick.Invoke();
        PlayerLoop.RunFrames(5);
        // While the shop is open, a map tap changes nothing.
        Tap(menu.mapObject);
        Assert.False(menu.ViewObjectCrossmenu.RealMap.activeSelf);

        bar.backShopButton.onClick.Invoke();
        PlayerLoop.RunFrames(5);
        Tap(menu.mapObject);
        Assert.Equal(MANGameManager.eStates.Map, MANGameManager.CurrentState);
        Assert.True(menu.ViewObjectCrossmenu.RealMap.activeSelf);
    }

    // After a reinstall: the saved game read while the game starts, before any menu, is offered when the menu starts.
    [Fact]
    public void CloudCopyFoundAtTheStartIsOfferedWhenTheMenuOpens()
    {
        GlobalGame.Init();
        GameWrapper.Connect();
        // A cloud copy is saved with level 1 won, and then the local prefs are wiped so the next
        // start looks like a fresh install.
        ProgressCokies.levels.GetLevelByID(1).won = true;
        ProgressCokies.progressGame.lastid = 1;
        GameWrapper.SaveGameSave();
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        PlayerLoop.Reset();
        try
        {
            GlobalGame.Init();
            GameWrapper.Connect(); // GameWrapper.Init's sign-in, which a new process makes once
            // Local progress is empty after the wipe, while a cloud copy is flagged as found.
            Assert.Equal(0, ProgressCokies.levels.CountWonLevels);
            Assert.True(ProgressCokies.HasCloud);
            LogicCrossMenu menu = CrossMenu();
            Assert.True(menu.ViewObjectCrossmenu.cloudSave.gameObject.activeSelf);
            Assert.True(menu.ViewObjectCrossmenu.cloudSave.window1.activeSelf);

            // Once a session: the menu built again (after an answer, or back from a race) does not ask again.
            PlayerLoop.Reset();
            GlobalGame.Init();
            Assert.False(CrossMenu().ViewObjectCrossmenu.cloudSave.gameObject.activeSelf);
        }
        finally
        {
            // HasCloud and the private static _cloudOffered would otherwise carry into later
            // tests, so both are cleared; _cloudOffered is reached through reflection.
            ProgressCokies.HasCloud = false;
            typeof(LogicCrossMenu).GetField("_cloudOffered", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        }
    }

    [Fact]
    public void TopBarIgnoresShopButtonsInTheTapTutorialAndHidesFuelWhenInfinite()
    {
        GlobalGame.Init();
        // Both flags are set before the bar is built, so it starts in tutorial and infinite-fuel
        // mode.
        ProgressCokies.progressGame.TapTutorial = true;
        ProgressCokies.progressGame.InfinityFuel = true;
        CrossMenu();
        GUIUpperPanel bar = GUIUpperPanel.Instance;
        // During the tap tutorial, the premium and garage buttons do nothing: the bar stays on
        // Crossmenu and the state stays CrossMenu.
        Get<Button>(bar, "_premButton").onClick.Invoke();
        Get<Button>(bar, "_btnGarage").onClick.Invoke();
        PlayerLoop.RunFrames(5);
        Assert.Equal(GUIUpperPanel.eTypePanel.Crossmenu, bar.typePanel);
        Assert.Equal(MANGameManager.eStates.CrossMenu, MANGameManager.CurrentState);
        // Infinite fuel hides the fuel count, shows the infinity icon and disables the fuel
        // button.
        Assert.False(Get<GUIUpperPanel.UpperBarTexts>(bar, "_texts")._fuelTxt.gameObject.activeSelf);
        Assert.True(Get<GameObject>(bar, "_fuelInfinity").activeSelf);
        Assert.False(Get<Button>(bar, "_fuelButton").interactable);
    }

    [Fact]
    public void NotEnoughGoldWindowSendsToTheGoldShopOutsideTheBriefing()
    {
        GlobalGame.Init();
        CrossMenu();
        GUIUpperPanel bar = GUIUpperPanel.Instance;
        GUINotCoinsWindow window = Make<GUINotCoinsWindow>(null, "NotCoins", depth: 0, items: 5);
        window.gameObject.AddComponent<Animator>();
        bar.CoinsWindow = window;
        window.gameObject.SetActive(true);
        PlayerLoop.RunFrames(1);

        // Outside the briefing, accepting closes the window and opens the shop on the premium tab.
        Get<Button>(window, "_btnaccept").onClick.Invoke();
        PlayerLoop.RunFrames(5);
        Assert.False(window.gameObject.activeSelf);
        Assert.Equal(GUIUpperPanel.eTypePanel.Shop, bar.typePanel);
        Assert.True(bar._newShopPanel.typeButton[(int)SCRShopMagazine.eTypePurchases.Prem].ArrowClick.activeSelf);

        // The shop is closed so the second check starts back on the Crossmenu panel.
        bar.ClickBackShop();
        PlayerLoop.RunFrames(5);
        // In the briefing state, accepting only closes the window and no shop opens.
        MANGameManager.StateChange(MANGameManager.eStates.BriefGame);
        window.gameObject.SetActive(true);
        Get<Button>(window, "_btnaccept").onClick.Invoke();
        PlayerLoop.RunFrames(5);
        Assert.False(window.gameObject.activeSelf);
        Assert.Equal(GUIUpperPanel.eTypePanel.Crossmenu, bar.typePanel);
        // The game state is static, so it is put back to CrossMenu for later tests.
        MANGameManager.StateChange(MANGameManager.eStates.CrossMenu);
    }
}
