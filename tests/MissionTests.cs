/*
 * Xunit tests that drive the game's menus by invoking button onClick handlers and then check the
 * saved progress, the scenes loaded and the UI text that result. The constructor records each
 * loaded scene name in `loaded`, initialises the game and activates an upper panel. Helpers then
 * build either the CrossMenu scene (saloon task givers and world map), the race scene of mission 2
 * with its pre-race briefing, or a shop panel, and `Won` marks missions as won so that rewards and
 * later missions can be reached. After each tap, tests run frames through PlayerLoop.RunFrames so
 * that deferred work and scene loads complete before the ProgressCokies state is asserted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Saloon task givers, saloon rewards, world map, briefing and mission start, pre-race boosters.
public class MissionTests : Scene
{
    /// <summary>
    /// Scene names in load order. Tests join them with spaces and compare against strings such as
    /// "Empty Lvl_01_02", so both the intermediate scene and the order of loads are checked. An
    /// empty list joins to "".
    /// </summary>
    readonly List<string> loaded = new List<string>();

    public MissionTests()
    {
        // Subscribed before anything in a test can load a scene, so the first load is recorded
        // too.
        SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.name);
        GlobalGame.Init();
        // This keeps an upper panel present for tests that reach GUIUpperPanel.Instance, such as
        // the fuel-shortage test that expects the panel to switch to Shop.
        Activate(Make<GUIUpperPanel>());
    }

    [Fact]
    public void BriefingStartSpendsFuelAndLoadsTheMissionThroughEmpty()
    {
        // With mission 1 won, mission 2 can be briefed. The player starts with 25 fuel here: the
        // assertions below expect 25 − 5 = 20.
        Won(1);
        VisibleCrossMenu menu = Menu();
        menu.SetBriefing(true, 2);
        // The cost shown in the briefing must match what the start button actually spends. The
        // same 5 is counted both in the daily fuel total and in the FuelUsed mission.
        Assert.Equal("-5", Get<Text>(menu.briefWindow, "countFuel").text);

        Get<Button>(menu.briefWindow, "startBtn").onClick.Invoke();
        // 200 frames give the start button's load time to pass through the Empty scene and reach
        // Lvl_01_02.
        PlayerLoop.RunFrames(200);

        Assert.Equal("Empty Lvl_01_02", string.Join(" ", loaded));
        // Mission 2 is driven in car 0. Starting it also records ally index 2 and sets
        // TutorialMapStart.
        Assert.Equal(0, ProgressCokies.progressGame.choosenCar);
        Assert.Equal(20, ProgressCokies.progressGame.CountFuel);
        Assert.Equal(5, ProgressCokies.Daily.fuelUsed.count);
        Assert.Equal(5, ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.FuelUsed).MyValues);
        Assert.Equal(2, ProgressCokies.progressGame.IndexAlly);
        Assert.True(ProgressCokies.progressGame.TutorialMapStart);
    }

    // The path to the last mission, the one raced in car 1 alone: mission 7's saloon prize completes car 1 and opens the
    // garage on it, and mission 8 starts only once car 1 is built.
    [Fact]
    public void TheLastMissionStartsOnlyInCarOneWhichMissionSevensPrizeCompletes()
    {
        // Missions 1–6 end with their prize taken and mission 7 with its prize still waiting, so
        // the saloon offers only mission 7's reward.
        for (int id = 1; id <= 7; id++)
        {
            Won(id);
            ProgressCokies.levels.GetLevelByID(id).tookThePrize = id < 7;
        }
        // Car 1 holds one blueprint, so the "+19" prize takes it to 1 + 19 = 20. The theory below
        // treats 20 as a complete car.
        ProgressCokies.shop.cars[1].BluePrint = 1;
        SaloonMan saloon = Saloon();
        PlayerLoop.RunFrames(10);
        Assert.Equal("+19", Get<GameObject>(saloon, "TextReward").transform.GetChild(1).GetComponent<Text>().text);
        saloon.accept.onClick.Invoke();
        PlayerLoop.RunFrames(200);
        Assert.Equal(20, ProgressCokies.shop.cars[1].BluePrint);
        // A blueprint prize sends the player to the garage via Empty, loaded on car 1.
        Assert.Equal("Empty GarageScene", string.Join(" ", loaded));
        Assert.Equal(1, GUIGarageModel.LoadToCar);

        // Car 1 is complete but not bought. StartFromTheMap clears `loaded` first, so "Empty
        // GarageScene" here means the start went to the garage again instead of the mission, and
        // fuel stays at 25.
        StartFromTheMap(8);
        Assert.Equal("Empty GarageScene", string.Join(" ", loaded));
        Assert.Equal(25, ProgressCokies.progressGame.CountFuel);

        // Once car 1 is bought, the same start loads Lvl_02_06, selects car 1 and spends the
        // amount DPGameConfig.GetNeedFuel(1) returns.
        ProgressCokies.shop.cars[1].bought = true;
        StartFromTheMap(8);
        Assert.Equal("Empty Lvl_02_06", string.Join(" ", loaded));
        Assert.Equal(1, ProgressCokies.progressGame.choosenCar);
        Assert.Equal(25 - DPGameConfig.GetNeedFuel(1), ProgressCokies.progressGame.CountFuel);
    }

    // Back from the garage in the CrossMenu scene, with its upper panel: the briefing of mission id started.
    void StartFromTheMap(int id)
    {
        // Clearing first lets each caller's assertions see only the scenes loaded by this start.
        loaded.Clear();
        Activate(Make<GUIUpperPanel>());
        VisibleCrossMenu menu = Menu();
        menu.SetBriefing(true, id);
        Get<Button>(menu.briefWindow, "startBtn").onClick.Invoke();
        PlayerLoop.RunFrames(200);
    }

    [Fact]
    public void WithTooLittleFuelTheMissionStaysAndTheShopOpens()
    {
        // SetFuel takes a change rather than a total: adding 3 minus the current fuel leaves
        // exactly 3 (from 25 the change is −22). That is below the 5 that mission 1 costs.
        GlobalGame.Instance.SetFuel(3 - ProgressCokies.progressGame.CountFuel, "test", "test");
        // The shop is built on the upper panel's own shop panel, so the Fuel tab's arrow can be
        // checked after the failed start.
        GUIShopMagazine shop = Shop(GUIUpperPanel.Instance._newShopPanel);
        VisibleCrossMenu menu = Menu();
        menu.SetBriefing(true, 1);

        Get<Button>(menu.briefWindow, "startBtn").onClick.Invoke();
        PlayerLoop.RunFrames(200);

        // The start is refused: nothing loads, fuel stays at 3, the upper panel switches to the
        // shop and points at the Fuel tab.
        Assert.Empty(loaded);
        Assert.Equal(3, ProgressCokies.progressGame.CountFuel);
        Assert.Equal(GUIUpperPanel.eTypePanel.Shop, GUIUpperPanel.Instance.typePanel);
        Assert.True(shop.typeButton[(int)SCRShopMagazine.eTypePurchases.Fuel].ArrowClick.activeSelf);
    }

    [Fact]
    public void SaloonTaskGiverGivesTheMissionAndStartsIt()
    {
        // With no mission won, the saloon opens its dialog straight away for mission 1, showing
        // its name, its cost of 5 fuel and its 300 reward.
        SaloonMan saloon = Saloon();
        PlayerLoop.RunFrames(10);

        Assert.True(saloon.dialogWindow.activeSelf);
        Assert.Equal("Bandit road", Get<Text>(saloon, "missionName").text);
        Assert.Equal("-5", saloon.CountFuelTxt.text);
        Assert.Equal("+300", Get<GameObject>(saloon, "TextReward").transform.GetChild(0).GetComponent<Text>().text);
        // Skip shows the whole line at once. The expected text keeps the trailing empty color tag
        // exactly as the dialog writes it.
        saloon.skipText.onClick.Invoke();
        PlayerLoop.RunFrames(3);
        Assert.Equal("Drive to the town.<color=#00000000></color>", saloon.dialogPack.GetChild(0).GetComponent<Text>().text);

        // Accepting opens mission 1 and starts it, taking fuel from 25 to 20.
        saloon.accept.onClick.Invoke();
        PlayerLoop.RunFrames(200);

        Assert.True(ProgressCokies.levels.GetLevelByID(1).isOpen);
        Assert.Equal("Empty Lvl_01_01", string.Join(" ", loaded));
        Assert.Equal(20, ProgressCokies.progressGame.CountFuel);
    }

    [Fact]
    public void SaloonPaysACompletedMissionsReward()
    {
        Won(1);
        // Read before the saloon opens, so the payout can be checked as deltas of 300 coins and 2
        // armor blueprints.
        int money = ProgressCokies.shop.money, armor = ProgressCokies.shop.bluePrintArmor;
        SaloonMan saloon = Saloon();
        PlayerLoop.RunFrames(10);

        Assert.True(saloon.dialogWindow.activeSelf);
        Assert.Equal("+300", Get<GameObject>(saloon, "TextReward").transform.GetChild(0).GetComponent<Text>().text);
        Assert.Equal("+2", Get<GameObject>(saloon, "TextReward").transform.GetChild(1).GetComponent<Text>().text);
        saloon.accept.onClick.Invoke();
        // Paying the reward needs no scene load, so 10 frames are enough.
        PlayerLoop.RunFrames(10);

        Assert.Equal(money + 300, ProgressCokies.shop.money);
        Assert.Equal(armor + 2, ProgressCokies.shop.bluePrintArmor);
        Assert.True(ProgressCokies.levels.GetLevelByID(1).tookThePrize);
    }

    [Fact]
    public void TwoPendingRewardsWaitForTheirGiversToBeTapped()
    {
        // Two won missions with untaken rewards: the saloon keeps its dialog closed and shows
        // child 1 of each giver instead (the reward marker, per CrossMenu's layout).
        Won(1);
        Won(2);
        SaloonMan saloon = Saloon();
        PlayerLoop.RunFrames(10);
        Assert.False(saloon.dialogWindow.activeSelf);
        for (int i = 0; i < 2; i++)
            Assert.True(saloon.parentGO.GetChild(i).GetChild(1).gameObject.activeSelf);

        // Giver 1 stands for mission 2. Its reward "+1" is one car-1 blueprint, as the theory
        // below confirms with held = 0.
        saloon.parentGO.GetChild(1).GetComponent<Button>().onClick.Invoke();
        PlayerLoop.RunFrames(10);
        Assert.Equal("Gang hunt", Get<Text>(saloon, "missionName").text);
        Assert.Equal("+1", Get<GameObject>(saloon, "TextReward").transform.GetChild(0).GetComponent<Text>().text);
    }

    /// <summary>
    /// Case one: with 0 blueprints held, mission 2 pays 1 blueprint, no coins, and loads the
    /// garage. Case two: with 20 held (car complete), it pays 500 coins instead, no blueprint, and
    /// loads nothing. The label shows gained + coins, so "+1" or "+500".
    /// </summary>
    [Theory]
    [InlineData(0, 1, 0)]
    [InlineData(20, 0, 500)]
    public void CarBlueprintRewardLeadsToTheGarageAndIsSubstitutedOnceTheCarIsComplete(int held, int gained, int coins)
    {
        Won(2);
        ProgressCokies.shop.cars[1].BluePrint = held;
        int money = ProgressCokies.shop.money;
        SaloonMan saloon = Saloon();
        PlayerLoop.RunFrames(10);
        Assert.Equal("+" + (gained + coins), Get<GameObject>(saloon, "TextReward").transform.GetChild(0).GetComponent<Text>().text);

        saloon.accept.onClick.Invoke();
        PlayerLoop.RunFrames(200);

        Assert.Equal(held + gained, ProgressCokies.shop.cars[1].BluePrint);
        Assert.Equal(money + coins, ProgressCokies.shop.money);
        // When no scene loads, the joined list is "".
        Assert.Equal(gained > 0 ? "Empty GarageScene" : "", string.Join(" ", loaded));
    }

    [Fact]
    public void MapShowsTheMissionsWithTheirStateRewardsAndDifficulty()
    {
        // Mission 1 is won with rewardBluePrint set to 1. Mission 2 is only activated, not won.
        Won(1);
        ProgressCokies.levels.GetLevelByID(1).rewardBluePrint = 1;
        ProgressCokies.levels.GetLevelByID(2).activatedLevel = true;
        MissionLoadMultiTasks map = CrossMenu(MANGameManager.eStates.Map).ViewObjectCrossmenu.Map;
        PlayerLoop.RunFrames(5);

        // Exactly one card is built, for mission 1.
        PrototypeScript card = Assert.Single(map.ListPrototype);
        Assert.Equal("1. Bandit road", card.NameMission.text);
        // Only the second of the three reward texts is shown, reading "+ 2". One star and one
        // skull are lit.
        Assert.Equal(new[] { false, true, false }, Array.ConvertAll(card._rewardText, t => t.gameObject.activeSelf));
        Assert.Equal("+ 2", card._rewardText[1].text);
        Assert.Equal(new[] { true, false, false }, card.Stars.ConvertAll(star => star.activeSelf));
        Assert.Equal(new[] { true, false, false }, Get<List<Image>>(card.difficulty, "difficulties").ConvertAll(skull => skull.gameObject.activeSelf));
        // The first three map points: missions 1 and 2 are numbered, visible and marked new; the
        // third is hidden with an empty name.
        List<SpamPosition> points = map.PointMap.ListNameScene.GetRange(0, 3);
        Assert.Equal(new[] { "1", "2", "" }, points.ConvertAll(point => point.NamePoint.text));
        Assert.Equal(new[] { true, true, false }, points.ConvertAll(point => point.NewMission.gameObject.activeSelf));
        Assert.Equal(new[] { true, true, false }, points.ConvertAll(point => point.gameObject.activeSelf));
    }

    [Fact]
    public void TappingAnOpenMissionOnTheMapOpensItsBriefing()
    {
        Won(1);
        // Mission 2 is open, so tapping its point (index 1) opens the briefing with ActiveIdTask
        // 2.
        ProgressCokies.levels.GetLevelByID(2).isOpen = true;
        LogicCrossMenu cross = CrossMenu(MANGameManager.eStates.Map);
        PlayerLoop.RunFrames(5);
        Assert.False(cross.ViewObjectCrossmenu.briefWindow.IsActive);

        cross.ViewObjectCrossmenu.Map.PointMap.ListNameScene[1].button.onClick.Invoke();
        PlayerLoop.RunFrames(5);
        Assert.True(cross.ViewObjectCrossmenu.briefWindow.IsActive);
        Assert.Equal(2, cross.ViewObjectCrossmenu.briefWindow.ActiveIdTask);
    }

    [Fact]
    public void MapIgnoresAWonMissionBeforeTheBossAndSendsAnUntakenOneToItsTaskGiver()
    {
        // Mission 1 is won and its prize taken; mission 2 is activated but not taken. The tap on
        // mission 1's card should not open a briefing, while the tap on mission 2's point should
        // send the player to the saloon.
        Won(1);
        ProgressCokies.levels.GetLevelByID(1).tookThePrize = true;
        ProgressCokies.levels.GetLevelByID(2).activatedLevel = true;
        LogicCrossMenu cross = CrossMenu(MANGameManager.eStates.Map);
        MissionLoadMultiTasks map = cross.ViewObjectCrossmenu.Map;
        PlayerLoop.RunFrames(5);

        map.ListPrototype[0].ButtonMission.onClick.Invoke();
        Assert.False(cross.ViewObjectCrossmenu.briefWindow.IsActive);

        map.PointMap.ListNameScene[1].button.onClick.Invoke();
        // 60 frames let the map hand over to the saloon. The saloon then waits with its dialog
        // closed until giver 1 is tapped.
        PlayerLoop.RunFrames(60);
        SaloonMan saloon = cross.Saloon.GetComponent<SaloonMan>();
        Assert.True(saloon.isActiveAndEnabled);
        Assert.False(map.isActiveAndEnabled);
        Assert.False(saloon.dialogWindow.activeSelf);
        saloon.parentGO.GetChild(1).GetComponent<Button>().onClick.Invoke();
        PlayerLoop.RunFrames(10);
        Assert.Equal("Gang hunt", Get<Text>(saloon, "missionName").text);
    }

    [Fact]
    public void TheRaceOpensWithItsBriefingWhereBoostersCostMoreEachTimeGoToTheCarAndCloseStartsTheMotor()
    {
        Won(1);
        Won(2);
        // SetMoney also takes a change, leaving exactly 400 coins. Tests that call
        // AddBoosterMinutes see no video button on any slot, unlike
        // OneRandomBoosterIsFreeForAVideoThenTheOfferCoolsDown, which does not call it.
        ProgressCokies.shop.SetMoney(400 - ProgressCokies.shop.money, "test", "test");
        AdvertWrapper.instance.AddBoosterMinutes();
        GUIBriefingGame brief = Briefing(out CONPlayerControlls car);
        ProgressCokies.GameMission.GameMissionItem used = ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.UseBoosters);
        int rockets = car.Rockets, uses = used.MyValues;
        Assert.Equal(MANGameManager.eStates.BriefGame, MANGameManager.CurrentState);
        // Mission 2's briefing shows the KillEnemies name and hides ToFinish. The names are listed
        // in the order Briefing adds them.
        Assert.Equal(new[] { false, true }, brief.namesMission.ConvertAll(name => name.go.activeSelf));
        Assert.True(brief.listBoosters.TrueForAll(item => item.btn.gameObject.activeSelf && !item.btnWatchVideo.gameObject.activeSelf));

        // Slot 1 (fuel) is tapped twice and slot 2 (rocket) once. Together the taps cost 250,
        // taking money from 400 to 150, and the UseBoosters mission counts 2. Slot 0's untouched
        // price still reads "200".
        brief.listBoosters[1].btn.onClick.Invoke();
        brief.listBoosters[1].btn.onClick.Invoke();
        brief.listBoosters[2].btn.onClick.Invoke();
        Assert.Equal("200", brief.listBoosters[0].price.text);
        Assert.Equal(150, ProgressCokies.shop.money);
        Assert.Equal(uses + 2, used.MyValues);
        // The fuel booster adds 30% of the tank's capacity, and the rocket booster adds 2 rockets.
        // No health booster is given, so only the Fuel and Rocket HUD slots turn on.
        Assert.Equal(car.benzineCapacity * 0.3f, car.boosterFuel);
        Assert.Equal(rockets + 2, car.Rockets);
        Assert.Equal(0f, car.boosterHp);
        Assert.Equal(new[] { false, true, true }, Array.ConvertAll(LogicHUDController.Instance.HUD.Boosters, slot => slot.activeSelf));
        // The motor's audio stays off while the briefing is open and is enabled only when the
        // briefing closes into the Game state.
        Assert.False(car.GetComponents<AudioSource>().Any(motor => motor.enabled));

        brief.btnClose.onClick.Invoke();
        Assert.Equal(MANGameManager.eStates.Game, MANGameManager.CurrentState);
        Assert.True(car.GetComponents<AudioSource>().Any(motor => motor.enabled));
    }

    [Fact]
    public void ABoosterBeyondTheCoinsIsNotGivenAndTheCoinShopOpens()
    {
        Won(1);
        Won(2);
        // 50 coins are too few for the rocket booster.
        ProgressCokies.shop.SetMoney(50 - ProgressCokies.shop.money, "test", "test");
        AdvertWrapper.instance.AddBoosterMinutes();
        GUIBriefingGame brief = Briefing(out CONPlayerControlls car);
        int rockets = car.Rockets;

        brief.listBoosters[2].btn.onClick.Invoke();
        // The refused purchase leaves money, rockets and isBuy unchanged, and opens the game's
        // upper bar and shop with the Coins tab pointed at.
        PlayerLoop.RunFrames(60);
        Assert.Equal(50, ProgressCokies.shop.money);
        Assert.Equal(rockets, car.Rockets);
        Assert.False(brief.listBoosters[2].isBuy);
        Assert.True(brief.upperBarGame.shop.gameObject.activeSelf && brief.upperBarGame.UpperBar.activeSelf);
        Assert.True(brief.upperBarGame.shop.typeButton[(int)SCRShopMagazine.eTypePurchases.Coins].ArrowClick.activeSelf);
    }

    [Fact]
    public void OneRandomBoosterIsFreeForAVideoThenTheOfferCoolsDown()
    {
        Won(1);
        Won(2);
        GUIBriefingGame brief = Briefing(out CONPlayerControlls car);
        int money = ProgressCokies.shop.money, rockets = car.Rockets;
        // Without AddBoosterMinutes, exactly one slot offers a video. The slot index maps to its
        // booster: 0 is health, 1 is fuel, 2 is rockets.
        int slot = brief.listBoosters.FindIndex(item => item.btnWatchVideo.gameObject.activeSelf);
        Assert.Single(brief.listBoosters, item => item.btnWatchVideo.gameObject.activeSelf);

        brief.listBoosters[slot].btnWatchVideo.onClick.Invoke();
        PlayerLoop.RunFrames(10);
        // Only the booster of the offered slot is given, at no cost in coins. Afterwards no slot
        // offers a video.
        Assert.Equal(new[] { slot == 0, slot == 1, slot == 2 }, new[] { car.boosterHp > 0, car.boosterFuel > 0, car.Rockets > rockets });
        Assert.Equal(money, ProgressCokies.shop.money);
        Assert.DoesNotContain(brief.listBoosters, item => item.btnWatchVideo.gameObject.activeSelf);
    }

    [Fact]
    public void AllBoostersAreFreeOnceInTheFirstBriefingAfterTheTutorial()
    {
        // Only mission 1 is won, so this is the first briefing after the tutorial, with
        // takeTutorialBoosters still false.
        Won(1);
        int money = ProgressCokies.shop.money;
        GUIBriefingGame brief = Briefing(out CONPlayerControlls car);
        int rockets = car.Rockets;
        Assert.False(ProgressCokies.progressGame.takeTutorialBoosters);
        Assert.Equal("The first boosters are on the house. Take them all!", Get<Text>(brief.dialogues, "dialogue").text);
        // Until the dialogue's next button is pressed, close is hidden and no slot shows a take or
        // buy button.
        Assert.False(brief.btnClose.gameObject.activeSelf);
        Assert.DoesNotContain(brief.listBoosters, item => item.btnTakeBooster.gameObject.activeSelf || item.btn.gameObject.activeSelf);
        Get<Button>(brief.dialogues, "nextButton").onClick.Invoke();
        PlayerLoop.RunFrames(5);
        // Each slot gets a free take button. Taking all three sets takeTutorialBoosters, shows
        // close and gives every booster without spending money.
        foreach (GUIBriefingGame.BriefBoostersItem item in brief.listBoosters)
        {
            Assert.True(item.btnTakeBooster.gameObject.activeSelf);
            item.btnTakeBooster.onClick.Invoke();
        }

        Assert.True(ProgressCokies.progressGame.takeTutorialBoosters);
        Assert.True(brief.btnClose.gameObject.activeSelf);
        Assert.True(car.boosterHp > 0);
        Assert.Equal(car.benzineCapacity * 0.3f, car.boosterFuel);
        Assert.Equal(rockets + 2, car.Rockets);
        Assert.Equal(money, ProgressCokies.shop.money);
    }

    [Fact]
    public void TheFirstMissionsRaceHasNoBriefingAndStartsTheMotorAtOnce()
    {
        // With no mission won, the briefing stays hidden, the HUD booster panel is off and the
        // race starts at once in the Game state.
        GUIBriefingGame brief = Briefing(out CONPlayerControlls car);
        Assert.False(brief.gameObject.activeSelf);
        Assert.False(LogicHUDController.Instance.HUD.Boosters[0].transform.parent.gameObject.activeSelf);
        Assert.Equal(MANGameManager.eStates.Game, MANGameManager.CurrentState);
        Assert.True(car.GetComponents<AudioSource>().Any(motor => motor.enabled));
    }

    // The race scene of mission 2 as MANLevelBuilder starts it: its Start and Finish markers, the camera, the enemy pool,
    // the HUD with its upper panel and pre-race briefing (three booster slots) and the player car's prefab; activating
    // the level runs the HUD load and MANRaceManager.SetAllElements, which opens the briefing once a mission is won.
    // Mission 2 is driven in the player's own car 0.
    GUIBriefingGame Briefing(out CONPlayerControlls car)
    {
        // LoadLevel returns true and loads Lvl_01_02 via Empty. The objects below are then added
        // to that scene by hand.
        Assert.True(MANLevelBuilder.LoadLevel(2, false));
        PlayerLoop.RunFrames(200);
        Assert.Equal("Empty Lvl_01_02", string.Join(" ", loaded));
        Activate(Make<GUIUpperPanel>());
        new GameObject("start") { tag = "Start" };
        // The finish is placed 200 units along x from a start at the origin.
        new GameObject("finish") { tag = "Finish" }.transform.position = new Vector3(200, 0, 0);
        CONCameraController cam = Make<CONCameraController>();
        cam.tag = "MainCamera";
        cam.gameObject.AddComponent<Camera>();
        Activate(cam);
        new GameObject("pool").AddComponent<CarPoolEnemy>();
        LogicHUDController hud = Make<LogicHUDController>();
        // The briefing is a child of the HUD and is its brifWindows, so the HUD load is what opens
        // it.
        GUIBriefingGame brief = hud.brifWindows = Make<GUIBriefingGame>(hud.transform);
        hud.gameObject.AddComponent<RectTransform>();
        hud.HUD.gameObject.AddComponent<RectTransform>();
        Fill(hud.HUD, hud.HUD.transform);
        // Slot order Health, Fuel, Rocket matches the booster indices used by the tests, e.g.
        // [false, true, true] means fuel and rocket are shown.
        hud.HUD.Boosters = new[] { "Health", "Fuel", "Rocket" }.Select(n => Child(hud.HUD.transform, n).gameObject).ToArray();
        // All slots start hidden, so any slot that is visible later was turned on by a booster.
        Array.ForEach(hud.HUD.Boosters, slot => slot.SetActive(false));
        Fill(brief.startBriefing, brief.startBriefing.transform);
        Fill(brief.upperBarGame, brief.upperBarGame.transform);
        Shop(brief.upperBarGame.shop);
        Fill(brief.dialogues, brief.dialogues.transform);
        Fill(brief.noVideoAvailable, brief.noVideoAvailable.transform);
        // Three booster items, matching the three HUD slots in the same order.
        for (int i = 0; i < 3; i++)
        {
            var item = new GUIBriefingGame.BriefBoostersItem();
            Fill(item, brief.transform);
            brief.listBoosters.Add(item);
        }
        foreach (MANTaskManager.eTypeTask task in new[] { MANTaskManager.eTypeTask.ToFinish, MANTaskManager.eTypeTask.KillEnemies })
        {
            Text name = Child(brief.transform, task.ToString(), typeof(Text)).GetComponent<Text>();
            brief.namesMission.Add(new GUIBriefingGame.MissionNames { go = name.gameObject, missionName = name, typeTask = task });
        }
        // Two task texts go under TaskParent and two under TaskParentPause.
        for (int i = 0; i < 4; i++)
            Child((i < 2 ? hud.HUD.TaskParent : hud.HUD.TaskParentPause).transform, "Task", typeof(Text));
        // Both health bars are moved under a shared Frame that carries its own RectTransform and
        // Image.
        foreach (Image bar in new[] { hud.HUD.HpBarImage, hud.HUD.SupportHpBar })
            bar.transform.SetParent(Child(hud.transform, "Frame", typeof(RectTransform), typeof(Image)).transform, false);
        hud.HUD.StatPlayer.AddComponent<RectTransform>();
        hud.HUD.PauseObject.AddComponent<Animator>();
        Activate(hud.HUD);
        Activate(hud);
        // The player car is built on the prefab of config car 0, without wheels. Its private
        // _controlls field is pointed at the vehicle controller.
        var prefab = Resources.Load(ConfigLoader.CarUpgrade.Cars[0].CarPath) as GameObject;
        var engine = prefab.AddComponent<Lorvizo.Car2D.Modules.Engine>();
        var vehicle = prefab.AddComponent<CONVehicleController>();
        vehicle.wheels = new WheelCollider[0];
        vehicle.EngineModule = engine;
        Fill(vehicle, prefab.transform);
        CONPlayerControlls player = prefab.AddComponent<CONPlayerControlls>();
        Fill(player, prefab.transform);
        Fill(player.skinner, prefab.transform);
        Set(player, "_controlls", vehicle);
        // The level stays inactive until both managers are added. Unity runs Awake on an inactive
        // GameObject's components only when it is activated, so each manager can find the other
        // when it starts.
        var level = new GameObject("level");
        level.SetActive(false);
        level.AddComponent<MANRaceManager>();
        level.AddComponent<MANLevelBuilder>().NameParallax = "";
        level.SetActive(true);
        PlayerLoop.RunFrames(5);
        // Read after 5 frames, once the level has spawned the player from the prefab.
        car = MANBaseManager.Instance.playerControlls;
        return brief;
    }

    // A shop panel as the scene holds it: its slot prototype, best offer, megapacks and a tab for each kind of purchase.
    static GUIShopMagazine Shop(GUIShopMagazine shop)
    {
        Fill(shop, shop.transform);
        // The slot prototype, best offer window and megapack window are filled like the shop
        // itself. The megapack list starts empty.
        foreach (Component part in new Component[] { Get<GUISlotMagazine>(shop, "prototype"), shop.BestOfferWindow, shop.MegaPack })
            Fill(part, part.transform);
        shop.MegaPack.megapacks = new List<GUISlotMegapack>();
        // Tests index typeButton by casting a purchase type to int. That relies on each value
        // equalling its position in Enum.GetValues.
        foreach (SCRShopMagazine.eTypePurchases tab in Enum.GetValues(typeof(SCRShopMagazine.eTypePurchases)))
        {
            var button = new GUIShopMagazine.ShopTypeButton { typePanel = tab };
            Fill(button, shop.transform);
            shop.typeButton.Add(button);
        }
        return shop;
    }

    static void Won(int id)
    {
        ProgressCokies.Levels.LevelsItem level = ProgressCokies.levels.GetLevelByID(id);
        // tookThePrize is left untouched, so a won mission's saloon reward stays pending unless a
        // test sets it.
        level.isOpen = level.won = level.winRewardSalon = true;
        level.countWon = 1;
    }

    SaloonMan Saloon()
    {
        return CrossMenu(MANGameManager.eStates.Saloon).Saloon.GetComponent<SaloonMan>();
    }

    // The CrossMenu scene opened on the saloon or the map. The saloon has two task givers, each with its marker, reward
    // marker and hand; the map has a point for each mission and a card prototype.
    internal static LogicCrossMenu CrossMenu(MANGameManager.eStates state)
    {
        // Enters is cleared and StartState set before the menu is made, so each new LogicCrossMenu
        // opens in the requested state.
        LogicCrossMenu.Enters.Clear();
        LogicCrossMenu.StartState = state;
        LogicCrossMenu cross = Make<LogicCrossMenu>();
        cross.ViewObjectCrossmenu = Menu(cross.transform);
        cross.boxRenderer = cross.gameObject.AddComponent<MeshRenderer>();
        cross.tutorial = null;
        SaloonMan saloon = Make<SaloonMan>(cross.transform);
        cross.Saloon = saloon.gameObject;
        Fill(Get<FBSaloonComplete>(saloon, "fbcomplete"), saloon.transform);
        saloon.transformLayout = saloon.parentGO.gameObject.AddComponent<GUITransformLayout>();
        for (int i = 0; i < 2; i++)
        {
            // Each giver gets three marks. Tests read child 1 as the reward marker and tap the
            // giver's Button to open its mission.
            Transform giver = Child(saloon.parentGO, "Giver" + i, typeof(RectTransform), typeof(Button), typeof(Image), typeof(CanvasGroup)).transform;
            for (int j = 0; j < 3; j++)
                Child(giver, "Mark" + j);
            Child(saloon.TaskGiver.transform, "Mark" + i);
            Child(saloon.dialogPack, "Line" + i, typeof(Text));
            Child(Child(Get<GameObject>(saloon, "PrizeZone").transform, "Prize" + i).transform, "Icon", typeof(RawImage));
            Child(Get<GameObject>(saloon, "TextReward").transform, "Count" + i, typeof(Text));
            Get<List<GameObject>>(saloon, "ListDialog").Add(Child(saloon.dialogWindow.transform, "Reward" + i, typeof(Text)).gameObject);
        }
        saloon.accept.gameObject.AddComponent<CanvasGroup>();
        // The dialog starts hidden, so tests can tell whether the saloon opened it itself.
        saloon.dialogWindow.SetActive(false);

        // RealMap is inactive while the map is built inside it.
        cross.ViewObjectCrossmenu.RealMap.SetActive(false);
        MissionLoadMultiTasks map = cross.ViewObjectCrossmenu.Map = Make<MissionLoadMultiTasks>(cross.ViewObjectCrossmenu.RealMap.transform, active: true);
        Set(map, "_saloon", saloon);
        map.Saloon = saloon.gameObject;
        var scroll = Child(map.transform, "Scroll", typeof(ScrollRect)).GetComponent<ScrollRect>();
        // The scroll view sits at sibling index 1 inside the map.
        scroll.transform.SetSiblingIndex(1);
        scroll.content = Child(scroll.transform, "Content", typeof(RectTransform)).GetComponent<RectTransform>();
        map.PointMap.ListNameScene = new List<SpamPosition>();
        // One map point per configured task, in config order. Tests read points by index, where
        // index 1 is mission 2.
        foreach (SCRTasksRelations.TaskItem task in ConfigLoader.TaskRelations.tasks)
        {
            SpamPosition point = Make<SpamPosition>(scroll.content.transform, active: true);
            point.gameObject.AddComponent<RectTransform>();
            point.ListMission.Add(task.name);
            map.PointMap.ListNameScene.Add(point);
        }
        // The holder is inactive, so the card prototype stays out of the live scene while
        // map.Prototype still refers to it.
        var holder = new GameObject("Prefabs");
        holder.SetActive(false);
        PrototypeScript card = Make<PrototypeScript>(holder.transform, active: true);
        card.AvatarsGanters.AddComponent<RawImage>();
        card._rewardText = new Text[3];
        card.chestClose = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            card._rewardText[i] = Child(card.transform, "Count" + i, typeof(Text)).GetComponent<Text>();
            card.chestClose[i] = Child(card.transform, "Chest" + i).gameObject;
            card.Stars.Add(Child(card.transform, "Star" + i).gameObject);
            Get<List<Image>>(card.difficulty, "difficulties").Add(Child(card.difficulty.transform, "Skull" + i, typeof(Image)).GetComponent<Image>());
        }
        map.Prototype = card.gameObject;
        // The CrossMenu is activated only after the saloon and map are fully built.
        Activate(cross);
        return cross;
    }

    static VisibleCrossMenu Menu(Transform parent = null)
    {
        // With no parent, the menu is created inactive and activated only after its briefWindow is
        // attached.
        VisibleCrossMenu menu = Make<VisibleCrossMenu>(parent, active: parent != null);
        menu.briefWindow = Make<GUIBriefingWindow>(menu.transform);
        Activate(menu);
        return menu;
    }

    static void Activate(Component c)
    {
        c.gameObject.SetActive(true);
    }
}
