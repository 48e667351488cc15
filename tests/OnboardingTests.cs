/*
 * Drives the game's onboarding flows in a test scene: the intro level's tutorial and cinematic,
 * the first garage visit, the saloon's hints and rewards, the cross-menu arrows, the garage's
 * context tutorials and the tap-to-continue hint. Helpers such as Car, TutorialLevel, Garage,
 * Saloon and CrossMenu build the objects each scene would hold, usually with Make and Fill. The
 * test then switches the root on and advances frames with PlayerLoop.RunFrames. Saved progress
 * lives in the static ProgressCokies, so tests set flags there before building a scene, and some
 * call ProgressCokies.Load to check what was actually saved. Scene changes are checked by the
 * active scene's name once enough frames have run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Intro tutorial and cinematic, garage onboarding, context tutorials, dialogues.
public class OnboardingTests : Scene
{
    // A car prefab as the game's car prefabs hold it: body, wheel, engine, controller, player controls and skins.
    static void Car(string path)
    {
        var car = Resources.Load<GameObject>(path);
        // A prefab that already has player controls was built by an earlier call. Returning here
        // keeps repeated calls from stacking a second set of components, for example when Garage
        // runs this for every car path and one of them was already prepared.
        if (car.GetComponent<CONPlayerControlls>()) return;
        var wheel = new GameObject("wheel").AddComponent<WheelCollider>();
        wheel.transform.SetParent(car.transform);
        car.AddComponent<BoxCollider>();
        car.AddComponent<Rigidbody>();
        Fill(car.AddComponent<Lorvizo.Car2D.Modules.Engine>(), car.transform, depth: 0, items: 1);
        Fill(car.AddComponent<CONVehicleController>(), car.transform, depth: 0, items: 1);
        car.GetComponent<CONVehicleController>().wheels = new[] { wheel };
        Fill(car.AddComponent<CONSkinnerController>(), car.transform, depth: 0, items: 1);
        Fill(car.AddComponent<ACTRocketLauncher>(), car.transform, depth: 0, items: 1);
        Fill(car.AddComponent<CONPlayerControlls>(), car.transform, depth: 0, items: 1);
    }

    static Collider Body(string name, string tag)
    {
        var car = new GameObject(name) { tag = tag };
        var body = new GameObject("body", typeof(BoxCollider));
        body.transform.SetParent(car.transform);
        return body.GetComponent<Collider>();
    }

    [Fact]
    public void LevelTriggerShowsItsDialogueOnceToThePlayerAndHidesIt()
    {
        GlobalGame.Init();
        LogicHUDController hud = Make<LogicHUDController>(null, "HUD", depth: 2, items: 1);
        hud.HUD.gameObject.SetActive(true);
        hud.gameObject.SetActive(true);
        new GameObject("Level").AddComponent<MANTutorialManager>();
        var trigger = new GameObject("Talk", typeof(BoxCollider)).AddComponent<ELLETECDialogue>();
        trigger.dialogueName = "TutMechanicEnd";
        // Two frames let the tutorial manager and the HUD finish starting up before any trigger is
        // entered.
        PlayerLoop.RunFrames(2);

        // A body that is not tagged Player neither shows a dialogue nor consumes the trigger,
        // which stays active.
        trigger.SendMessage("OnTriggerEnter", Body("rock", "Untagged"));
        Assert.True(trigger.gameObject.activeSelf);
        // The player's entry switches the trigger object off. This is what keeps the same dialogue
        // from being shown a second time.
        trigger.SendMessage("OnTriggerEnter", Body("car", "Player"));
        Assert.False(trigger.gameObject.activeSelf);
        GUIDialogueController dialogue = hud.HUD.dialogue;
        Assert.True(dialogue.gameObject.activeSelf);
        Assert.Equal("She runs again. Go and find them!", dialogue.GetComponentInChildren<Text>().text);

        // No tap is made. After 50 frames the dialogue has set its animator's CloseDialogue flag
        // on its own.
        PlayerLoop.RunFrames(50);
        Assert.True(dialogue.GetComponentInChildren<Animator>().GetBool("CloseDialogue"));

        var typo = new GameObject("Typo", typeof(BoxCollider)).AddComponent<ELLETECDialogue>();
        typo.dialogueName = "TutMechanik";
        Assert.Null(ConfigLoader.Dialogue(typo.dialogueName));
        typo.SendMessage("OnTriggerEnter", Body("car", "Player"));
        Assert.True(typo.gameObject.activeSelf);
    }

    // Lvl_01_00 as the scene and the HUD scene would hold it: camera, start and finish, enemy pool, HUD, level manager.
    static T TutorialLevel<T>(out LogicHUDController hud) where T : MANBaseManager
    {
        // The tutorial car prefab is prepared first, so that the level manager can spawn a working
        // player car from it.
        Car(ConfigLoader.CarUpgrade.PatchTutorialCar);
        new GameObject("Main Camera", typeof(Camera), typeof(CONCameraController)) { tag = "MainCamera" };
        new GameObject("Start") { tag = "Start" };
        // The finish sits at x 500, well ahead of the start, so the intro does not end by reaching
        // it during these tests.
        new GameObject("Finish") { tag = "Finish" }.transform.position = new Vector3(500f, 0f, 0f);
        new GameObject("CarPoolEnemy").AddComponent<CarPoolEnemy>();
        hud = Make<LogicHUDController>(null, "HUD", depth: 2, items: 1);
        hud.HUD.gameObject.SetActive(true);
        hud.gameObject.SetActive(true);
        MANLevelBuilder level = Make<MANLevelBuilder>(null, "Level", depth: 2, items: 1);
        level.NameParallax = "";
        var manager = level.gameObject.AddComponent<T>();
        level.gameObject.SetActive(true);
        return manager;
    }

    [Fact]
    public void IntroTutorialTeachesTheControlsAndSkipLeadsToTheGarage()
    {
        // Boot.Build().TapThrough() returns the scene the first run ends up in; a new player lands
        // on the intro level.
        Assert.Equal("Lvl_01_00", Boot.Build().TapThrough());
        LogicHUDController hud;
        MANTutorialManager tutorial = TutorialLevel<MANTutorialManager>(out hud);
        PlayerLoop.RunFrames(5);
        // Within five frames the tutorial has given the car endless fuel and turned off reviving,
        // so the intro cannot be ended by running dry or by a revive.
        Assert.True(tutorial.playerControlls.infiniteFuel);
        Assert.True(tutorial._playerManager.disableRevive);

        var tip = new GameObject("Tip", typeof(BoxCollider)).AddComponent<ELLETECTutorial>();
        tip.type = ELLETECTutorial.eTypeTutorialTip.Rocket;
        // Handing the tip the collider found under the player's car makes it behave as if the
        // player drove into it.
        tip.SendMessage("OnTriggerEnter", tutorial.playerControlls.GetComponentInChildren<Collider>());
        PlayerLoop.RunFrames(150);
        // After 150 frames inside a rocket tip, game time has been slowed almost to a stop while
        // the tip waits for its action.
        Assert.True(Time.timeScale < 0.001f);
        // Only the event that matches the tip's type passes it; "Gas" leaves the passed list
        // empty.
        tutorial.OnEventValue("Gas");
        Assert.Empty(tutorial.passedTutorials);
        tutorial.OnEventValue("Rocket");
        Assert.Equal(ELLETECTutorial.eTypeTutorialTip.Rocket, Assert.Single(tutorial.passedTutorials));
        PlayerLoop.RunFrames(120);
        Assert.Equal(MANBaseManager.MAXTIMESCALE, Time.timeScale, 2);
        // Entering the same tip again after it was passed leaves time at full speed, so each tip
        // teaches once.
        tip.SendMessage("OnTriggerEnter", tutorial.playerControlls.GetComponentInChildren<Collider>());
        PlayerLoop.RunFrames(30);
        Assert.Equal(MANBaseManager.MAXTIMESCALE, Time.timeScale, 2);

        // The skip button's handler leaves the intro; within five frames the garage scene is
        // active.
        hud.HUD.SkipCinematics.onClick.Invoke();
        PlayerLoop.RunFrames(5);
        Assert.Equal("GarageScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void WreckedIntroCarLeadsThroughTheFamilyLostScreenToTheGarage(bool cinematic)
    {
        Assert.Equal("Lvl_01_00", Boot.Build().TapThrough());
        LogicHUDController hud;
        // The theory runs once with each intro manager. The cast gives both arms of the
        // conditional the common base type.
        MANBaseManager level = cinematic ? (MANBaseManager)TutorialLevel<MANCinematicsManager>(out hud) : TutorialLevel<MANTutorialManager>(out hud);
        PlayerLoop.RunFrames(5);

        // Damage far above any health wrecks the car. After 30 frames the intro scene is still
        // active (the family-lost screen), and by 90 frames in all the garage has loaded.
        level.playerControlls.SetDamage(1e6f);
        PlayerLoop.RunFrames(30);
        Assert.Equal("Lvl_01_00", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        PlayerLoop.RunFrames(60);
        Assert.Equal("GarageScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    // Once the opening animation ends, the player drives at half health and the intro ends when hits bring it to MinHp.
    [Fact]
    public void IntroHandsOverAtHalfHealthAndEndsOnlyWhenHitsBringItToTheMinimum()
    {
        Assert.Equal("Lvl_01_00", Boot.Build().TapThrough());
        LogicHUDController hud;
        MANTutorialManager tutorial = TutorialLevel<MANTutorialManager>(out hud);
        PlayerLoop.RunFrames(5);
        CONPlayerControlls car = tutorial.playerControlls;
        // The opening animation leaves the camera behind the car when it ends.
        Camera.main.transform.position = new Vector3(-20f, 0f, 0f);
        PlayerLoop.RunFrames(2);
        // Setting animationStartEnded ends the opening animation by hand. The loop then waits at
        // most 600 frames for the hand-over, which turns auto-acceleration off.
        tutorial.animationStartEnded = true;
        for (int i = 0; i < 600 && car.autoAccelerating; i++) PlayerLoop.RunFrames(1);
        Assert.False(car.autoAccelerating);
        Assert.Equal(car.MaxHealth / 2, car.Health);
        // Worked numbers: the car starts the driving part at MaxHealth / 2, and its MinHp floor is
        // 500, which the later damage steps are measured against.
        Assert.Equal(500, car.MinHp);

        RaceTests.Shooter();
        // The enemy health bar's template, as the HUD scene holds it.
        hud.HUD.HpEnemyBar = null;
        // A Fill image goes under the player's health bar, so the HUD has a bar template to build
        // the enemy bar from now that HpEnemyBar is cleared.
        new GameObject("Fill", typeof(RectTransform), typeof(Image)).transform.SetParent(hud.HUD.HpBarImage.transform);
        CONEnemyShootable shooter = MANSpawnerManager.SpawnEnemyVehicle(0, 1, new Vector3(40f, 0f, 0f), 1000f);
        Assert.Contains(car.transform, shooter.weapons[0].targets);
        // Worked number: damage of Health − 510 leaves 510, just above MinHp 500. After 200 frames
        // the intro is still running.
        car.SetDamage(car.Health - 510);
        PlayerLoop.RunFrames(200);
        Assert.Equal("Lvl_01_00", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // Another 20 damage would reach 490, but health stops at the 500 floor. Reaching that
        // floor is what ends the intro.
        car.SetDamage(20);
        Assert.Equal(500, car.Health);
        // The enemies let go of the player: their weapons' targets too.
        PlayerLoop.RunFrames(2);
        Assert.Empty(shooter.weapons[0].targets);
        PlayerLoop.RunFrames(200);
        // After the hand-off, 200 more frames are enough for the intro to move on to the garage
        // scene.
        Assert.Equal("GarageScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void IntroCinematicDrivesTheTutorialCarEasesTheCameraInAndSkipLeadsToTheGarage()
    {
        Assert.Equal("Lvl_01_00", Boot.Build().TapThrough());
        LogicHUDController hud;
        MANCinematicsManager cinematic = TutorialLevel<MANCinematicsManager>(out hud);
        PlayerLoop.RunFrames(5);
        CONCameraController cam = Camera.main.GetComponent<CONCameraController>();
        // The player car is an instance of the tutorial car prefab. Its name is the path's second
        // segment with Unity's "(Clone)" suffix.
        Assert.Equal(ConfigLoader.CarUpgrade.PatchTutorialCar.Split('/')[1] + "(Clone)", cinematic.playerControlls.name);
        Assert.True(cinematic.playerControlls.autoAccelerating);
        // While auto-accelerating, the car ignores a zero input; its current acceleration stays at
        // 1.
        cinematic.playerControlls.Accelerate(0f);
        Assert.Equal(1, cinematic.playerControlls.CurrentAcceleration);
        // The cinematic starts with the camera offset below −10. By frame 150 it is between −10
        // and −1, and by frame 400 it is close to 0. The skip button is offered only at that last
        // check.
        Assert.True(cam.addDirection < -10f);
        Assert.False(hud.ActiveSkipCinematic);
        PlayerLoop.RunFrames(150);
        Assert.InRange(cam.addDirection, -10f, -1f);
        PlayerLoop.RunFrames(250);
        Assert.Equal(0f, cam.addDirection, 2);
        Assert.True(hud.ActiveSkipCinematic);

        Amplitude.Calls.Clear();
        hud.HUD.SkipCinematics.onClick.Invoke();
        PlayerLoop.RunFrames(5);
        Assert.Equal("GarageScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Contains("logEvent Tutorial step_name=Cinematics", Amplitude.Calls);
    }

    // GarageScene with its top bar, the garage window and the car prefabs it loads; activate it to open.
    static GUIGarageModel Garage()
    {
        // Every car prefab named in the upgrade config is prepared, because the garage loads each
        // of them.
        foreach (CarUpgreding c in ConfigLoader.CarUpgrade.Cars) Car(c.CarPath);
        Make<GUIUpperPanel>(null, "UpperPanel", depth: 2, items: 1).gameObject.SetActive(true);
        GUIGarageModel garage = Make<GUIGarageModel>(null, "Garage", depth: 3, items: 1);
        // The true argument includes inactive cameras, so every garage camera gets a
        // PositionComponent whether or not it starts shown.
        foreach (Camera cam in garage.GetComponentsInChildren<Camera>(true)) cam.gameObject.AddComponent<PositionComponent>();
        // One star item is made per ETypeStarEffect value, each with its own objects and an empty
        // particle array, so any star type the view looks up has an entry.
        foreach (ETypeStarEffect type in Enum.GetValues(typeof(ETypeStarEffect)))
            garage.view.Stars.StarItems.Add(new GUIGarageStar.StarGarageItem { type = type, ActiveGo = new GameObject(type.ToString()), Value = new GameObject("Value").AddComponent<Text>(), _particles = new ParticleSystem[0] });
        garage.view.gameObject.SetActive(true);
        garage.view.tutorialData.gameObject.SetActive(true);
        return garage;
    }

    [Fact]
    public void FirstGarageVisitAssemblesTheFirstCarAndStartsTheFirstMissionWithoutFuel()
    {
        GlobalGame.Init();
        int fuel = ProgressCokies.progressGame.CountFuel;
        GUIGarageModel garage = Garage();
        garage.gameObject.SetActive(true);
        PlayerLoop.RunFrames(2);
        // Two frames after the garage opens for the first time, the intro tutorial counts as
        // passed, while the first car is still unbought.
        Assert.True(ProgressCokies.progressGame.TutorialPassed);
        Assert.False(ProgressCokies.shop.cars[0].bought);
        // Walks from car 0's skinner up through every ancestor to the root, switching each on, so
        // that the car is active in the hierarchy.
        for (Transform t = garage.view.SkinnerCars[0].transform; t != null; t = t.parent) t.gameObject.SetActive(true);
        GUIDialogueController dialogue = garage.view.dialogue;
        Text line = dialogue.GetComponentInChildren<Text>();
        Button next = dialogue.GetComponentInChildren<Button>();
        Animator animator = dialogue.GetComponentInChildren<Animator>();
        Assert.Equal("Easy, kid. They took your family, but your car is still here.", line.text);

        next.onClick.Invoke();
        Assert.True(garage.view.NameCars.activeSelf);
        // The dialogue's animator is put into hudDialogueOn by name, with a cross-fade followed by
        // an outright Play. The next line of text is only checked once the animator is in that
        // state.
        animator.CrossFade("hudDialogueOn", 0.2f);
        PlayerLoop.RunFrames(2);
        Assert.Equal("Let me patch it up. We will get them back.", line.text);
        animator.Play("hudDialogueOn");
        PlayerLoop.RunFrames(2);

        // The second tap on the last line asks the animator to close. Playing hudDialogueDeath is
        // followed by the first car being bought.
        next.onClick.Invoke();
        Assert.True(animator.GetBool("CloseDialogue"));
        animator.Play("hudDialogueDeath");
        PlayerLoop.RunFrames(2);
        Assert.True(ProgressCokies.shop.cars[0].bought);
        // After 40 more frames the dialogue reopens with the follow-up line. Its tap starts
        // mission Lvl_01_01 with the fuel count unchanged.
        PlayerLoop.RunFrames(40);
        Assert.True(dialogue.gameObject.activeSelf);
        Assert.Equal("She runs again. Go and find them!", line.text);
        animator.Play("hudDialogueOn");
        next.onClick.Invoke();
        PlayerLoop.RunFrames(5);
        Assert.Equal("Lvl_01_01", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(fuel, ProgressCokies.progressGame.CountFuel);
    }

    // The CrossMenu scene opened on the saloon (or on another panel) as MissionTests builds it, the top bar in front; with
    // a reward, mission id (2 unless told) is won and its saloon reward waits.
    static SaloonMan Saloon(bool reward, int id = 2)
    {
        // The chosen level's isOpen, won and winRewardSalon flags all take the reward value, and
        // countWon becomes 1 or 0 to match. Saloon(true) therefore leaves a won mission whose
        // saloon reward waits.
        ProgressCokies.Levels.LevelsItem level = ProgressCokies.levels.GetLevelByID(id);
        level.isOpen = level.won = level.winRewardSalon = reward;
        level.countWon = reward ? 1 : 0;
        return CrossMenu(MANGameManager.eStates.Saloon).Saloon.GetComponent<SaloonMan>();
    }

    static LogicCrossMenu CrossMenu(MANGameManager.eStates state)
    {
        // The top bar is built first, so that GUIUpperPanel.Instance exists when the cross menu
        // starts up and reads or changes it.
        Make<GUIUpperPanel>(null, "UpperPanel", depth: 2, items: 1).gameObject.SetActive(true);
        var cross = MissionTests.CrossMenu(state);
        // Ten frames let the cross menu open the requested panel before the caller inspects it.
        PlayerLoop.RunFrames(10);
        return cross;
    }

    static GameObject Hint(SaloonMan saloon, string name)
    {
        // Reads a private field of the saloon by name, giving the hint object the tests check.
        return Get<GameObject>(saloon, name);
    }

    // While fewer than 20 missions are won, the saloon points at its task givers 2 s after their dialogue closes; the
    // player's own tap on a giver, not the saloon's opening of it, marks the saloon tutorial done; the mission's start
    // ends the tap tutorial (no back button meanwhile).
    [Fact]
    public void SaloonPointsAtItsTaskGiverUntilThePlayerTapsOne()
    {
        GlobalGame.Init();
        // The tap tutorial is on, and Saloon(false) gives no reward, so the saloon opens in its
        // first-visit state.
        ProgressCokies.progressGame.TapTutorial = true;
        SaloonMan saloon = Saloon(false);
        Transform giver = saloon.parentGO.Find("Giver0");
        // The pointing hand is taken to be the giver's last child.
        GameObject hand = giver.GetChild(giver.childCount - 1).gameObject;
        Assert.False(GUIUpperPanel.Instance.backButton.gameObject.activeSelf);
        Assert.True(saloon.dialogWindow.activeSelf);
        Assert.False(Hint(saloon, "TutorialSaloonMission").activeSelf);
        Assert.False(ProgressCokies.progressGame.TutorialSaloonMission);

        // At about 30 frames a second, 30 frames after closing is still under the 2 s wait, so no
        // hint shows. At 70 frames the wait has passed and the parent hint, the hint itself and
        // the hand are all shown.
        saloon.closeBtn.onClick.Invoke();
        PlayerLoop.RunFrames(30);
        Assert.False(Hint(saloon, "TutorialSaloonMission").activeSelf);
        PlayerLoop.RunFrames(40);
        Assert.True(Hint(saloon, "ParentTutorial").activeSelf);
        Assert.True(Hint(saloon, "TutorialSaloonMission").activeSelf);
        Assert.True(hand.activeSelf);

        // The player's own tap on the giver hides both hint and hand. It also sets
        // TutorialSaloonMission, which stayed false while the saloon opened its dialogue itself.
        giver.GetComponent<Button>().onClick.Invoke();
        PlayerLoop.RunFrames(10);
        Assert.False(Hint(saloon, "TutorialSaloonMission").activeSelf);
        Assert.False(hand.activeSelf);
        Assert.True(ProgressCokies.progressGame.TutorialSaloonMission);

        saloon.accept.onClick.Invoke();
        PlayerLoop.RunFrames(200);
        Assert.Equal("Lvl_01_01", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // Reloading the saved progress shows that both flags were written out, not only changed in
        // memory. TapTutorial is off once the mission has started.
        ProgressCokies.Load();
        Assert.True(ProgressCokies.progressGame.TutorialSaloonMission);
        Assert.False(ProgressCokies.progressGame.TapTutorial);
    }

    // A new player's first saloon rewards: mission 1's brings the second armour blueprint and the upgrade tutorial;
    // mission 2's brings car 1's first blueprint and the collect-car tutorial, the upgrade one being shown once.
    [Fact]
    public void FirstTwoSaloonRewardsAskForTheUpgradeThenTheCollectCarTutorial()
    {
        GlobalGame.Init();
        // Mission 1 is won with a reward pending. Accepting it goes to the garage with the upgrade
        // tutorial queued and two armour blueprints in stock.
        SaloonMan saloon = Saloon(true, 1);
        saloon.accept.onClick.Invoke();
        PlayerLoop.RunFrames(200);

        Assert.Equal(2, ProgressCokies.shop.bluePrintArmor);
        Assert.Equal(GUIDataTutorial.eTypeTurorial.upgradeCar, GUIGarageModel.ShowTutorial);
        Assert.Equal("GarageScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        ProgressCokies.Load();
        // After the reload, showFirstGarage is saved as true while showCollectCar is not yet set.
        Assert.True(ProgressCokies.progressGame.showFirstGarage);
        Assert.False(ProgressCokies.progressGame.showCollectCar);

        // ShowTutorial is static and outlives the scene change, so it is cleared to make the
        // second check see only what mission 2's reward queues.
        GUIGarageModel.ShowTutorial = GUIDataTutorial.eTypeTurorial.none;
        saloon = Saloon(true);
        saloon.accept.onClick.Invoke();
        PlayerLoop.RunFrames(200);

        // Mission 2's reward gives car 1 its first blueprint and queues the collect-car tutorial,
        // whose flag is then saved.
        Assert.Equal(1, ProgressCokies.shop.cars[1].BluePrint);
        Assert.Equal(GUIDataTutorial.eTypeTurorial.collectCar, GUIGarageModel.ShowTutorial);
        Assert.Equal("GarageScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        ProgressCokies.Load();
        Assert.True(ProgressCokies.progressGame.showCollectCar);
    }

    // Mission 2's reward asks for no collect-car tutorial for a car that held blueprints before, nor a second time.
    [Theory]
    [InlineData(2, false)]
    [InlineData(0, true)]
    public void SaloonRewardAsksForTheCollectCarTutorialOnce(int held, bool collectShown)
    {
        GlobalGame.Init();
        // Cases: held 2 with the flag false means the car already had blueprints, so no tutorial
        // is queued and the flag stays false. Held 0 with the flag true means it was shown before,
        // so none is queued again and the flag stays true.
        ProgressCokies.shop.cars[1].BluePrint = held;
        SaloonMan saloon = Saloon(true);
        // The flag is set after the saloon is built and before the accept tap, so it is the value
        // the reward handling sees.
        ProgressCokies.progressGame.showCollectCar = collectShown;
        saloon.accept.onClick.Invoke();
        PlayerLoop.RunFrames(200);

        // Either way the reward adds one blueprint to what car 1 held.
        Assert.Equal(held + 1, ProgressCokies.shop.cars[1].BluePrint);
        Assert.Equal(GUIDataTutorial.eTypeTurorial.none, GUIGarageModel.ShowTutorial);
        Assert.Equal(collectShown, ProgressCokies.progressGame.showCollectCar);
        Assert.Equal("GarageScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    // The map opened over the first missions' briefing is the map tutorial: taps on its points are ignored.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void MapOpenedOverTheFirstBriefingIgnoresTapsOnItsPoints(bool overBriefing)
    {
        GlobalGame.Init();
        ProgressCokies.Levels.LevelsItem first = ProgressCokies.levels.GetLevelByID(1);
        // Mission 1 is won with its prize taken and mission 2 is activated, which is the state of
        // a player at the first briefing.
        first.isOpen = first.won = first.tookThePrize = true;
        ProgressCokies.levels.GetLevelByID(2).activatedLevel = true;
        LogicCrossMenu cross = CrossMenu(overBriefing ? MANGameManager.eStates.CrossMenu : MANGameManager.eStates.Map);
        if (overBriefing)
        {
            // With the briefing for mission 2 open, the map is shown over it, and five frames let
            // it appear before the tap.
            cross.SetBriefing(2);
            cross.ViewObjectCrossmenu.SetVisibleMap(true);
            PlayerLoop.RunFrames(5);
        }
        cross.ViewObjectCrossmenu.Map.PointMap.ListNameScene[1].button.onClick.Invoke();
        PlayerLoop.RunFrames(60);
        // The tap on map point 1 opens the saloon only when the map was opened on its own. Opened
        // over the briefing, it ignores the tap.
        Assert.Equal(!overBriefing, cross.Saloon.activeSelf);
    }

    // The menu's arrows, as the scene sets them: garage for the first mission, saloon for the second, map from the
    // second to the third; they show only in the tap tutorial, and not when the settings' tutorial toggle is off.
    [Theory]
    [InlineData(true, true, 0, true, false, false)]
    [InlineData(true, true, 1, false, true, true)]
    [InlineData(false, true, 1, false, false, false)]
    [InlineData(true, false, 1, false, false, false)]
    public void CrossMenuArrowsPointAtTheTapTutorialsStepByMissionsWon(bool tap, bool toggle, int won, bool garage, bool saloon, bool map)
    {
        // Cases: with the tap tutorial on, the toggle on and no mission won, only the garage arrow
        // shows. With one mission won, the saloon and map arrows show. Turning off either the tap
        // tutorial or the toggle hides all three.
        GlobalGame.Init();
        ProgressCokies.progressGame.TapTutorial = tap;
        ProgressCokies.progressGame.showTutorial = toggle;
        if (won > 0) ProgressCokies.levels.GetLevelByID(1).won = true;
        Make<GUIUpperPanel>(null, "UpperPanel", depth: 2, items: 1).gameObject.SetActive(true);
        LogicCrossMenu menu = Make<LogicCrossMenu>(null, "CrossMenu", depth: 2, items: 1);
        GUITutorialCrossmenu arrows = menu.tutorial;
        // Arrow ranges are counts of won missions: the saloon arrow covers exactly 1, and the map
        // arrow covers 1 to 2.
        arrows.saloonArrow.from = arrows.saloonArrow.to = arrows.mapArrow.from = 1;
        arrows.mapArrow.to = 2;
        menu.gameObject.SetActive(true);
        PlayerLoop.RunFrames(2);

        Assert.Equal(won, ProgressCokies.levels.CountWonLevels);
        Assert.Equal(new[] { garage, saloon, map }, new[] { arrows.garageArrow.go.activeSelf, arrows.saloonArrow.go.activeSelf, arrows.mapArrow.go.activeSelf });
    }

    // The garage opened with a context tutorial pending: the upgrade one walks through an armour upgrade (the saloon
    // has just given 2 armour blueprints), each step of it moving the dialogue on.
    [Theory]
    [InlineData(GUIDataTutorial.eTypeTurorial.upgradeCar)]
    [InlineData(GUIDataTutorial.eTypeTurorial.collectCar)]
    public void GaragePlaysThePendingTutorialsDialogueOnceOrDropsOneItHasNoDialogueFor(GUIDataTutorial.eTypeTurorial pending)
    {
        GlobalGame.Init();
        // A player past the intro with 100 money and 2 armour blueprints, with the case's tutorial
        // pending in the static ShowTutorial.
        ProgressCokies.progressGame.TutorialPassed = true;
        ProgressCokies.shop.SetMoney(100, "test", "");
        ProgressCokies.shop.bluePrintArmor = 2;
        GUIGarageModel.ShowTutorial = pending;
        GUIGarageModel garage = Garage();
        // Only the upgrade tutorial gets a dialogue entry. In the collect-car case the garage is
        // expected to drop it: no dialogue, top bar usable, ShowTutorial cleared.
        garage.view.tutorialData.tutorialGarage.Add(new GUIDataTutorial.Tutorials { type = GUIDataTutorial.eTypeTurorial.upgradeCar, NameDialog = "TutUpgradeCar" });
        // Car 0's armour skins and the upgrade bars' bricks, as the prefab and the scene hold them.
        var skins = new CONSkinnerController.SkinItem[5];
        // Assigning into skins[i] in place works because each element is stored in the array as a
        // value. Every one of the five armour levels gets one skin object, used both to replace
        // and to add.
        for (int i = 0; i < skins.Length; i++) skins[i].changeSkin = skins[i].addSkin = new[] { new GameObject("Skin") };
        Set(Resources.Load<GameObject>("Cars/Car_0").GetComponent<CONSkinnerController>(), "_healthUp", skins);
        foreach (GUIGarageBricks bricks in garage.GetComponentsInChildren<GUIGarageBricks>(true))
        {
            bricks.gameObject.AddComponent<RectTransform>();
            // Each upgrade bar gets a count of 4 and five brick animators, so the armour bar has a
            // brick for every level the skins cover.
            Set(bricks, "_countUpgrades", 4);
            var animators = Get<List<Animator>>(bricks, "_animators");
            for (int i = 0; i < 5; i++)
                animators.Add(new GameObject("Brick", typeof(Image), typeof(Animator)) { transform = { parent = bricks.transform } }.GetComponent<Animator>());
        }
        garage.view.TutorialArrow.SetActive(false);
        garage.gameObject.SetActive(true);
        PlayerLoop.RunFrames(2);

        GUIDialogueController dialogue = garage.view.tutorialData.dialog;
        bool upgrade = pending == GUIDataTutorial.eTypeTurorial.upgradeCar;
        Assert.Equal(upgrade, dialogue.gameObject.activeSelf);
        // While the upgrade tutorial runs, the top bar's buttons are locked; with no dialogue to
        // play, they stay usable.
        Assert.Equal(!upgrade, GUIUpperPanel.Instance.ButtonsInteractable);
        if (upgrade)
        {
            Text line = dialogue.GetComponentInChildren<Text>();
            Button next = dialogue.GetComponentInChildren<Button>();
            Animator animator = dialogue.GetComponentInChildren<Animator>();
            // One tutorial step: tap the given button, then drive the dialogue animator through
            // hudDialogueOn and spawndialog2 by name, two frames each. The next line only appears
            // once the animator has reached those states.
            Action<Button> step = button =>
            {
                button.onClick.Invoke();
                foreach (string state in new[] { "hudDialogueOn", "spawndialog2" })
                {
                    animator.CrossFade(state, 0.2f);
                    PlayerLoop.RunFrames(2);
                }
                animator.Play("spawndialog2");
                PlayerLoop.RunFrames(2);
            };
            Assert.Equal("You brought armour blueprints. Let's make your car tougher.", line.text);
            Assert.False(garage.view.previewButton.gameObject.activeSelf);
            step(next);
            Assert.Equal("Tap the armour upgrade.", line.text);
            // While the dialogue asks for the armour tap, its own next button is disabled, so only
            // the garage control moves it on.
            Assert.False(next.interactable);
            step(Get<GUIGarageView.GarageUpgradeItem>(garage.view, "_armorUpgrade").buttonTutorial);
            Assert.Equal("Now buy it.", line.text);
            step(Get<Button>(Get<GUIGarageBuyPanelNew>(garage.view, "_buyPanelTutorialNew"), "_buyUpgrade"));
            Assert.Equal("When the parts are ready, set them on the car.", line.text);
            // Buying the upgrade used one of the two armour blueprints.
            Assert.Equal(1, ProgressCokies.shop.bluePrintArmor);
            ProgressCokies.shop.upgrades[0].timerStart = ProgressCokies.shop.upgrades[0].timerStart.AddSeconds(-61);
            PlayerLoop.RunFrames(2);
            GUIGarageBuyInfo info = Array.Find(Get<GUIGarageBuyInfo[]>(garage.view, "infosTutorial"), i => i.upKey == "Armor" && i.Activated);
            step(Get<Button>(info, "_setButton"));
            Assert.Equal("Well done! Your car takes more hits now.", line.text);
            // Setting the parts raises car 0's armour progress to 1. Next is usable again, and its
            // tap ends the tutorial, showing the arrow and the preview button and unlocking the
            // top bar.
            Assert.Equal(1, ProgressCokies.shop.cars[0].armorProgress);
            Assert.True(next.interactable);
            next.onClick.Invoke();
            Assert.True(garage.view.TutorialArrow.activeSelf);
            Assert.True(garage.view.previewButton.gameObject.activeSelf);
            Assert.True(GUIUpperPanel.Instance.ButtonsInteractable);
        }
        Assert.Equal(GUIDataTutorial.eTypeTurorial.none, GUIGarageModel.ShowTutorial);
    }

    [Fact]
    public void TapToContinueHintShowsAfterItsDelayAndWaitsAgainAfterATap()
    {
        GlobalGame.Init();
        var hint = Make<GUIDialogDelayTapToContinue>(null, "TapToContinue", depth: 1, items: 1);
        // A 1 s delay means that, at about 30 frames a second, the hint is not shown by frame 20
        // and is shown by frame 35.
        Set(hint, "DelaySec", 1f);
        Set(hint, "TriggerActivator", "Show");
        Animator hintAnimator = hint.GetComponentInChildren<Animator>(true);
        GUIDialogueController dialogue = hint.GetComponentInChildren<GUIDialogueController>(true);
        var steps = new List<int>();
        // Each step of the dialogue pack calls steps.Add with the step's number, so the list
        // records every step the dialogue reports.
        dialogue.ShowDialogPack(ConfigLoader.Dialogue("TutMechanic"), callbackNext: steps.Add);
        hint.gameObject.SetActive(true);

        PlayerLoop.RunFrames(20);
        Assert.False(hintAnimator.GetBool("Show"));
        PlayerLoop.RunFrames(15);
        Assert.True(hintAnimator.GetBool("Show"));

        // The trigger is reset before the tap, so the later checks see a fresh firing after a new
        // full delay, not the earlier one.
        hintAnimator.ResetTrigger("Show");
        dialogue.GetComponentInChildren<Button>().onClick.Invoke();
        // The hint's listener joins the dialogue's own, which still hears each step once.
        Assert.Equal(new[] { 1 }, steps);
        PlayerLoop.RunFrames(20);
        Assert.False(hintAnimator.GetBool("Show"));
        PlayerLoop.RunFrames(15);
        Assert.True(hintAnimator.GetBool("Show"));

        // A later pack's steps reach its own callback and the hint's, not the earlier pack's.
        var later = new List<int>();
        dialogue.ShowDialogPack(ConfigLoader.Dialogue("TutUpgradeCar"), callbackNext: later.Add);
        // The dialogue's private animator is fetched so the new pack can be brought into its open
        // state by hand before the tap.
        Animator animator = Get<Animator>(dialogue, "animator");
        animator.CrossFade("hudDialogueOn", 0.2f);
        PlayerLoop.RunFrames(2);
        animator.Play("hudDialogueOn");
        PlayerLoop.RunFrames(2);
        hintAnimator.ResetTrigger("Show");
        dialogue.GetComponentInChildren<Button>().onClick.Invoke();
        // The earlier pack's list still holds only its single step, while the later pack's
        // callback got its own step 1.
        Assert.Equal(new[] { 1 }, steps);
        Assert.Equal(new[] { 1 }, later);
        PlayerLoop.RunFrames(20);
        Assert.False(hintAnimator.GetBool("Show"));
    }
}
