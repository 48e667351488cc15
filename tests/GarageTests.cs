/*
 * Builds the garage without its scene. Open prepares each car resource listed in the upgrade
 * config, creates one object for each shared garage type and fills their references, then adds the
 * shop tabs, buy infos, bricks and stars that the garage code reads before activating the root and
 * running two frames. Tests press buttons, many of them private fields reached with Get, advance
 * frames through PlayerLoop and check the progress in ProgressCokies. Swipe selects a car by
 * index, and Shop() checks where a transition into the shop landed and then returns to the garage.
 * Tests that reopen the garage call PlayerLoop.Reset first.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Lorvizo.Social;
using Xunit;

// The garage: its scene is built as Unity's loader would, every serialized reference given an object.
public class GarageTests : Scene, IDisposable
{
    /// <summary>
    /// Parent of every object that Open creates; it is kept inactive until Open ends, so no garage
    /// script starts with references missing.
    /// </summary>
    Transform root;
    /// <summary>
    /// One component per garage type, keyed by type and passed to Fill, so every reference to one
    /// of these types points at the same object.
    /// </summary>
    readonly Dictionary<Type, Component> shared = new Dictionary<Type, Component>();
    /// <summary>
    /// The model and the view taken from shared once Open has filled it.
    /// </summary>
    GUIGarageModel model;
    GUIGarageView view;

    /// <summary>
    /// Private static flag of MANGameManager that is set while a screen transition runs; Shop()
    /// asserts it is clear, and Dispose clears it.
    /// </summary>
    static readonly FieldInfo transiting = typeof(MANGameManager).GetField("transiting", BindingFlags.Static | BindingFlags.NonPublic);

    // The player is signed out of Google Play, so that upgrades report no achievement to the stand-in's store that
    // other tests read; Dispose resets the menu statics that back and find-parts set for a CrossMenu never built here,
    // and the screen transition a failed test may leave running.
    public GarageTests()
    {
        PlayerPrefs.SetInt("GP_CONNENTED", 0);
        GameWrapper.Disconnect();
    }

    void IDisposable.Dispose()
    {
        LogicCrossMenu.StartState = MANGameManager.eStates.CrossMenu;
        LogicCrossMenu.MapLoadBlFind = string.Empty;
        transiting.SetValue(null, false);
        Dispose();
    }

    /// <summary>
    /// The progress set by a test before calling Open is kept: each test calls GlobalGame.Init
    /// itself, sets its values, then opens.
    /// </summary>
    void Open()
    {
        GlobalGame.Init();
        // With the tutorial passed and none to show, and car 0 loaded first, every test starts on
        // the first car with no tutorial step.
        ProgressCokies.progressGame.TutorialPassed = true;
        GUIGarageModel.ShowTutorial = GUIDataTutorial.eTypeTurorial.none;
        GUIGarageModel.LoadToCar = 0;
        root = new GameObject("Garage").transform;
        root.gameObject.SetActive(false);
        // A car that already has a Rigidbody was prepared by an earlier Open in this run and is
        // skipped, so its components are not added twice.
        foreach (CarUpgreding config in ConfigLoader.CarUpgrade.Cars)
        {
            GameObject car = Resources.Load<GameObject>(config.CarPath);
            if (car.GetComponent<Rigidbody>()) continue;
            car.AddComponent<Rigidbody>();
            var skinner = car.AddComponent<CONSkinnerController>();
            // Five skin items, each with its own Part child holding one Skin object that serves as
            // both its change skin and its add skin; the same array backs all four upgrade fields.
            var skins = new CONSkinnerController.SkinItem[5];
            for (int k = 0; k < skins.Length; k++)
            {
                var part = new GameObject("Part");
                part.transform.SetParent(car.transform, false);
                skins[k].changeSkin = skins[k].addSkin = new[] { new GameObject("Skin") };
                skins[k].changeSkin[0].transform.SetParent(part.transform, false);
            }
            foreach (string f in new[] { "_damageUp", "_speedUp", "_healthUp", "_fuelUp" }) Set(skinner, f, skins);
            Fill(skinner, car.transform, depth: 6, hide: false);
            Fill(car.AddComponent<Lorvizo.Car2D.Modules.Engine>(), car.transform, depth: 4, hide: false);
            Fill(car.AddComponent<CONVehicleController>(), car.transform, depth: 4, hide: false);
            Fill(car.AddComponent<CONPlayerControlls>(), car.transform, depth: 4, hide: false);
        }
        // The five types start with null values. The loop below walks a copy of the keys because
        // it writes into the dictionary.
        foreach (Type t in new[] { typeof(GUIGarageModel), typeof(GUIGarageView), typeof(GUIUpperPanel), typeof(GUIShopMagazine), typeof(HorizontalScrollSnap) })
            shared[t] = null;
        // One of each is in the scene, and every reference to its type links to it.
        foreach (Type t in new List<Type>(shared.Keys))
            if (!shared[t])
            {
                // Reached only for a type that no earlier Fill has given an object, which keeps
                // each type to one.
                Component c = shared[t] = Child(root, t.Name, t).GetComponent(t);
                Fill(c, c.transform, depth: 6, hide: false, shared: shared);
            }
        model = (GUIGarageModel)shared[typeof(GUIGarageModel)];
        view = (GUIGarageView)shared[typeof(GUIGarageView)];
        var shop = (GUIShopMagazine)shared[typeof(GUIShopMagazine)];
        // One tab per purchase type, added in Enum.GetValues order, so Shop() can compare a tab's
        // index with a purchase type cast to int.
        foreach (SCRShopMagazine.eTypePurchases type in Enum.GetValues(typeof(SCRShopMagazine.eTypePurchases)))
        {
            var tab = new GUIShopMagazine.ShopTypeButton { typePanel = type };
            Fill(tab, shop.transform, depth: 6, hide: false, shared: shared);
            shop.typeButton.Add(tab);
        }
        // Four buy info panels for the view's private infos array; tests pick the activated one
        // whose upKey is Armor.
        var infos = new GUIGarageBuyInfo[4];
        for (int i = 0; i < infos.Length; i++)
        {
            infos[i] = Child<GUIGarageBuyInfo>(root);
            Fill(infos[i], infos[i].transform, depth: 5, hide: false, shared: shared);
        }
        Set(view, "infos", infos);
        // Each upgrade bar gets a RectTransform, a count of 4 upgrades and five brick images whose
        // Animators go into its private list.
        foreach (GUIGarageBricks bricks in root.GetComponentsInChildren<GUIGarageBricks>(true))
        {
            bricks.gameObject.AddComponent<RectTransform>();
            Set(bricks, "_countUpgrades", 4);
            for (int i = 0; i < 5; i++)
            {
                var brick = new GameObject("Brick", typeof(Image), typeof(Animator));
                brick.transform.SetParent(bricks.transform, false);
                Get<List<Animator>>(bricks, "_animators").Add(brick.GetComponent<Animator>());
            }
        }
        // One star item per star effect type, in enum order; the boss car test expects the first
        // two to be shown and the first to read +10%.
        foreach (ETypeStarEffect type in Enum.GetValues(typeof(ETypeStarEffect)))
            view.Stars.StarItems.Add(new GUIGarageStar.StarGarageItem { type = type, ActiveGo = new GameObject(type.ToString()), Value = new GameObject("Value").AddComponent<Text>(), _particles = new ParticleSystem[0] });
        // The rating window starts hidden so the rating test can tell whether the garage opened
        // it.
        view.rateusWindow.gameObject.SetActive(false);
        foreach (Camera cam in root.GetComponentsInChildren<Camera>(true)) cam.gameObject.AddComponent<PositionComponent>();
        root.gameObject.SetActive(true);
        PlayerLoop.RunFrames(2);
    }

    /// <summary>
    /// Selects the car at the given index as the car scroller would after a swipe, then runs one
    /// frame for the view to follow.
    /// </summary>
    void Swipe(int car)
    {
        Get<GUIGarageCarSelect>(view, "_garageSelect").scrollSnap.OnChange(car);
        PlayerLoop.RunFrames(1);
    }

    [Fact]
    public void BackFromTheGarageDrivesTheChosenOwnedCar()
    {
        GlobalGame.Init();
        ProgressCokies.shop.cars[2].bought = true;
        Open();
        Assert.Equal(0, GUIGarageModel.currentCar);
        Swipe(2);
        Assert.Equal(2, GUIGarageModel.currentCar);
        Assert.Equal("20/60", Get<Text>(Get<object>(view, "_damageUpgrade"), "progressText").text);
        GUIUpperPanel.Instance.backButton.onClick.Invoke();
        // 300 frames let the transition to the menu scene finish.
        PlayerLoop.RunFrames(300);
        Assert.Equal("CrossMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // Car 2 is not a boss car, so it is stored both as the chosen car and as the chosen
        // non-boss car.
        Assert.Equal(2, ProgressCokies.progressGame.choosenCar);
        Assert.Equal(2, ProgressCokies.progressGame.choosenNoBossCar);
    }

    [Fact]
    public void UpgradeTakesThePriceAndRaisesThePartWhenItsTimerEnds()
    {
        GlobalGame.Init();
        // The panel's 50-coin price comes out of the 500 coins, leaving 450, and the buy uses one
        // of the three armor prints.
        ProgressCokies.shop.SetMoney(500, "test", "");
        ProgressCokies.shop.bluePrintArmor = 3;
        Open();
        Get<Button>(Get<object>(view, "_armorUpgrade"), "button").onClick.Invoke();
        var panel = Get<GUIGarageBuyPanelNew>(view, "_buyPanelNew");
        PlayerLoop.RunFrames(1);
        Assert.Equal("50", Get<Text>(panel, "_priceCoins").text);
        Assert.Equal("Armor", Get<Text>(panel, "_level").text);
        Get<Button>(panel, "_buyUpgrade").onClick.Invoke();
        Assert.Equal(450, ProgressCokies.shop.Money);
        Assert.Equal(2, ProgressCokies.shop.bluePrintArmor);
        // Buying starts exactly one timer: 60 seconds, not yet ready.
        ProgressCokies.Shop.TimersUpgrade timer = Assert.Single(ProgressCokies.shop.upgrades);
        Assert.Equal(60f, timer.totalTime);
        Assert.False(timer.ready);

        // Moving the start 61 seconds back puts the timer past its 60 seconds; it is saved before
        // the reset so the reopened garage reads the moved time.
        timer.timerStart = timer.timerStart.AddSeconds(-61);
        ProgressCokies.Save();
        PlayerLoop.Reset();
        Open();
        Assert.True(ProgressCokies.shop.upgrades[0].ready);
        // Installing the ready part from the activated Armor info raises the car's armor to 1,
        // removes the timer and counts one daily upgrade.
        GUIGarageBuyInfo info = Array.Find(Get<GUIGarageBuyInfo[]>(view, "infos"), i => i.upKey == "Armor" && i.Activated);
        Get<Button>(info, "_setButton").onClick.Invoke();
        Assert.Equal(1, ProgressCokies.shop.cars[0].armorProgress);
        Assert.Empty(ProgressCokies.shop.upgrades);
        Assert.Equal(1, ProgressCokies.Daily.upgrades.count);
    }

    /// <summary>
    /// Opens the armor panel of the current car, buys with one frame after each press, and returns
    /// the activated Armor buy info.
    /// </summary>
    GUIGarageBuyInfo BuyArmor()
    {
        Get<Button>(Get<object>(view, "_armorUpgrade"), "button").onClick.Invoke();
        PlayerLoop.RunFrames(1);
        Get<Button>(Get<GUIGarageBuyPanelNew>(view, "_buyPanelNew"), "_buyUpgrade").onClick.Invoke();
        PlayerLoop.RunFrames(1);
        return Array.Find(Get<GUIGarageBuyInfo[]>(view, "infos"), i => i.upKey == "Armor" && i.Activated);
    }

    [Fact]
    public void AnUpgradeTimerRunsOutWhileTheGarageIsOpen()
    {
        GlobalGame.Init();
        ProgressCokies.shop.SetMoney(100, "test", "");
        ProgressCokies.shop.bluePrintArmor = 1;
        Open();
        GUIGarageBuyInfo info = BuyArmor();
        // The 60-second timer is still running 1781 frames after the buy and is ready by 1811,
        // when the set button appears.
        PlayerLoop.RunFrames(1780);
        Assert.False(ProgressCokies.shop.upgrades[0].ready);
        Assert.False(Get<Button>(info, "_setButton").gameObject.activeSelf);
        PlayerLoop.RunFrames(30);
        Assert.True(ProgressCokies.shop.upgrades[0].ready);
        Assert.True(Get<Button>(info, "_setButton").gameObject.activeSelf);
        Get<Button>(info, "_setButton").onClick.Invoke();
        Assert.Equal(1, ProgressCokies.shop.cars[0].armorProgress);
    }

    [Fact]
    public void GoldEndsAnUpgradeTimerAtOnce()
    {
        GlobalGame.Init();
        ProgressCokies.shop.SetMoney(100, "test", "");
        ProgressCokies.shop.bluePrintArmor = 1;
        Open();
        GUIGarageBuyInfo info = BuyArmor();
        // With no gold the boost opens the upper panel's coins window and the timer keeps running.
        Get<Button>(info, "_boostButton").onClick.Invoke();
        Assert.True(GUIUpperPanel.Instance.CoinsWindow.gameObject.activeSelf);
        Assert.False(ProgressCokies.shop.upgrades[0].ready);

        // With 5 gold a boost costs 1 (5 to 4) and ends the timer at once.
        ProgressCokies.shop.AddPremMoney(5, "test", "");
        Get<Button>(info, "_boostButton").onClick.Invoke();
        PlayerLoop.RunFrames(1);
        Assert.Equal(4, ProgressCokies.shop.premMoney);
        Assert.True(ProgressCokies.shop.upgrades[0].ready);
        Assert.True(Get<Button>(info, "_setButton").gameObject.activeSelf);
    }

    [Fact]
    public void BlueprintsBuildACarAfterItsConstructionTime()
    {
        GlobalGame.Init();
        ProgressCokies.progressGame.lastid = 1;
        // 19 prints are one short, so construct starts nothing.
        ProgressCokies.shop.cars[1].BluePrint = 19;
        ProgressCokies.shop.AddPremMoney(10, "test", "");
        Open();
        Swipe(1);
        view.constructBtn.onClick.Invoke();
        Assert.False(ProgressCokies.shop.cars[1].building);

        // At 20 prints the build starts and is due about 1200 seconds later; the range allows for
        // the time the test itself takes.
        ProgressCokies.shop.cars[1].BluePrint = 20;
        view.constructBtn.onClick.Invoke();
        Assert.True(ProgressCokies.shop.cars[1].building);
        Assert.InRange((ProgressCokies.shop.cars[1].constructTime - DateTime.UtcNow).TotalSeconds, 1190, 1200);
        PlayerLoop.RunFrames(1);
        // Finishing the build now is priced at 19 gold. With only the 10 gold added earlier, Buy
        // sends the player to the gold tab on card 3 and the finish time stays the same.
        Assert.Equal("19", view.PriceText.text);
        DateTime ready = ProgressCokies.shop.cars[1].constructTime;
        view.BuyBtn.onClick.Invoke();
        Assert.Equal(new[] { (int)SCRShopMagazine.eTypePurchases.Prem, 3 }, Shop());
        Assert.Equal(ready, ProgressCokies.shop.cars[1].constructTime);
        // With 20 more, 30 gold less 19 leaves 11 and the build is finished.
        ProgressCokies.shop.AddPremMoney(20, "test", "");
        view.BuyBtn.onClick.Invoke();
        Assert.Equal(11, ProgressCokies.shop.premMoney);
        PlayerLoop.RunFrames(2);
        // Once finished, the build button delivers the car; BlockChange holds the car switch and
        // is clear after 120 frames.
        Assert.True(view.buildBtn.gameObject.activeSelf);
        view.buildBtn.onClick.Invoke();
        Assert.True(ProgressCokies.shop.cars[1].bought);
        Assert.False(ProgressCokies.shop.cars[1].building);
        Assert.True(view.BlockChange);
        PlayerLoop.RunFrames(120);
        Assert.False(view.BlockChange);
    }

    [Fact]
    public void BossCarCooldownIsCutByAVideoAndSkippedWithGold()
    {
        GlobalGame.Init();
        ProgressCokies.Shop.Car boss = ProgressCokies.shop.cars[5];
        Assert.True(boss.isSpecialCar);
        boss.bought = true;
        boss.timeNextPlay = DateTime.UtcNow.AddMinutes(45);
        Open();
        Swipe(5);
        Assert.True(view.SkipBossCar.gameObject.activeSelf);
        // The video cuts the 45-minute cooldown to between 14 and 15 minutes, and the skip is then
        // priced at 15 gold.
        Get<Button>(view.SkipBossCar, "btnWatch").onClick.Invoke();
        PlayerLoop.RunFrames(2);
        Assert.InRange((boss.timeNextPlay - DateTime.UtcNow).TotalMinutes, 14, 15);
        Assert.Equal("15", Get<Text>(view.SkipBossCar, "_priceSkip").text);

        // With 20 gold, the skip leaves 5 and ends the cooldown.
        ProgressCokies.shop.AddPremMoney(20, "test", "");
        Get<Button>(view.SkipBossCar, "btnSkip").onClick.Invoke();
        Assert.Equal(5, ProgressCokies.shop.premMoney);
        Assert.True(boss.timeNextPlay < DateTime.UtcNow);
        // A boss car that can drive is kept as the chosen car, while the chosen non-boss car stays
        // 0.
        GUIUpperPanel.Instance.backButton.onClick.Invoke();
        PlayerLoop.RunFrames(300);
        Assert.Equal(5, ProgressCokies.progressGame.choosenCar);
        Assert.Equal(0, ProgressCokies.progressGame.choosenNoBossCar);
    }

    // A mission started with the boss car sends it to cool down for its TimeReload; the next start takes the car chosen
    // before it, the garage offers the skip, and leaving the app schedules the notice of its end.
    [Fact]
    public void BossCarCoolsDownFromTheMissionItStartsAndTheNextTakesTheCarBeforeIt()
    {
        GlobalGame.Init();
        ProgressCokies.shop.cars[2].bought = ProgressCokies.shop.cars[5].bought = true;
        ProgressCokies.progressGame.choosenNoBossCar = 2;
        ProgressCokies.progressGame.choosenCar = 5;
        int fuel = ProgressCokies.progressGame.CountFuel;
        // The 59 to 60 minute range allows for the time the test itself takes, and the fuel taken
        // is car 5's own need.
        Assert.True(MANLevelBuilder.LoadLevel(1));
        Assert.InRange((ProgressCokies.shop.cars[5].timeNextPlay - DateTime.UtcNow).TotalMinutes, 59, 60);
        Assert.Equal(5, ProgressCokies.progressGame.choosenCar);
        Assert.Equal(fuel - DPGameConfig.GetNeedFuel(5), ProgressCokies.progressGame.CountFuel);
        PlayerLoop.RunFrames(60);

        DateTime cooled = ProgressCokies.shop.cars[5].timeNextPlay;
        fuel = ProgressCokies.progressGame.CountFuel;
        // The next load takes car 2, the chosen non-boss car, leaves the boss car's cooldown
        // unchanged and charges car 2's fuel.
        Assert.True(MANLevelBuilder.LoadLevel(1));
        Assert.Equal(2, ProgressCokies.progressGame.choosenCar);
        Assert.Equal(cooled, ProgressCokies.shop.cars[5].timeNextPlay);
        Assert.Equal(fuel - DPGameConfig.GetNeedFuel(2), ProgressCokies.progressGame.CountFuel);
        PlayerLoop.RunFrames(60);

        // Sending a focus loss to the notification wrapper's object schedules the boss car notice.
        NotificationWrapper.Init().SendMessage("OnApplicationFocus", false);
        Assert.Contains(MeBlueLocalNotification.LocalNotification.Scheduled, n => n.id == NotificationWrapper.IDBOSSCARCOMPLETE);
        // All notices are cancelled so no other test sees this one.
        MeBlueLocalNotification.LocalNotification.CancelAllNotification();
        Open();
        Swipe(5);
        Assert.True(view.SkipBossCar.gameObject.activeSelf);
    }

    // After a boss win the garage asks for a rating once, unless the player has rated.
    [Theory]
    [InlineData(false, true)]
    [InlineData(true, false)]
    public void GarageAsksForARatingAfterABossWinUnlessRated(bool rated, bool asked)
    {
        GlobalGame.Init();
        ProgressCokies.progressGame.ShowRateUs = true;
        ProgressCokies.progressGame.rated = rated;
        Open();
        Assert.Equal(asked, view.rateusWindow.gameObject.activeSelf);
        // The flag is cleared either way, so the garage asks only once.
        Assert.False(ProgressCokies.progressGame.ShowRateUs);
    }

    [Fact]
    public void PreviewPhotoIsCombinedAndSharedThroughFacebook()
    {
        // Logged out first, so the share has to log in.
        if (FBLeaderboard.IsUserLoggedIn) FBLeaderboard.LogOut();
        Open();
        GUIPhotoWindow photo = model.snapshotManager.photoWindow;
        photo.gameObject.SetActive(false);
        photo.goSucces.SetActive(false);
        // The raw image gets 100 by 100, the icon 20 by 20, the render texture 8 by 8 and the icon
        // a 2 by 2 red sprite, so the combined photo has known pixels to check.
        var rawRect = photo.renderTexture.gameObject.AddComponent<RectTransform>();
        rawRect.sizeDelta = new Vector2(100, 100);
        photo.icoTexture.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(20, 20);
        photo.renderTexture.texture = new RenderTexture(8, 8, 0);
        var logo = new Texture2D(2, 2);
        for (int i = 0; i < 4; i++) logo.SetPixel(i % 2, i / 2, Color.red);
        photo.icoTexture.sprite = Sprite.Create(logo, new Rect(0, 0, 2, 2), Vector2.zero);
        List<string> posts = SPFacebook.Instance.Posts;
        int before = posts.Count;

        // Preview mode shows the capture button. After capturing and two frames, the window shows
        // the combined newTexture, red at (2, 3) and clear at (0, 0).
        view.previewButton.onClick.Invoke();
        Assert.True(model.rotator.PreviewMode);
        Assert.True(model.snapshotManager.captureButton.gameObject.activeSelf);
        model.snapshotManager.captureButton.onClick.Invoke();
        PlayerLoop.RunFrames(2);
        Assert.True(photo.gameObject.activeSelf);
        Assert.Same(photo.newTexture, photo.renderTexture.texture);
        Assert.Equal(Color.red, photo.newTexture.GetPixel(2, 3));
        Assert.Equal(Color.clear, photo.newTexture.GetPixel(0, 0));

        photo.content.text = "my car";
        // The first share posts nothing at once: the post appears a frame later, after the
        // Facebook login, and then the success note shows and the window closes.
        photo.shareButton.onClick.Invoke();
        Assert.Equal(before, posts.Count);
        PlayerLoop.RunFrames(1);
        Assert.True(FBLeaderboard.IsUserLoggedIn);
        Assert.Equal(new[] { "my car" }, posts.GetRange(before, posts.Count - before));
        Assert.True(photo.goSucces.activeSelf);
        Assert.False(photo.gameObject.activeSelf);

        // Already logged in, the second share posts within the same call, with no frame run.
        photo.goSucces.SetActive(false);
        model.snapshotManager.captureButton.onClick.Invoke();
        PlayerLoop.RunFrames(2);
        photo.content.text = "again";
        photo.shareButton.onClick.Invoke();
        Assert.Equal("again", posts[posts.Count - 1]);
        Assert.Equal(before + 2, posts.Count);
        Assert.True(photo.goSucces.activeSelf);
        FBLeaderboard.LogOut();

        // A second press on preview leaves preview mode.
        view.previewButton.onClick.Invoke();
        Assert.False(model.rotator.PreviewMode);
    }

    // The shop that a transition opened (its tab and picked card); its back button then returns to the garage.
    int[] Shop()
    {
        // Three frames let the transition finish. The tab index is the tab whose arrow is shown,
        // and the card index is the slot whose selector is shown.
        PlayerLoop.RunFrames(3);
        Assert.False((bool)transiting.GetValue(null));
        GUIUpperPanel upper = GUIUpperPanel.Instance;
        Assert.Equal(GUIUpperPanel.eTypePanel.Shop, upper.typePanel);
        int[] shown = { upper._newShopPanel.typeButton.FindIndex(b => b.ArrowClick.activeSelf), Get<List<GUISlotMagazine>>(upper._newShopPanel, "slots").FindIndex(s => s.Selector.activeSelf) };
        upper.backShopButton.onClick.Invoke();
        PlayerLoop.RunFrames(3);
        Assert.Equal(GUIUpperPanel.eTypePanel.Garage, upper.typePanel);
        Assert.False(upper._newShopPanel.gameObject.activeSelf);
        return shown;
    }

    // Back from the shop the garage shows the car again with no buy panel, so each try opens the panel anew.
    [Fact]
    public void ShortOfCoinsGoldOrBlueprintsTheShopOpensAndNothingIsSpent()
    {
        GlobalGame.Init();
        ProgressCokies.shop.SetMoney(10, "test", "");
        ProgressCokies.shop.bluePrintArmor = 1;
        ProgressCokies.Shop.Car boss = ProgressCokies.shop.cars[5];
        boss.bought = true;
        boss.armorProgress = 3;
        DateTime cooldown = boss.timeNextPlay = DateTime.UtcNow.AddMinutes(45);
        Open();
        var panel = Get<GUIGarageBuyPanelNew>(view, "_buyPanelNew");
        Action armor = () =>
        {
            Get<Button>(Get<object>(view, "_armorUpgrade"), "button").onClick.Invoke();
            PlayerLoop.RunFrames(1);
        };
        // With 10 coins and one print the player is short of coins, so the coins tab opens on card
        // 0.
        armor();
        Get<Button>(panel, "_buyUpgrade").onClick.Invoke();
        Assert.Equal(new[] { (int)SCRShopMagazine.eTypePurchases.Coins, 0 }, Shop());

        // SetMoney adds, so the balance is now 100, and with no armor print both Buy and Find open
        // the blueprint tab on card 1.
        ProgressCokies.shop.SetMoney(90, "test", "");
        ProgressCokies.shop.bluePrintArmor = 0;
        armor();
        Get<Button>(panel, "_buyUpgrade").onClick.Invoke();
        Assert.Equal(new[] { (int)SCRShopMagazine.eTypePurchases.BluePrint, 1 }, Shop());
        armor();
        Get<Button>(panel, "_findBluePrint").onClick.Invoke();
        Assert.Equal(new[] { (int)SCRShopMagazine.eTypePurchases.BluePrint, 1 }, Shop());
        // With no missions won, finding parts names no map.
        Assert.Equal(string.Empty, LogicCrossMenu.MapLoadBlFind);

        // The boss car's upgrade is paid in gold and none is held, so both its Buy and its
        // cooldown skip open the gold tab on card 3.
        Swipe(5);
        armor();
        Get<Button>(panel, "_buyUpgrade").onClick.Invoke();
        Assert.Equal(new[] { (int)SCRShopMagazine.eTypePurchases.Prem, 3 }, Shop());
        Get<Button>(view.SkipBossCar, "btnSkip").onClick.Invoke();
        Assert.Equal(new[] { (int)SCRShopMagazine.eTypePurchases.Prem, 3 }, Shop());

        // Nothing was spent: the coins add up to 10 + 90 = 100, and gold, prints, timers and the
        // cooldown are as they were set.
        Assert.Equal(100, ProgressCokies.shop.Money);
        Assert.Equal(0, ProgressCokies.shop.premMoney);
        Assert.Equal(0, ProgressCokies.shop.bluePrintArmor);
        Assert.Empty(ProgressCokies.shop.upgrades);
        Assert.Equal(cooldown, boss.timeNextPlay);
    }

    [Fact]
    public void FindPartsSendsThePlayerToTheMapOfMissionsThatDropThem()
    {
        GlobalGame.Init();
        ProgressCokies.shop.SetMoney(100, "test", "");
        // Missions 1 to 4 are open and won, which is not yet enough for the find button.
        foreach (int id in new[] { 1, 2, 3, 4 })
        {
            ProgressCokies.Levels.LevelsItem won = ProgressCokies.levels.GetLevelByID(id);
            won.isOpen = won.won = true;
        }
        Open();
        Button find = Get<Button>(Get<GUIGarageBuyPanelNew>(view, "_buyPanelNew"), "_findBluePrint");
        Action armor = () =>
        {
            Get<Button>(Get<object>(view, "_armorUpgrade"), "button").onClick.Invoke();
            PlayerLoop.RunFrames(1);
        };
        armor();
        Assert.False(find.gameObject.activeSelf);
        // The button shows from the fifth mission won.
        ProgressCokies.levels.GetLevelByID(5).won = true;
        armor();
        Assert.True(find.gameObject.activeSelf);
        find.onClick.Invoke();
        PlayerLoop.RunFrames(300);
        Assert.Equal("Armor", LogicCrossMenu.MapLoadBlFind);
        Assert.Equal(MANGameManager.eStates.Map, MANGameManager.CurrentState);
        Assert.Equal("CrossMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void OnlyOpenMissionsWithTheBlueprintStillAheadCountForFindParts()
    {
        // The panel sits on an inactive object, so its start-up does not run and only
        // IsFindBluePrintInReward is tested.
        GlobalGame.Init();
        var go = new GameObject("Panel");
        go.SetActive(false);
        var panel = go.AddComponent<GUIGarageBuyPanelNew>();
        // With every mission closed none counts. Mission 1 open counts for armor prints but not
        // for fuel, and it still counts with rewardBluePrint at 0 or 1 but not at 2.
        foreach (ProgressCokies.Levels.LevelsItem l in ProgressCokies.levels.levelTasks) l.isOpen = false;
        ProgressCokies.Levels.LevelsItem level = ProgressCokies.levels.GetLevelByID(1);
        Assert.False(panel.IsFindBluePrintInReward("BluePrintArmor"));
        level.isOpen = true;
        Assert.True(panel.IsFindBluePrintInReward("BluePrintArmor"));
        Assert.False(panel.IsFindBluePrintInReward("BluePrintFuel"));
        level.rewardBluePrint = 1;
        Assert.True(panel.IsFindBluePrintInReward("BluePrintArmor"));
        level.rewardBluePrint = 2;
        Assert.False(panel.IsFindBluePrintInReward("BluePrintArmor"));
    }

    [Fact]
    public void BossCarIsShownOnceBuiltAndBackKeepsTheCarForLockedOrCoolingOnes()
    {
        GlobalGame.Init();
        Open();
        // Without the boss car five cars are loaded; a sixth appears once the boss car is bought.
        Assert.Equal(5, model.CarsLoad.Count);
        // Car 3 is not owned, so going back keeps car 0.
        Swipe(3);
        GUIUpperPanel.Instance.backButton.onClick.Invoke();
        PlayerLoop.RunFrames(300);
        Assert.Equal(0, ProgressCokies.progressGame.choosenCar);

        // The bought boss car that is still cooling down is not taken either, and car 0 stays
        // chosen.
        ProgressCokies.shop.cars[5].bought = true;
        ProgressCokies.shop.cars[5].timeNextPlay = DateTime.UtcNow.AddMinutes(10);
        Open();
        Assert.Equal(6, model.CarsLoad.Count);
        Swipe(5);
        GUIUpperPanel.Instance.backButton.onClick.Invoke();
        PlayerLoop.RunFrames(300);
        Assert.Equal(0, ProgressCokies.progressGame.choosenCar);
    }

    [Fact]
    public void UpgradeMarkersTellWhatThePlayerCanPayAndMaxedPartsHaveNoBuy()
    {
        GlobalGame.Init();
        ProgressCokies.Shop.Car car = ProgressCokies.shop.cars[0];
        // Speed at 4 is full, so its button later opens no panel.
        car.speedProgress = 4;
        ProgressCokies.shop.SetMoney(50, "test", "");
        ProgressCokies.shop.bluePrintArmor = 1;
        ProgressCokies.shop.bluePrintDamage = 1;
        Open();
        Func<GUIGarageModel.MarkerUpgrade, GUIGarageModel.MarkerUpgrade.ETypeMarker> shown =
            m => m.Markers.Find(x => x.go.activeSelf).type;
        // Markers are added after Open, one object per marker type on each of the four markers;
        // the next frame switches on the one matching what the player can pay.
        foreach (GUIGarageModel.MarkerUpgrade m in new[] { model.MarkerArmor, model.MarkerDamage, model.MarkerSpeed, model.MarkerFuel })
            foreach (GUIGarageModel.MarkerUpgrade.ETypeMarker type in Enum.GetValues(typeof(GUIGarageModel.MarkerUpgrade.ETypeMarker)))
                m.Markers.Add(new GUIGarageModel.MarkerUpgrade.MarkerStruct { type = type, go = new GameObject(type.ToString()) });
        ProgressCokies.shop.bluePrintSpeed = 5;
        PlayerLoop.RunFrames(1);
        Assert.Equal(GUIGarageModel.MarkerUpgrade.ETypeMarker.green, shown(model.MarkerArmor));
        Assert.Equal(GUIGarageModel.MarkerUpgrade.ETypeMarker.yellow, shown(model.MarkerFuel));
        // Taking one coin leaves 49, just under the 50-coin armor price read in the upgrade test,
        // and the markers are expected to change as checked below.
        ProgressCokies.shop.SetMoney(-1, "test", "");
        PlayerLoop.RunFrames(1);
        Assert.Equal(GUIGarageModel.MarkerUpgrade.ETypeMarker.blue, shown(model.MarkerDamage));
        Assert.Equal(GUIGarageModel.MarkerUpgrade.ETypeMarker.none, shown(model.MarkerFuel));
        Assert.Equal(GUIGarageModel.MarkerUpgrade.ETypeMarker.none, shown(model.MarkerSpeed));

        var panel = Get<GUIGarageBuyPanelNew>(view, "_buyPanelNew");
        Get<Button>(Get<object>(view, "_speedUpgrade"), "button").onClick.Invoke();
        Assert.False(panel.gameObject.activeSelf);
        // The damage panel opens, but its buy button is not interactable.
        Get<Button>(Get<object>(view, "_damageUpgrade"), "button").onClick.Invoke();
        Assert.True(panel.gameObject.activeSelf);
        Assert.False(Get<Button>(panel, "_buyUpgrade").interactable);
    }

    [Fact]
    public void BossCarUpgradesArePaidInGold()
    {
        GlobalGame.Init();
        ProgressCokies.Shop.Car boss = ProgressCokies.shop.cars[5];
        boss.bought = true;
        boss.armorProgress = 3;
        ProgressCokies.shop.SetMoney(100, "test", "");
        ProgressCokies.shop.AddPremMoney(50, "test", "");
        ProgressCokies.shop.bluePrintArmor = 4;
        Open();
        Swipe(5);
        // The boss car's upgrade from armor 3 takes 40 gold (50 to 10) and all 4 armor prints,
        // takes no coins, and runs for 1800 seconds.
        BuyArmor();
        Assert.Equal(10, ProgressCokies.shop.premMoney);
        Assert.Equal(100, ProgressCokies.shop.Money);
        Assert.Equal(0, ProgressCokies.shop.bluePrintArmor);
        Assert.Equal(1800f, ProgressCokies.shop.upgrades[0].totalTime);
    }

    [Fact]
    public void BossCarIsPaidWithGoldAndStartsWithThreeUpgrades()
    {
        GlobalGame.Init();
        ProgressCokies.progressGame.lastid = 1;
        // One print is enough for the boss car, which is paid in gold, so pay-and-construct shows
        // instead of construct.
        ProgressCokies.shop.cars[5].BluePrint = 1;
        ProgressCokies.shop.AddPremMoney(100, "test", "");
        Open();
        Swipe(5);
        Assert.True(view.payAndConstruct.gameObject.activeSelf);
        Assert.False(view.constructBtn.gameObject.activeSelf);
        view.payAndConstruct.onClick.Invoke();
        Assert.Equal(new[] { (int)SCRShopMagazine.eTypePurchases.Prem, 3 }, Shop());
        Assert.False(ProgressCokies.shop.cars[5].bought);
        // With 350 gold the car costs 300, leaving 50; with only 100 before, the press had opened
        // the gold tab instead.
        ProgressCokies.shop.AddPremMoney(250, "test", "");
        view.payAndConstruct.onClick.Invoke();
        Assert.Equal(50, ProgressCokies.shop.premMoney);
        ProgressCokies.Shop.Car boss = ProgressCokies.shop.cars[5];
        Assert.True(boss.bought);
        // The boss car comes with all four parts at 3, and the first two star effects are shown.
        Assert.Equal(new[] { 3, 3, 3, 3 }, new[] { boss.armorProgress, boss.damageProgress, boss.speedProgress, boss.fuelProgress });
        Assert.Equal(new[] { true, true, false, false }, view.Stars.StarItems.ConvertAll(i => i.ActiveGo.activeSelf).ToArray());
        Assert.Equal("+10%", view.Stars.StarItems[0].Value.text);
    }
}
