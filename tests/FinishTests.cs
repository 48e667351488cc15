/*
 * Runs the race and its end screens without a loaded scene. BuildHud assembles the HUD and the
 * finish chest, and StartRace builds a camera, start and finish markers and a player car from the
 * test car resource, then replays the race manager's private setup by reflection. Each test
 * presses buttons or acts on the car, advances frames through PlayerLoop, and reads the HUD
 * widgets and the saved progress in ProgressCokies. Tests that start more than one race call
 * PlayerLoop.Reset before each new StartRace.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Revive, pause/restart/exit, finish and rewards, chest reward, race HUD.
public class FinishTests : Scene, IDisposable
{
    // A screen transition that a race left running when its scene was dropped would block the next test's loads.
    void IDisposable.Dispose()
    {
        // The flag is private and static on MANGameManager, so it is reached by reflection and
        // written with a null target.
        typeof(MANGameManager).GetField("transiting", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        Dispose();
    }

    /// <summary>
    /// Flags for the public and private instance members that the reflection helpers look up; Call
    /// adds DeclaredOnly to them.
    /// </summary>
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    /// <summary>
    /// The HUD controller from the last BuildHud call; tests read its widgets through hud.HUD.
    /// </summary>
    LogicHUDController hud;

    /// <summary>
    /// Builds the race HUD and returns it, also keeping it in hud so the Revive property and the
    /// tests can reach it.
    /// </summary>
    LogicHUDController BuildHud()
    {
        // The chest window is a loaded resource that gets a Canvas and a RewardWinBox only when it
        // has no box yet, so a second call in the same run adds no second component to the same
        // object.
        GameObject box = Resources.Load("CanvasFinishRewardUPD") as GameObject;
        if (box.GetComponent<RewardWinBox>() == null)
        {
            box.AddComponent<Canvas>();
            Fill(box.AddComponent<RewardWinBox>(), box.transform, depth: 2, items: 4, hide: false);
        }
        // Kept hidden, as the prefab is saved, until the finish window shows the chest after a win.
        box.SetActive(false);
        // The root stays inactive while its components are added and filled, so Unity runs their
        // Awake and OnEnable only at the end, with every reference in place.
        GameObject root = new GameObject("HUD", typeof(RectTransform));
        root.SetActive(false);
        hud = root.AddComponent<LogicHUDController>();
        // The HUD scene as Unity's loader would give it: every serialized reference of the HUD scripts set to an object.
        Fill(hud, root.transform, depth: 3, items: 4, hide: false);
        VisibleHUDManager v = hud.HUD;
        // Fill gave these two bars objects; they start null here, and only the HUD test, after
        // registering an ally, expects SupportHpBar to carry a fill.
        v.HpEnemyBar = v.SupportHpBar = null;
        GameObject frame = new GameObject("HpFrame", typeof(RectTransform), typeof(Image));
        frame.transform.SetParent(root.transform);
        v.HpBarImage.transform.SetParent(frame.transform);
        new GameObject("Fill", typeof(RectTransform), typeof(Image)).transform.SetParent(v.HpBarImage.transform);
        // Six Text slots go under both the race task list and the pause task list; the HUD test
        // expects the first race slot to be shown once the race starts.
        foreach (GameObject tasks in new[] { v.TaskParent, v.TaskParentPause })
            for (int i = 0; i < 6; i++) new GameObject("Task" + i, typeof(RectTransform), typeof(Text)).transform.SetParent(tasks.transform);
        v.PauseObject.AddComponent<Animator>();
        // The confirmation panel starts hidden, so the pause tests can tell that pressing Reset
        // opened it.
        v.AreYouSure.SetActive(false);
        v.EnemyPosition.gameObject.SetActive(false);
        // The shop windows, megapacks and the revive window start hidden, so the revive test's
        // check that the window is active shows the car's death opened it.
        ReviveHUDWindow revive = Get<ReviveHUDWindow>(hud, "revive");
        foreach (GUIShopMagazine shop in root.GetComponentsInChildren<GUIShopMagazine>(true)) shop.gameObject.SetActive(false);
        foreach (GUIShopMegapack pack in root.GetComponentsInChildren<GUIShopMegapack>(true)) pack.gameObject.SetActive(false);
        revive.gameObject.SetActive(false);
        root.SetActive(true);
        return hud;
    }

    /// <summary>
    /// Invokes a method by name, public or private, asking the object's own type first and then
    /// each base type in turn, and stops at the first type that declares it. If no type declares
    /// the name, nothing is invoked and nothing is reported.
    /// </summary>
    static void Call(object o, string method, params object[] args)
    {
        for (Type t = o.GetType(); t != null; t = t.BaseType)
        {
            // DeclaredOnly makes each level answer only for its own methods, because GetMethod
            // does not return private methods inherited from a base type.
            MethodInfo m = t.GetMethod(method, Fields | BindingFlags.DeclaredOnly);
            if (m != null) { m.Invoke(o, args); return; }
        }
    }

    // A race as MANBaseManager.Init and SetAllElements leave it, started: the HUD, the camera, the start and finish
    // markers and the player car that the car prefab would give.
    MANRaceManager race;
    /// <summary>
    /// The instantiated player car; its prefab is the car resource that StartRace changes before
    /// copying.
    /// </summary>
    CONPlayerControlls car;

    /// <summary>
    /// taskId picks the mission and is written to both MANBaseManager and MANLevelBuilder. The two
    /// frames run at the end let the started race update before a test acts.
    /// </summary>
    void StartRace(int taskId)
    {
        // Not signed in to Play Games: the cloud save (SaveGameSave) cannot serialize the progress yet.
        PlayerPrefs.SetInt("GP_CONNENTED", 0);
        // authenticated has no public setter, so it is set through reflection to make
        // Social.localUser read as signed out too.
        Social.localUser.GetType().GetProperty("authenticated").SetValue(Social.localUser, false);
        GlobalGame.Init();
        MANBaseManager.taskId = MANLevelBuilder.taskId = taskId;
        MANLevelBuilder.testScene = false;
        BuildHud();
        GameObject cam = new GameObject("Main Camera", typeof(Camera), typeof(CONCameraController));
        cam.tag = "MainCamera";
        GameObject start = new GameObject("Start") { tag = "Start" };
        GameObject finish = new GameObject("Finish") { tag = "Finish" };
        // The start is at the origin and the finish 200 units along x. Finish moves the car to
        // 210, and in the HUD test a car at 50 reads as a quarter of the way (50 / 200 = 0.25).
        finish.transform.position = new Vector3(200, 0, 0);
        // The car resource is changed in place before it is instantiated, so the copy carries the
        // controls, a rigidbody, an engine capped at MaxSpeed 10 and one wheel.
        GameObject prefab = Resources.Load("Cars/TestCar") as GameObject;
        CONPlayerControlls pc = prefab.AddComponent<CONPlayerControlls>();
        prefab.AddComponent<Rigidbody>();
        prefab.AddComponent<Lorvizo.Car2D.Modules.Engine>().MaxSpeed = 10;
        WheelCollider wheel = new GameObject("Wheel").AddComponent<WheelCollider>();
        wheel.transform.SetParent(prefab.transform);
        prefab.GetComponent<CONVehicleController>().wheels = new[] { wheel };
        prefab.GetComponent<CONVehicleController>().graphWheels = new GameObject[0];
        // Private links of the player controls, the launcher and the gun are set by field name;
        // the gun gets a turret child and is then switched off.
        Set(pc, "_controlls", prefab.GetComponent<CONVehicleController>());
        Set(pc, "_launcher", Child<ACTRocketLauncher>(prefab.transform, "Rocket"));
        GameObject turret = new GameObject("Turret");
        turret.transform.SetParent(prefab.transform);
        ACTWeapon gun = Child<ACTWeapon>(prefab.transform, "Gun");
        Set(gun, "_turret", turret.transform);
        Set(pc, "_weapons", new[] { gun });
        gun.gameObject.SetActive(false);
        pc.deathGenerators = new GenerationEventInPool[0];
        // Each race car starts with 1000 health. The revive test expects 1000 after every revive,
        // and 500 damage in the HUD test is half of it.
        pc.health = 1000;
        GameObject go = UnityEngine.Object.Instantiate(prefab);
        car = go.GetComponent<CONPlayerControlls>();
        // The race manager gets by reflection the player, the markers and the camera controller
        // that its scene setup would link.
        race = new GameObject("Race").AddComponent<MANRaceManager>();
        Set(race, "_player", go);
        race.playerControlls = car;
        Set(race, "_startPoint", start.transform);
        Set(race, "_finishPoint", finish.transform);
        Set(race, "_cameraControlls", cam.GetComponent<CONCameraController>());
        // The game state is switched to Game before the setup methods run.
        MANGameManager.StateChange(MANGameManager.eStates.Game, true);
        // The manager's private setup runs in a fixed order: managers, HUD elements, the inited
        // flag, then OnStart. Because Call searches the base types, these may be declared on
        // MANBaseManager.
        Call(race, "SetManagers", false);
        Call(race, "SetHudElements");
        Set(race, "_inited", true);
        Call(race, "OnStart");
        PlayerLoop.RunFrames(2);
    }

    /// <summary>
    /// Read on each use, so after a restart it returns the revive window of the newest HUD.
    /// </summary>
    ReviveHUDWindow Revive { get { return Get<ReviveHUDWindow>(hud, "revive"); } }

    /// <summary>
    /// Puts the car 10 units past the finish marker and runs 60 frames for the race to end and show
    /// its result.
    /// </summary>
    void Finish()
    {
        car.transform.position = new Vector3(210, 0, 0);
        PlayerLoop.RunFrames(60);
    }

    [Fact]
    public void ReviveIsFreeOnceThenForGoldOrAVideoAndRefusedWithoutGold()
    {
        StartRace(1);
        // 2000 damage is twice the car's 1000 health, so the car dies, and 90 frames later the
        // revive window is expected.
        car.SetDamage(2000);
        PlayerLoop.RunFrames(90);
        Assert.True(Revive.gameObject.activeSelf);
        // With no revives used the first one is free, so only the free button shows.
        Assert.True(Revive.freeButton.gameObject.activeSelf);
        Assert.False(Revive.goldButton.gameObject.activeSelf);
        Revive.freeButton.onClick.Invoke();
        Assert.Equal(1, ProgressCokies.progressGame.usedRevives);
        Assert.Equal(1000, car.Health);
        Assert.Equal(MANGameManager.eStates.Game, MANGameManager.CurrentState);

        // Each round resets the loop, builds a new race and sets usedRevives by hand to reach the
        // next price rule.
        PlayerLoop.Reset();
        StartRace(1);
        ProgressCokies.progressGame.usedRevives = 1;
        // Adding the difference brings gold to exactly 15; the revive at this count is priced at
        // 10 and leaves 5.
        ProgressCokies.shop.AddPremMoney(15 - ProgressCokies.shop.premMoney, "", "");
        car.SetDamage(2000);
        PlayerLoop.RunFrames(90);
        Assert.False(Revive.freeButton.gameObject.activeSelf);
        Assert.Equal("10", Revive.goldCount.text);
        Revive.goldButton.onClick.Invoke();
        Assert.Equal(5, ProgressCokies.shop.premMoney);
        Assert.Equal(1000, car.Health);

        PlayerLoop.Reset();
        StartRace(1);
        // After two used revives a video is offered, and watching it moves the counter from 2 to
        // 3.
        ProgressCokies.progressGame.usedRevives = 2;
        car.SetDamage(2000);
        PlayerLoop.RunFrames(90);
        Assert.True(Revive.watchButton.gameObject.activeSelf);
        Revive.watchButton.onClick.Invoke();
        PlayerLoop.RunFrames(30);
        Assert.Equal(3, ProgressCokies.progressGame.usedRevives);
        Assert.Equal(1000, car.Health);

        PlayerLoop.Reset();
        StartRace(1);
        ProgressCokies.progressGame.usedRevives = 1;
        // With 5 gold the 10-gold revive is refused: gold stays 5, the window stays open and the
        // upper bar's shop opens. Closing the window then leaves the car switched off.
        ProgressCokies.shop.AddPremMoney(5 - ProgressCokies.shop.premMoney, "", "");
        car.SetDamage(2000);
        PlayerLoop.RunFrames(90);
        Revive.goldButton.onClick.Invoke();
        PlayerLoop.RunFrames(30);
        Assert.Equal(5, ProgressCokies.shop.premMoney);
        Assert.True(Revive.gameObject.activeSelf);
        Assert.True(Revive.upperBarGame.shop.gameObject.activeSelf);
        Revive.btnClose.onClick.Invoke();
        Assert.False(car.gameObject.activeSelf);
    }

    [Fact]
    public void WinAtTheFinishLineIsRecordedOpensTheNextMissionAndPays()
    {
        StartRace(1);
        // Money is read after the race starts, so the final check counts only what the finish
        // added.
        int money = ProgressCokies.shop.money;
        Finish();
        ProgressCokies.Levels.LevelsItem level = ProgressCokies.levels.GetLevelByID(1);
        Assert.True(level.won);
        Assert.Equal(1, level.countWon);
        Assert.Equal(1, level.rewardBluePrint);
        // Winning mission 1 opens mission 2 and counts once toward the passed-mission daily task
        // and the game missions, including the wooden box one.
        Assert.True(ProgressCokies.levels.GetLevelByID(2).activatedLevel);
        Assert.True(ProgressCokies.progressGame.lastResult);
        Assert.Equal(1, ProgressCokies.Daily.missionPassed.count);
        Assert.Equal(1, ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.MissionPassed).MyValues);
        Assert.Equal(1, ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.BoxOpenWood).MyValues);
        Assert.Equal("95", hud.HUD.FinishResult.Money.text);
        Assert.Equal("100%", hud.HUD.FinishResult.HealthLeft.text);
        Assert.Equal(MANGameManager.eStates.FinishWin, MANGameManager.CurrentState);
        Assert.True(hud.HUD.FinishResult.gameObject.activeSelf);
        // The balance is expected to rise by 195 in four parts, more than the 95 shown on the
        // result screen.
        Assert.Equal(money + 100 + 25 + 20 + 50, ProgressCokies.shop.money);
    }

    [Fact]
    public void LossByEmptyTankPaysKillMoneyOnlyAndOpensNothing()
    {
        StartRace(1);
        // Double coins stay on for an hour, and the race has earned 40 before the tank empties, so
        // the balance is expected to rise by 80, twice that.
        ProgressCokies.progressGame.doubleCoins = DateTime.UtcNow.AddHours(1);
        Set(race, "moneyEarned", 40f);
        int money = ProgressCokies.shop.money;
        // An empty tank ends the race as a loss within 60 frames.
        car.benzineCapacity = 0;
        PlayerLoop.RunFrames(60);
        ProgressCokies.Levels.LevelsItem level = ProgressCokies.levels.GetLevelByID(1);
        Assert.False(level.won);
        Assert.Equal(1, level.loses);
        Assert.Equal(0, level.rewardBluePrint);
        Assert.False(ProgressCokies.levels.GetLevelByID(2).activatedLevel);
        Assert.False(ProgressCokies.progressGame.lastResult);
        Assert.Equal(money + 80, ProgressCokies.shop.money);
        Assert.Equal("0", hud.HUD.FinishResult.RocketsLeft.text);
    }

    [Fact]
    public void BossMissionIsLostAtTheLineWhileTheBossLivesAndWonOnceHeIsDead()
    {
        // Mission 3 has a boss: reaching the line while it lives counts as a loss.
        StartRace(3);
        Finish();
        Assert.Equal(1, ProgressCokies.levels.GetLevelByID(3).loses);
        Assert.False(ProgressCokies.levels.GetLevelByID(3).won);

        PlayerLoop.Reset();
        StartRace(3);
        // OnBossDie is private and is called with a null enemy; only the boss's death has to be
        // recorded before the car crosses the line.
        Call(race, "OnBossDie", (CONEnemyControllerBase)null);
        Finish();
        Assert.True(ProgressCokies.levels.GetLevelByID(3).won);
        Assert.Equal(1, ProgressCokies.progressGame.countKillBoss);
        Assert.True(ProgressCokies.progressGame.ShowRateUs);
        Assert.Equal(1, ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.KillBoss).MyValues);
    }

    [Fact]
    public void ChestGivesEachBoxInTurnAndTheLastOneDoubled()
    {
        // No race runs here. Only the HUD is built, with mission 2 as the current task, and the
        // chest is opened by calling GetRewardFromBox directly.
        GlobalGame.Init();
        MANBaseManager.taskId = 2;
        BuildHud();
        RewardWinBox box = hud.HUD.FinishResult.finishBoxReward;
        ProgressCokies.progressGame.doubleCoins = DateTime.UtcNow.AddHours(1);
        int fuel = ProgressCokies.progressGame.CountFuel, money = ProgressCokies.shop.money, prints = ProgressCokies.shop.bluePrintFuel;

        // Each call gives the next box: 3 fuel prints, then 5 fuel, then 300 coins, then 600 more,
        // so the balance ends 900 up and the level's blueprint reward reaches 4. A fifth call
        // changes nothing.
        box.GetRewardFromBox();
        Assert.Equal(prints + 3, ProgressCokies.shop.bluePrintFuel);
        box.GetRewardFromBox();
        Assert.Equal(fuel + 5, ProgressCokies.progressGame.CountFuel);
        box.GetRewardFromBox();
        Assert.Equal(money + 300, ProgressCokies.shop.money);
        box.GetRewardFromBox();
        Assert.Equal(money + 900, ProgressCokies.shop.money);
        Assert.Equal(4, ProgressCokies.levels.GetLevelByID(2).rewardBluePrint);
        box.GetRewardFromBox();
        Assert.Equal(money + 900, ProgressCokies.shop.money);
        Assert.Equal(4, ProgressCokies.levels.GetLevelByID(2).rewardBluePrint);
    }

    [Fact]
    public void HudFollowsTheRaceEachFrame()
    {
        StartRace(1);
        Assert.True(hud.HUD.TaskParent.transform.GetChild(0).gameObject.activeSelf);
        car.Rockets = 3;
        car.SetDamage(500);
        car.transform.position = new Vector3(50, 0, 0);
        // The ally comes from the same car resource that StartRace changed, so it also has 1000
        // health, and 250 damage leaves 0.75.
        CONPlayerControlls ally = UnityEngine.Object.Instantiate(Resources.Load("Cars/TestCar") as GameObject).GetComponent<CONPlayerControlls>();
        hud.RegisterSupport(ally);
        hud.HUD.friendHp.Init(ally);
        hud.HUD.friendHp.Active = true;
        GameObject prefab = Resources.Load("Cars/TestEnemy") as GameObject;
        // The enemy has 400 health and stands at x 100, halfway between the start and the finish.
        CONEnemyStatic enemy = prefab.AddComponent<CONEnemyStatic>();
        enemy.deathGenerators = new GenerationEventInPool[0];
        enemy.health = 400;
        enemy = UnityEngine.Object.Instantiate(enemy, new Vector3(100, 0, 0), Quaternion.identity);
        race.RegisterEnemy(enemy, false);
        // The first frame registers the ally and the enemy with the HUD, and the second shows the
        // damage dealt between the two frames.
        PlayerLoop.RunFrames(1);
        ally.SetDamage(250);
        enemy.SetDamage(300);
        PlayerLoop.RunFrames(1);

        // Traced values: 500 of 1000 health is 0.5, shown raised to the power 1.3; the car at 50
        // of 200 gives 0.25 on the progress bar and its marker; the enemy at 100 gives 0.5; the
        // first task bar is expected at 0.25 raised to 0.85.
        Assert.Equal("3", hud.HUD.CountRockets.text);
        Assert.Equal(Mathf.Pow(0.5f, 1.3f), hud.HUD.HpBarImage.fillAmount, 3);
        Assert.Equal(0.25f, hud.HUD.ProgressBar.fillAmount, 3);
        Assert.Equal(0.25f, hud.HUD.MyPos.value, 3);
        Assert.Equal(0.75f, hud.HUD.SupportHpBar.fillAmount, 3);
        Assert.Equal(0.75f, hud.HUD.friendHp.pbr.fillAmount, 3);
        Assert.True(hud.HUD.FuelImage.fillAmount > 0.99f);
        Assert.Equal(0.5f, hud.HUD.EnemyPosition.value, 3);
        Assert.Equal(Mathf.Pow(0.25f, 0.85f), hud.progressItems[0].progressTransform.GetChild(0).GetComponent<Image>().fillAmount, 3);
    }

    [Fact]
    public void PauseThenRestartSpendsFuelAgainAndExitGoesToCrossMenu()
    {
        // Pausing shows the fuel a restart would cost as -5.
        StartRace(1);
        hud.HUD.Pause.onClick.Invoke();
        Assert.Equal(MANGameManager.eStates.Pause, MANGameManager.CurrentState);
        Assert.True(hud.HUD.PauseObject.activeSelf);
        Assert.Equal("-5", hud.HUD.TextCountFuel.text);
        hud.HUD.Resume.onClick.Invoke();
        PlayerLoop.RunFrames(5);
        Assert.Equal(MANGameManager.eStates.Game, MANGameManager.CurrentState);
        Assert.False(hud.HUD.PauseObject.activeSelf);

        // Restart asks for confirmation first; after yes and 30 frames the mission's level scene
        // is active and fuel is expected at 20.
        hud.HUD.Pause.onClick.Invoke();
        hud.HUD.Reset.onClick.Invoke();
        Assert.True(hud.HUD.AreYouSure.activeSelf);
        hud.HUD.ButtonYesRestart.onClick.Invoke();
        PlayerLoop.RunFrames(30);
        Assert.Equal(20, ProgressCokies.progressGame.CountFuel);
        Assert.Equal("Lvl_01_01", SceneManager.GetActiveScene().name);

        PlayerLoop.Reset();
        StartRace(1);
        int fuel = ProgressCokies.progressGame.CountFuel;
        // Exit confirmed through the controller's own yes button goes to CrossMenu and leaves fuel
        // as it was.
        hud.HUD.Pause.onClick.Invoke();
        hud.HUD.Exit.onClick.Invoke();
        hud.AreYouYes.onClick.Invoke();
        PlayerLoop.RunFrames(30);
        Assert.Equal("CrossMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(fuel, ProgressCokies.progressGame.CountFuel);
    }

    [Fact]
    public void RestartWithTooLittleFuelOpensTheShopInstead()
    {
        // With 3 fuel, below the 5 a restart costs, the fuel text takes ColorNotFuel, and Reset
        // asks nothing: no confirmation, no fuel spent, and the game stays paused.
        StartRace(1);
        ProgressCokies.progressGame.CountFuel = 3;
        hud.HUD.Pause.onClick.Invoke();
        Assert.Equal(hud.HUD.ColorNotFuel, hud.HUD.TextCountFuel.color);
        hud.HUD.Reset.onClick.Invoke();
        PlayerLoop.RunFrames(30);
        Assert.False(hud.HUD.AreYouSure.activeSelf);
        Assert.Equal(3, ProgressCokies.progressGame.CountFuel);
        Assert.Equal(MANGameManager.eStates.Pause, MANGameManager.CurrentState);
    }

}
