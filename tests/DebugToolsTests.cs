/*
 * Exercises the game's debug tooling: a hidden cheat menu opened by repeated taps, saving and
 * loading Car2D module settings, scene-switching and localization debug scripts, culling and
 * notification test buttons, a post-processing material cache, a batch of visual debug scripts,
 * and cheats used during a race. Shown and Press read ModalWindow's private fields through the
 * Scene base's Get, so the cheat tests find and invoke menu buttons by name. The tests share
 * global game state such as ProgressCokies, ConfigLoader and static flags, and some reset what
 * they change, like DebugFacade.isDebug and GenerateDelegate. PlayerLoop.RunFrames advances frames
 * so that Start and Update run before each assertion.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Lorvizo.Car2D.Modules;
using Lorvizo.DebugModule;
using Lorvizo.Social;
using MeBlueLocalNotification;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The cheat menu, the debug scripts and the Car2D module settings file.
public class DebugToolsTests : Scene
{
    // The buttons of the window that ModalWindow shows, as OnGUI would draw them.
    static ButtonInfo[] Shown()
    {
        ModalWindow modal = ModalWindow.instance;
        int shown = Get<int>(modal, "_shown");
        // A negative _shown index means no window is open, and null tells the caller the menu is
        // closed; the first test relies on this after fifteen taps.
        if (shown < 0)
            return null;
        // _shown indexes the _windows list, and the buttons array of that entry is what the menu
        // would draw.
        object window = Get<IList>(modal, "_windows")[shown];
        return Get<ButtonInfo[]>(window, "buttons");
    }

    static void Press(string name)
    {
        // Names must match exactly, trailing spaces included; pressing with no window open or with
        // an unknown name throws, which fails the test.
        Shown().First(b => b.name == name).Invoke();
    }

    [Fact]
    public void SixteenthTapOpensTheCheatMenuWhoseButtonsChangeProgress()
    {
        Fill(Resources.Load<GameObject>("Logic/LoadSorryGuys").AddComponent<GUIAdvertWindow>(), null, depth: 1);
        GlobalGame.Init();
        Button tap = new GameObject("Cheat", typeof(Button), typeof(CheatActivator)).GetComponent<Button>();
        // One frame lets CheatActivator start before the button is tapped.
        PlayerLoop.RunFrames(1);
        // Fifteen taps leave the menu closed and the sixteenth opens it with 34 buttons.
        for (int i = 0; i < 15; i++)
            tap.onClick.Invoke();
        Assert.Null(Shown());
        tap.onClick.Invoke();
        Assert.Equal(34, Shown().Length);

        int fuel = ProgressCokies.progressGame.CountFuel;
        int gold = ProgressCokies.shop.premMoney;
        Press("Fuel add");
        Press("Add 5000 gold");
        // "Fuel add" adds 50 fuel and "Add 5000 gold" adds 5000 premium money to whatever was
        // there.
        Assert.Equal(fuel + 50, ProgressCokies.progressGame.CountFuel);
        Assert.Equal(gold + 5000, ProgressCokies.shop.premMoney);
        Press("End fuel");
        Assert.Equal(0, ProgressCokies.progressGame.CountFuel);

        // The car at index 5 starts as a special car that is not yet bought.
        ProgressCokies.Shop.Car boss = ProgressCokies.shop.cars[5];
        Assert.True(boss.isSpecialCar && !boss.bought);
        Press("Boss Car ");
        Assert.True(boss.bought);
        // Buying the boss car sets all four upgrade levels to 4 and its next play time 50 to 60
        // seconds from now.
        Assert.Equal(new[] { 4, 4, 4, 4 }, new[] { boss.armorProgress, boss.damageProgress, boss.fuelProgress, boss.speedProgress });
        Assert.InRange((boss.timeNextPlay - DateTime.UtcNow).TotalSeconds, 50, 60);
        // A second press on a bought boss car leaves its upgrades alone, so speedProgress stays at
        // 2.
        boss.speedProgress = 2;
        Press("Boss Car ");
        Assert.Equal(2, boss.speedProgress);
        Press("Refresh boss car");
        Assert.True(boss.timeNextPlay <= DateTime.UtcNow);

        Press("Open all cars");
        Assert.All(ProgressCokies.shop.cars, c => Assert.True(c.bought));
        // Opening cars also sets each car's blueprints to the count in the upgrade config; the car
        // at index 1 is checked.
        Assert.Equal(ConfigLoader.CarUpgrade.Cars[1].CountBluePrint, ProgressCokies.shop.cars[1].bluePrint);
        Press("Open all levels");
        Assert.All(ConfigLoader.TaskRelations.tasks, t => Assert.True(ProgressCokies.levels.GetLevelByID(t.id).isOpen));
        Press("Set Win levels");
        Assert.All(ProgressCokies.levels.levelTasks, l => Assert.True(l.won && l.tookThePrize));

        Press("All Achivs");
        Assert.True(ProgressCokies.achivs.Magnat.activated);
        Assert.Equal(10000, ProgressCokies.achivs.Magnat.currentCount);

        Press("Double reset");
        // new DateTime(1, 1, 1) equals DateTime.MinValue, so the double-coins timer is cleared
        // rather than set.
        Assert.Equal(new DateTime(1, 1, 1), ProgressCokies.progressGame.doubleCoins);
        Press("reset megapack");
        // After the reset, activating megapack 3 turns all three packs on without marking any as
        // bought.
        Press("Active megapack 3");
        Assert.Equal(new[] { true, true, true }, ProgressCokies.progressGame.ActiveMegapacks);
        Assert.Equal(new[] { false, false, false }, ProgressCokies.progressGame.buyMegaPacks);

        Press("show finish animation");
        Assert.True(ProgressCokies.progressGame.WatchFinishAnimation);
        Press("restore finish animation");
        Assert.False(ProgressCokies.progressGame.WatchFinishAnimation);

        ProgressCokies.Daily.upgrades.count = 3;
        ProgressCokies.Daily.claimedReward = true;
        Press("Refresh Daily Task");
        Assert.Equal(0, ProgressCokies.Daily.upgrades.count);
        Assert.False(ProgressCokies.Daily.claimedReward);
        ProgressCokies.GameMission missions = ProgressCokies.gamesMission;
        int days = missions.gameDays;
        missions.countOpenBox = 2;
        missions.claimedDayliReward = true;
        Press("Refresh Daily Mission");
        // Refreshing the daily mission advances the day counter by one and clears the opened-box
        // count and the claimed flag.
        Assert.Equal(days + 1, missions.gameDays);
        Assert.Equal(0, missions.countOpenBox);
        Assert.False(missions.claimedDayliReward);

        Press("Login");
        // One frame lets the login finish, after which the only user is the local player.
        PlayerLoop.RunFrames(1);
        Assert.True(FBLeaderboard.IsUserLoggedIn);
        Assert.Equal("Local Player", FBLeaderboard.users.Single().username);
        Press("Set Facebook scores");
        Press("Get Friends");
        Press("Logout");
        Assert.False(FBLeaderboard.IsUserLoggedIn);
        Assert.Empty(FBLeaderboard.users);

        // These need no race, map or HUD; outside a race Win Race and Time2Die do nothing.
        foreach (string name in new[] { "Win Race", "Time2Die", "Disable/Enable HUD", "ADV", "Request Fyber", "arena open" })
            Press(name);

        // "Ads" replaces the main window with a submenu of four advert buttons.
        Press("Ads");
        Assert.Equal(new[] { "ADMob Int", "ADMob Rew", "Unity Int", "Unity Rew" }, Shown().Select(b => b.name));
        Press("ADMob Rew");
        Press("Unity Rew");
        Press("Unity Rew");
        // After one AdMob and two Unity rewarded videos, no revive video is left to offer.
        Assert.False(AdvertWrapper.instance.GetNextAd(AdvertWrapper.eRewardVideoType.Revive));
        Press("Unity Int");
        Assert.True(AdvertWrapper.instance.ActiveWindowAdvert);
        // Showing the Unity interstitial opens the advert window and stores 1 in the interstitial
        // counter pref.
        Assert.Equal(1, PlayerPrefs.GetInt("deadParadiseInterstitialShow"));
        Press("ADMob Int");
        // Two frames after the AdMob interstitial, a single tap shows the full 34-button menu
        // again.
        PlayerLoop.RunFrames(2);
        tap.onClick.Invoke();
        Assert.Equal(34, Shown().Length);
        Press("Refresh videos");
        // "Refresh videos" makes a revive video available again.
        Assert.True(AdvertWrapper.instance.GetNextAd(AdvertWrapper.eRewardVideoType.Revive));
    }

    [Fact]
    public void ModuleSettingsAreSavedToDataPathAndLoadedBack()
    {
        GameObject car = new GameObject("Car");
        // The car stays inactive while its modules are set up, so their Awake does not run before
        // the values are assigned.
        car.SetActive(false);
        CONVehicleController settings = car.AddComponent<CONVehicleController>();
        Health health = car.AddComponent<Health>();
        Engine engine = car.AddComponent<Engine>();
        // Engine gets an empty wheel list before any save or load touches it.
        engine.Wheels = new System.Collections.Generic.List<WheelCollider>();
        health.MaxHealth = 200;
        health.Restore = true;
        engine.MaxSpeed = 30;

        settings.Save("Car1");
        // Save writes the settings to "<name>.xml" inside Application.dataPath.
        Assert.True(File.Exists(Path.Combine(Application.dataPath, "Car1.xml")));
        health.MaxHealth = 5;
        health.Restore = false;
        engine.MaxSpeed = 1;
        settings.Load("Car1");
        Assert.Equal(200, health.MaxHealth);
        // Loading restores MaxHealth and also sets the current health to it: 200 and 200.
        Assert.Equal(200, health.HealthValue);
        Assert.True(health.Restore);
        Assert.Equal(30, engine.MaxSpeed);

        health.MaxHealth = 80;
        engine.MaxSpeed = 2;
        // Saving a single module rewrites only the health data, so the engine's MaxSpeed of 2 is
        // not stored and loading brings back the 30 saved earlier.
        settings.Save(health, "Car1");
        settings.Load("Car1");
        Assert.Equal(80, health.MaxHealth);
        Assert.Equal(30, engine.MaxSpeed);

        // Loading a name with no file behind it throws FileNotFoundException.
        Assert.Throws<FileNotFoundException>(() => settings.Load("Missing"));
    }

    [Fact]
    public void GoToDefaultSceneLoadsCrossMenuOnlyOutsideARace()
    {
        string scene = SceneManager.GetActiveScene().name;
        GameObject race = new GameObject("Race");
        // A disabled race manager is enough for TestGoToDefaultScene to leave the active scene
        // unchanged.
        race.AddComponent<MANRaceManager>().enabled = false;
        race.AddComponent<TestGoToDefaultScene>();
        PlayerLoop.RunFrames(2);
        Assert.Equal(scene, SceneManager.GetActiveScene().name);

        UnityEngine.Object.Destroy(race);
        // Destroy takes effect at the end of the frame, so one frame passes before the next object
        // is created.
        PlayerLoop.RunFrames(1);
        new GameObject("Go", typeof(TestGoToDefaultScene));
        PlayerLoop.RunFrames(2);
        // With no race manager present, the script loads the CrossMenu scene within two frames.
        Assert.Equal("CrossMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void LocalizationDialoguesShowEachMissionAndMendAMistypedKey()
    {
        GlobalGame.Init();
        SCRTasksRelations.TaskItem[] tasks = ConfigLoader.TaskRelations.tasks;
        tasks[0].name = "Mission 1";
        // Each mission's realNameMission holds the same text as the dialog field being checked.
        tasks[0].realNameMission = tasks[0].dialog = "Fuel refilled. Let`s go!";
        tasks[1].name = "Mission 2";
        tasks[1].realNameMission = tasks[1].rewardDialog = "Open your chest, before it disappears!";
        tasks[1].dialog = "Car upgrade is done. Time to battle";
        TestLocalizationDialogues dialogues = Make<TestLocalizationDialogues>(null, "Dialogues", active: true);
        PlayerLoop.RunFrames(1);
        Assert.Equal("Mission 1", dialogues.MissionName.text);
        Assert.Equal("Fuel refilled. Let`s go!", dialogues.dialogue.text);

        dialogues.next.onClick.Invoke();
        Assert.Equal("Mission 2", dialogues.MissionName.text);
        Assert.Equal("Open your chest, before it disappears!", dialogues.rewardDialogues.text);
        // The second mission's dialog does not match its realNameMission, so the screen shows
        // "ERROR" and the task's dialog is rewritten to "Car upgrade is done. Time for battle!".
        Assert.Equal("ERROR", dialogues.dialogue.text);
        Assert.Equal("Car upgrade is done. Time for battle!", tasks[1].dialog);

        dialogues.next.onClick.Invoke();
        dialogues.prev.onClick.Invoke();
        dialogues.prev.onClick.Invoke();
        // One step forward and two back leaves step at 0.
        Assert.Equal(0, dialogues.step);
        dialogues.next.onClick.Invoke();
        // Coming back to the second mission now shows the mended text.
        Assert.Equal("Car upgrade is done. Time for battle!", dialogues.dialogue.text);
    }

    [Fact]
    public void CullingButtonsFlipOneLayerOrAll()
    {
        Camera cam = new GameObject("Camera", typeof(Camera)).GetComponent<Camera>();
        cam.tag = "MainCamera";
        // -1 sets every bit, so all layers are drawn.
        cam.cullingMask = -1;
        TestCulling culling = Make<TestCulling>(null, "Panel", active: true);
        PlayerLoop.RunFrames(1);

        culling.enemy.onClick.Invoke();
        // The Enemy button clears only that layer's bit; for example layer 9 gives ~(1 << 9).
        Assert.Equal(~(1 << LayerMask.NameToLayer("Enemy")), cam.cullingMask);
        culling.cullAll.onClick.Invoke();
        Assert.Equal(0, cam.cullingMask);
        // Pressing cull-all a second time and then Enemy again ends with every layer drawn.
        culling.cullAll.onClick.Invoke();
        culling.enemy.onClick.Invoke();
        Assert.Equal(-1, cam.cullingMask);
        Assert.True(DebugFacade.isDebug);
        // The script turns on the static debug flag, so the test turns it off so that it does not
        // leak into other tests.
        DebugFacade.isDebug = false;
    }

    [Fact]
    public void NotificationTestButtonsScheduleAndCancel()
    {
        GlobalGame.Init();
        LocalNotification.CancelAllNotification();
        NotificationTimersTest[] tests = new NotificationTimersTest[3];
        NotificationTimersTest.EtypeNotification[] types = { NotificationTimersTest.EtypeNotification.time, NotificationTimersTest.EtypeNotification.minut5, NotificationTimersTest.EtypeNotification.cancel };
        for (int i = 0; i < 3; i++)
        {
            GameObject go = new GameObject("N" + i, typeof(Button));
            // Each object stays inactive until its type and timer are set, so the component sees
            // them when it is enabled.
            go.SetActive(false);
            tests[i] = go.AddComponent<NotificationTimersTest>();
            tests[i].type = types[i];
            tests[i].timer = 30;
            go.SetActive(true);
        }
        PlayerLoop.RunFrames(1);

        tests[0].button.onClick.Invoke();
        // The time notification's message includes the timer, here 30.
        Assert.Contains(LocalNotification.Scheduled, n => n.message == "is time test 30");
        tests[1].button.onClick.Invoke();
        // The five-minute button also activates megapack index 1 and adds at least one more
        // scheduled notification.
        Assert.True(ProgressCokies.progressGame.ActiveMegapacks[1]);
        Assert.True(LocalNotification.Scheduled.Count >= 2);
        tests[2].button.onClick.Invoke();
        // The cancel button clears every scheduled notification.
        Assert.Empty(LocalNotification.Scheduled);
    }

    [Fact]
    public void MaterialFactoryKeepsOneMaterialPerShader()
    {
        var factory = new UnityEngine.PostProcessing.MaterialFactory();
        Material bloom = factory.Get("Hidden/Post FX/Bloom");
        // Get returns one cached material per shader name.
        Assert.Same(bloom, factory.Get("Hidden/Post FX/Bloom"));
        Assert.Equal("PostFX - Bloom", bloom.name);
        // The material name is "PostFX - " followed by the last part of the shader name; "Grain"
        // gives "PostFX - Grain".
        Assert.Equal("PostFX - Grain", factory.Get("Grain").name);
        factory.Dispose();
        PlayerLoop.RunFrames(1);
        // Dispose destroys the cached materials, and after a frame Unity's overloaded == reports
        // the destroyed material as null.
        Assert.True(bloom == null);
        // After disposal the cache is empty, so Get builds a new material.
        Assert.NotSame(bloom, factory.Get("Hidden/Post FX/Bloom"));
    }

    [Fact]
    public void VisualDebugScriptsRunOnTheirObjects()
    {
        GlobalGame.Init();
        var errors = new System.Collections.Generic.List<string>();
        // Only errors and exceptions are collected, and the list is checked both after setup and
        // at the end.
        Action<string, LogType> log = (m, t) => { if (t == LogType.Exception || t == LogType.Error) errors.Add(m); };
        Application.logMessageReceived += log;
        Camera cam = new GameObject("Camera", typeof(Camera)).GetComponent<Camera>();
        cam.tag = "MainCamera";
        GameObject menu = new GameObject("Menu");
        menu.SetActive(false);
        // The cross menu is added disabled while its object is inactive; after the frames its
        // _blocked field is expected to be true.
        menu.AddComponent<LogicCrossMenu>().enabled = false;
        menu.SetActive(true);
        new GameObject("fkdlsa", typeof(fkdlsa));
        dfklgjdf replay = new GameObject("Anim", typeof(Animator), typeof(dfklgjdf)).GetComponent<dfklgjdf>();
        new GameObject("gdfgdfgd", typeof(gdfgdfgd));
        new GameObject("rwqrwqr", typeof(rwqrwqr));
        new GameObject("Script", typeof(TestScriptCanvas));
        Material holo = new Material(Shader.Find("Standard"));
        holo.SetFloat("_Glossiness", 0);
        GameObject holographic = new GameObject("Holo", typeof(MeshRenderer));
        holographic.GetComponent<MeshRenderer>().sharedMaterial = holo;
        // The holographic script copies its dot value into the material's _Glossiness, which goes
        // from 0 to 0.5.
        holographic.AddComponent<TestShaderHolographic>().dot = 0.5f;
        GameObject parallax = new GameObject("Parallax", typeof(ParallaxTest));
        // The parallax object starts at 45 degrees about y and is expected back at identity after
        // the frames.
        parallax.transform.rotation = Quaternion.Euler(0, 45, 0);
        GameObject plane = new GameObject("Plane", typeof(MeshFilter), typeof(MeshRenderer));
        ExampleWheelController wheel = new GameObject("Wheel", typeof(Rigidbody), typeof(ExampleWheelController)).GetComponent<ExampleWheelController>();
        wheel.acceleration = 600;
        wheel.motionVectorRenderer = new GameObject("Motion", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        plane.GetComponent<MeshRenderer>().sharedMaterial = holo;
        plane.AddComponent<UserExtensiblePlane>();
        GameObject wide = UnityEngine.Object.Instantiate(plane);
        // A plain plane gets 4 vertices, while a field of 2.4 by 3 gets 24.
        wide.GetComponent<UserExtensiblePlane>().fieldSize = new Rect(0, 0, 2.4f, 3);
        GameObject merge = new GameObject("Merge");
        merge.SetActive(false);
        foreach (string part in new[] { "A", "B" })
        {
            GameObject g = new GameObject(part, typeof(MeshFilter), typeof(MeshRenderer));
            g.transform.SetParent(merge.transform);
            // Each part's second UV is (0.5, 0.5) on a 64-wide texture, so merging can be checked
            // per part.
            g.GetComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[2], uv = new[] { Vector2.zero, new Vector2(0.5f, 0.5f) } };
            g.GetComponent<MeshRenderer>().sharedMaterial = new Material(holo) { mainTexture = new Texture2D(64, 64) };
        }
        merge.AddComponent<MergeMeshes>();
        merge.AddComponent<MergeMeshesManager>();
        merge.SetActive(true);
        new GameObject("Bench", typeof(TMPro.Examples.Benchmark03));
        GameObject explosions = new GameObject("Explosions");
        for (int i = 0; i < 10; i++)
        {
            GameObject e = new GameObject("Exp" + i);
            e.SetActive(false);
            e.transform.SetParent(explosions.transform);
        }
        explosions.AddComponent<TestExplosions>();
        ScriptableObject.CreateInstance<SCRExample>();

        PlayerLoop.RunFrames(5);
        Assert.Empty(errors);
        // Out of ten inactive children, TestExplosions has between two and five active after five
        // frames; the object is then destroyed so it stops running.
        Assert.InRange(Enumerable.Range(0, 10).Count(i => explosions.transform.GetChild(i).gameObject.activeSelf), 2, 5);
        UnityEngine.Object.Destroy(explosions);
        Assert.True(Get<bool>(menu.GetComponent<LogicCrossMenu>(), "_blocked"));
        Assert.Equal(0.5f, holo.GetFloat("_Glossiness"));
        Assert.NotNull(GenerationEventInPool.GenerateDelegate);
        // One of the scripts sets this static delegate, and it is cleared so later tests start
        // without it.
        GenerationEventInPool.GenerateDelegate = null;
        Assert.Equal(Quaternion.identity, parallax.transform.rotation);
        MeshRenderer[] merged = merge.GetComponentsInChildren<MeshRenderer>();
        Assert.Same(merged[0].sharedMaterial, merged[1].sharedMaterial);
        // The two 64-wide textures are packed side by side into one 128-wide atlas shared by both
        // renderers.
        Assert.Equal(128, merged[0].sharedMaterial.mainTexture.width);
        // Merging halves u and offsets it by the part's slot while v is unchanged: 0.5 becomes
        // 0.25 for A and 0.5 * 0.5 + 0.5 = 0.75 for B.
        Assert.Equal(new Vector2(0.25f, 0.5f), merged[0].GetComponent<MeshFilter>().sharedMesh.uv[1]);
        Assert.Equal(new Vector2(0.75f, 0.5f), merged[1].GetComponent<MeshFilter>().sharedMesh.uv[1]);
        Assert.Equal(4, plane.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
        Assert.Equal(24, wide.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
        // The benchmark script creates twelve TextMeshPro objects.
        Assert.Equal(12, UnityEngine.Object.FindObjectsOfType<TMPro.TextMeshPro>().Length);

        Input.SetKey(KeyCode.UpArrow, true);
        PlayerLoop.RunFrames(1);
        // With UpArrow held, the motion amount reaches 0.12 after one frame and 0.25 after eleven,
        // and the wheel spins at -100 about x.
        Assert.Equal(0.12f, wheel.motionVectorRenderer.material.GetFloat("_MotionAmount"), 4);
        PlayerLoop.RunFrames(10);
        Assert.Equal(0.25f, wheel.motionVectorRenderer.material.GetFloat("_MotionAmount"));
        Assert.Equal(-100, wheel.GetComponent<Rigidbody>().angularVelocity.x, 3);
        Input.ResetInput();
        PlayerLoop.RunFrames(150);
        // After the input is released and 150 frames pass, the replay's time is between 0 and 2.
        Assert.InRange(replay.time, 0, 2);
        Application.logMessageReceived -= log;
        Assert.Empty(errors);
    }

    // A race of the given mission as RaceTests builds it, with the HUD's canvas and finish chest that the cheats reach.
    static GameObject Race(int task)
    {
        RaceTests.Load(task);
        GameObject level = RaceTests.Build();
        // The HUD gets a Canvas so the HUD toggle cheat has one to enable and disable.
        LogicHUDController.Instance.gameObject.AddComponent<Canvas>();
        RaceTests.FinishBox();
        return level;
    }

    [Fact]
    public void RaceCheatsMakeThePlayerImmortalWinOrDieBesideATestTurnObject()
    {
        var errors = new List<string>();
        Action<string, LogType> log = (m, t) => { if (t == LogType.Exception || t == LogType.Error) errors.Add(m); };
        // The race is built before the log hook is attached, so errors during setup are not
        // counted.
        GameObject level = Race(1);
        Application.logMessageReceived += log;
        GameObject turn = new GameObject("Turn");
        // The turn object stays inactive while its vehicle and components are set up, then becomes
        // active with them in place.
        turn.SetActive(false);
        CONVehicleController vehicle = RaceTests.Vehicle(turn);
        vehicle.EngineModule.MaxSpeed = 30;
        Set(turn.AddComponent<CONTestTurnObject>(), "_vehicle", vehicle);
        foreach (MonoBehaviour c in turn.GetComponentsInChildren<MonoBehaviour>(true)) Fill(c, null, depth: 1);
        turn.SetActive(true);
        CONPlayerControlls player = RaceTests.Run(level);
        // The turn vehicle is moving along +x once the race runs.
        Assert.True(vehicle.rigid.velocity.x > 0);

        GlobalGame.EnableCheats();
        Press("Set immortals");
        // "Set immortals" toggles both immortality and infinite fuel together.
        Assert.True(player.immortal && player.infiniteFuel);
        Press("Time2Die");
        // While the player is immortal, Time2Die leaves health at its maximum.
        Assert.Equal(player.MaxHealth, player.Health);
        Press("Disable/Enable HUD");
        Assert.False(LogicHUDController.Instance.GetComponent<Canvas>().enabled);
        Press("Set immortals");
        Assert.False(player.immortal || player.infiniteFuel);
        Press("Time2Die");
        // With immortality toggled off, Time2Die drops health to 0, and after 100 frames the game
        // manager is in the Revive state.
        Assert.Equal(0, player.Health);
        PlayerLoop.RunFrames(100);
        Assert.Equal(MANGameManager.eStates.Revive, MANGameManager.CurrentState);
        Application.logMessageReceived -= log;
        Assert.Empty(errors);

        RaceTests.Run(Race(2));
        Press("Win Race");
        PlayerLoop.RunFrames(100);
        // Win Race marks only the current mission, 2, as won, and mission 1 from the earlier race
        // stays unwon.
        Assert.True(ProgressCokies.levels.GetLevelByID(2).won);
        Assert.False(ProgressCokies.levels.GetLevelByID(1).won);
    }
}
