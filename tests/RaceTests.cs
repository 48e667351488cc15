/*
 * Builds the race scene in code and plays its missions frame by frame. Vehicle, Enemy and Build
 * stand in for the prefabs and scene objects, and Item registers an enemy kind as a difficulty
 * item. Level calls Load (init, load the mission's scene), starts recording logged errors, then
 * calls Build, leaving the level object inactive. Run or the test switches it on and places the
 * car. Ends subscribes to the task manager so mission results are kept as "won reason" strings,
 * and most tests finish by expecting no logged errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RaceTests : Scene
{
    internal static CONVehicleController Vehicle(GameObject car)
    {
        // Torque 100 with force driving enabled lets the car gain speed from the controller alone.
        // The returned controller is wired into player, enemy and escort cars by the callers.
        var engine = car.AddComponent<Lorvizo.Car2D.Modules.Engine>();
        engine.Torque = 100;
        var vehicle = car.AddComponent<CONVehicleController>();
        vehicle.wheels = new[] { Child<WheelCollider>(car.transform) };
        vehicle.graphWheels = new GameObject[0];
        vehicle.useForce = true;
        vehicle.rigid = car.AddComponent<Rigidbody>();
        vehicle.EngineModule = engine;
        return vehicle;
    }

    // An enemy prefab as the scene asset would hold it: a car (when the kind drives), a collider, the controller, a gun.
    static T Enemy<T>(string name) where T : CONEnemyControllerBase
    {
        var prefab = Resources.Load("Enemies/" + name) as GameObject;
        // Only kinds derived from CONEnemyVehicle get a drivable vehicle. Turrets, spawners and
        // the wreck get just a collider and their controller.
        var vehicle = typeof(CONEnemyVehicle).IsAssignableFrom(typeof(T)) ? Vehicle(prefab) : null;
        prefab.AddComponent<BoxCollider>();
        var enemy = prefab.AddComponent<T>();
        if (vehicle != null) Set(enemy, "_vehicle", vehicle);
        var shooter = enemy as CONEnemyShootable;
        // The single child weapon is stored both as weapon and as the only entry of weapons, so
        // both fields refer to the same ACTWeapon.
        if (shooter != null) shooter.weapons = new[] { shooter.weapon = Child<ACTWeapon>(prefab.transform) };
        foreach (MonoBehaviour c in prefab.GetComponentsInChildren<MonoBehaviour>(true)) Fill(c, null, depth: 1);
        return enemy;
    }

    internal static void Shooter()
    {
        // Difficulty item 0 becomes the shooter prefab. Activators and SpawnEnemyVehicle(0, …)
        // then spawn a shooting car.
        ConfigLoader.EnemyDifficulty.Items[0].go = Enemy<CONEnemyVehicleShoot>("Shooter").gameObject;
    }

    // Adds a difficulty item for the prefab with the shooter's stats; returns its index.
    static int Item(CONEnemyControllerBase prefab)
    {
        var items = ConfigLoader.EnemyDifficulty.Items;
        // Each added item copies item 0's units and gives a reward of 7. Worked number: with n
        // items already in the list, the new one's index is n, which is what is returned.
        items.Add(new UnitDifficultItem { name = prefab.name, go = prefab.gameObject, reward = 7, Units = items[0].Units });
        return items.Count - 1;
    }

    /// <summary>
    /// Error and exception messages logged after Level subscribes. Tests join them and expect an
    /// empty string.
    /// </summary>
    readonly List<string> errors = new List<string>();

    // Activates the level and puts the car where its run-up to the start line would take it (physics is not simulated).
    internal static CONPlayerControlls Run(GameObject level)
    {
        level.SetActive(true);
        PlayerLoop.RunFrames(5);
        // MANBaseManager.Instance is read only after the level has run five frames active, by
        // which time the manager has spawned the player's car.
        var player = MANBaseManager.Instance.playerControlls;
        player.transform.position = new Vector3(1, 1, 0);
        PlayerLoop.RunFrames(2);
        return player;
    }

    static List<string> Ends()
    {
        // The task manager is private to the level manager, so it is read by name. Each SetState
        // call adds a "won reason" entry such as "False CompletedTask".
        var tasks = Get<MANTaskManager>(MANBaseManager.Instance, "_taskManager");
        var ends = new List<string>();
        tasks.SetState += (won, over) => ends.Add(won + " " + over);
        return ends;
    }

    GameObject Level(int task, bool stealth = false)
    {
        // Load comes first because it initialises the game and switches scenes. Only errors logged
        // after that are recorded.
        Load(task);
        Application.logMessageReceived += (m, t) => { if (t == LogType.Exception || t == LogType.Error) errors.Add(m); };
        return Build(stealth);
    }

    internal static void Load(int task)
    {
        GlobalGame.Init();
        // Worked name: task 7 waits for "Lvl_01_07". The wait ends on that name or after 300
        // frames, whichever comes first, so a slow load shows up in the test's later checks.
        Assert.True(MANLevelBuilder.LoadLevel(task, false));
        for (int i = 0; i < 300 && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Lvl_01_0" + task; i++) PlayerLoop.RunFrames(1);
    }

    // The race scene's objects around the loaded level, with the level manager not yet started.
    internal static GameObject Build(bool stealth = false)
    {
        new GameObject("start") { tag = "Start" };
        new GameObject("finish") { tag = "Finish" }.transform.position = new Vector3(200, 0, 0);
        var cam = new GameObject("cam") { tag = "MainCamera" };
        cam.AddComponent<Camera>();
        Fill(cam.AddComponent<CONCameraController>(), null, depth: 1);
        new GameObject("pool").AddComponent<CarPoolEnemy>();
        var hud = new GameObject("hud", typeof(RectTransform));
        hud.SetActive(false);
        var hudc = hud.AddComponent<LogicHUDController>();
        Fill(hudc, null, depth: 3);
        // Each health bar is put inside a frame image of its own under the HUD, so each bar has a
        // parent frame.
        foreach (Image bar in new[] { hudc.HUD.HpBarImage, hudc.HUD.HpEnemyBar, hudc.HUD.SupportHpBar })
        {
            var frame = new GameObject("bar", typeof(RectTransform)).AddComponent<Image>();
            frame.transform.SetParent(hud.transform);
            bar.transform.SetParent(frame.transform);
        }
        // Ten task texts: the first five go under the in-game task list and the other five under
        // the pause screen's.
        for (int i = 0; i < 10; i++)
        {
            var bar = new GameObject("task", typeof(Text), typeof(SmartLocalization.Editor.LocalizedText));
            bar.transform.SetParent((i < 5 ? hudc.HUD.TaskParent : hudc.HUD.TaskParentPause).transform);
        }
        hudc.brifWindows.namesMission.Add(new GUIBriefingGame.MissionNames { typeTask = MANTaskManager.eTypeTask.KillEnemies, missionName = new GameObject().AddComponent<Text>() });
        hudc.HUD.gameObject.SetActive(true);
        hud.SetActive(true);
        // Car 0's prefab becomes the player car: the Player tag and layer, a collider, a vehicle,
        // and controls whose private controller, launcher and weapon fields are set by name.
        var car = Resources.Load("Cars/Car_0") as GameObject;
        car.tag = "Player";
        car.layer = LayerMask.NameToLayer("Player");
        car.AddComponent<BoxCollider>();
        var vehicle = Vehicle(car);
        var player = car.AddComponent<CONPlayerControlls>();
        Set(player, "_controlls", vehicle);
        player.skinner = car.AddComponent<CONSkinnerController>();
        Set(player, "_launcher", Child<ACTRocketLauncher>(car.transform));
        Set(player, "_weapons", new[] { Child<ACTWeapon>(car.transform) });
        player.ram = Child<ACTRam>(car.transform);
        foreach (MonoBehaviour c in car.GetComponentsInChildren<MonoBehaviour>(true)) Fill(c, null, depth: 1);
        var level = new GameObject("level");
        // The level object stays inactive, so the manager and builder do not start until Run or
        // the test switches it on.
        level.SetActive(false);
        if (stealth) level.AddComponent<MANStealthMissionManager>();
        else level.AddComponent<MANRaceManager>();
        level.AddComponent<MANLevelBuilder>().NameParallax = "";
        return level;
    }

    [Fact]
    public void LevelBuildPlacesTheXmlContentAndThePlayerCar()
    {
        var level = Level(1);
        var pooled = new GameObject("enemy");
        // A pooled enemy car is added before the level starts, so the build can be seen putting
        // pooled cars away.
        CarPoolEnemy.Instance.Pool.Add(new TypeCarInPool { stackGameObject = { new TypeCarInPool.CarInPool { GO = pooled } } });
        level.SetActive(true);
        PlayerLoop.RunFrames(5);

        Assert.Equal("", string.Join("\n", errors));
        Assert.Equal(new Vector3(300, 1, 0), GameObject.FindGameObjectWithTag("Finish").transform.position);
        Assert.Equal(40, UnityEngine.Object.FindObjectOfType<ELLETECEnemyActivator>().transform.position.x);
        var player = MANBaseManager.Instance.playerControlls;
        // The player car is placed STARTDISTANCE behind x 0 on the start line's height. The HUD is
        // linked to the same player and the game state is Game.
        Assert.Equal(new Vector3(-MANRaceManager.STARTDISTANCE, 1, 0), player.transform.position);
        Assert.Same(player, LogicHUDController.Instance.player);
        Assert.False(pooled.activeSelf);
        // The build hides pooled cars and parks them at −1000 on every axis, out of the level.
        Assert.Equal(new Vector3(-1000, -1000, -1000), pooled.transform.position);
        Assert.Equal(MANGameManager.eStates.Game, MANGameManager.CurrentState);
    }

    [Fact]
    public void DrivingByTheHudButtonsThenByTouchAfterTheSchemeChanges()
    {
        var level = Level(1);
        var hud = LogicHUDController.Instance;
        // The brake button is moved under the first control scheme's panel and shown, as that
        // scheme's layout holds it.
        hud.Break.transform.SetParent(hud.TypeControlsOne.transform);
        hud.Break.gameObject.SetActive(true);
        var rigid = Run(level).Vehicle.rigid;
        float speed = rigid.velocity.x;
        Assert.True(speed > 0);

        // Holding the mouse button while the pointer enters the brake counts as pressing it. Ten
        // frames of that lower the forward speed.
        Input.SetKey(KeyCode.Mouse0, true);
        hud.Break.OnPointerEnter(new UnityEngine.EventSystems.PointerEventData(null));
        PlayerLoop.RunFrames(10);
        hud.Break.OnPointerExit(null);
        Input.ResetInput();
        Assert.True(rigid.velocity.x < speed);

        speed = rigid.velocity.x;
        // Two "Change" events cycle the control scheme round to 0, which hides the first scheme's
        // panel. A stationary touch at that screen point then speeds the car up.
        MANBaseManager.Instance.OnEventValue("Change");
        MANBaseManager.Instance.OnEventValue("Change");
        Assert.Equal(0, ProgressCokies.progressGame.controls);
        Assert.False(hud.TypeControlsOne.activeSelf);
        Input.SetTouches(new Touch { phase = TouchPhase.Stationary, position = new Vector2(1000, 300) });
        PlayerLoop.RunFrames(10);
        Input.ResetInput();
        Assert.True(rigid.velocity.x > speed);
    }

    [Fact]
    public void PickedRocketsAreFiredFromThePoolAndDamageWhatIsNear()
    {
        var level = Level(1);
        var pool = new GameObject("pool").AddComponent<Pool>();
        var missilePrefab = Resources.Load("Pool/Missile_1") as GameObject;
        Fill(missilePrefab.AddComponent<ACTMissileRocket>(), null, depth: 1);
        Set(pool, "serializedList", new List<PoolBase.PoolItem> { new PoolBase.PoolItem { name = "Missile_1", prefab = missilePrefab } });
        var player = Run(level);
        // The launcher's damage is set to 30 so that the missile and the wall can be checked
        // against that number.
        player.GetComponentInChildren<ACTRocketLauncher>().damage = 30;
        int rockets = player.Rockets;

        var boosterObject = new GameObject("booster");
        boosterObject.SetActive(false);
        var booster = boosterObject.AddComponent<ACTBooster>();
        Fill(booster, null, depth: 1);
        boosterObject.SetActive(true);
        // Worked number: a rocket booster with value 2.9 adds 2 rockets, and the booster switches
        // itself off once taken.
        booster.value = 2.9f;
        booster.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
        Assert.Equal(rockets + 2, player.Rockets);
        Assert.False(booster.gameObject.activeSelf);

        var wallObject = new GameObject("wall");
        wallObject.SetActive(false);
        var wall = wallObject.AddComponent<ACTDamageObject>();
        Fill(wall, null, depth: 1);
        wallObject.SetActive(true);
        wall.Health = 100;
        wall.gameObject.AddComponent<BoxCollider>();
        // The wall stands at x 4, just ahead of the car, with 100 health.
        wall.transform.position = new Vector3(4, 1, 0);
        // One "Rocket" event fires one missile from the pool: the count goes from rockets + 2 to
        // rockets + 1.
        MANBaseManager.Instance.OnEventValue("Rocket");
        PlayerLoop.RunFrames(1);
        Assert.Equal(rockets + 1, player.Rockets);
        var missile = UnityEngine.Object.FindObjectOfType<ACTMissileRocket>();
        Assert.Equal(30, missile.damage);
        missile.SendMessage("OnTriggerEnter", wall.GetComponent<Collider>());
        PlayerLoop.RunFrames(2);
        // Worked number: the missile's 30 damage leaves the wall at 70. The missile returns to the
        // pool inactive and the player takes no damage.
        Assert.Equal(70, wall.Health);
        Assert.False(missile.gameObject.activeSelf);
        Assert.Equal(player.MaxHealth, player.Health);
    }

    [Fact]
    public void KillEnemiesMissionIsLostAtTheFinishWithoutTheKills()
    {
        var level = Level(2);
        var player = Run(level).transform;
        var ends = Ends();
        // x 301 is past the finish at 300. Mission 2 needs kills, so reaching the finish without
        // them loses with CompletedTask.
        player.position = new Vector3(301, 1, 0);
        PlayerLoop.RunFrames(2);
        Assert.Equal(new[] { "False CompletedTask" }, ends);
    }

    [Fact]
    public void EnemyKindsSpawnChargeAndDropTheirKillRewards()
    {
        var level = Level(1);
        Shooter();
        var kamikazePrefab = Enemy<CONEnemyVehicleKamikadze>("Kamikaze");
        Set(kamikazePrefab, "_damageSuicide", 30f);
        var spawnerPrefab = Enemy<CONEnemySpawner>("Spawner");
        spawnerPrefab.cooldownSpawn = 0.5f;
        var wreckPrefab = Enemy<CONEnemyStatic>("Wreck");
        // A chance value of 1 makes the wreck drop its health booster on every kill.
        wreckPrefab.rewards = new[] { new CONEnemyControllerBase.RewardItem { killReward = Pool.eTypePool.Health_Booster_Reward, chanceValue = 1 } };
        var boosterPrefab = Resources.Load("Pool/Health_Booster_Reward") as GameObject;
        var healthBox = boosterPrefab.AddComponent<ACTBooster>();
        healthBox.type = ACTBooster.eTypeBooster.Health;
        Fill(healthBox, null, depth: 1);
        Set(new GameObject("pool").AddComponent<Pool>(), "serializedList", new List<PoolBase.PoolItem> { new PoolBase.PoolItem { name = "Health_Booster_Reward", prefab = boosterPrefab } });
        int kamikazeItem = Item(kamikazePrefab), spawnerItem = Item(spawnerPrefab), wreckItem = Item(wreckPrefab);
        var player = Run(level);
        var race = MANBaseManager.Instance;

        var kamikaze = MANSpawnerManager.SpawnEnemyVehicle(kamikazeItem, 1, new Vector3(20, 1, 0));
        var wreck = MANSpawnerManager.SpawnEnemyVehicle(wreckItem, 1, new Vector3(10, 1, 0));
        Assert.Null(wreck); // not a vehicle, though spawned and registered
        var wreckEnemy = UnityEngine.Object.FindObjectOfType<CONEnemyStatic>();
        PlayerLoop.RunFrames(5);
        // The kamikaze's collision with the player kills it and costs the player 30 health. It
        // also counts in the daily kamikaze tally.
        kamikaze.SendMessage("OnCollisionEnter", new Collision { collider = player.GetComponent<Collider>() });
        wreckEnemy.SetImpulseDamage(500, Vector3.zero);
        PlayerLoop.RunFrames(60);
        Assert.Equal(0, kamikaze.Health);
        Assert.Equal(player.MaxHealth - 30, player.Health);
        Assert.Equal(1, ProgressCokies.Daily.kamikadzeKilled.count);
        Assert.Equal(1, Get<int>(race, "kills"));
        // Worked number: 14 is twice the reward of 7 that Item gives every added kind.
        Assert.Equal(14f, Get<float>(race, "moneyEarned"));
        Assert.Equal(0, Get<int>(race, "comboKills"));
        var drop = UnityEngine.Object.FindObjectOfType<ACTBooster>();
        Assert.True(drop.gameObject.activeInHierarchy);
        Assert.Equal("Health_Booster_Reward", drop.name.Substring(0, 21));

        var spawner = MANSpawnerManager.SpawnEnemyVehicle(spawnerItem, 1, new Vector3(1, 1, 0));
        PlayerLoop.RunFrames(20);
        var shooters = UnityEngine.Object.FindObjectsOfType<CONEnemyVehicleShoot>();
        Assert.Single(shooters);
        // The spawner at x 1 releases exactly one shooter, 15 units behind it at x −14, within 20
        // frames.
        Assert.Equal(-14, shooters[0].transform.position.x);
        // The spawner dies to a rocket and the shooter to a ram. That makes three kills in all,
        // one combo worth 10 money, and one RoadRoller achievement count.
        spawner.SetDamage(spawner.Health, ACTDamageObject.eTypeDamage.Rocket);
        shooters[0].SetDamage(500, ACTDamageObject.eTypeDamage.Ram);
        PlayerLoop.RunFrames(60);
        Assert.Equal(3, Get<int>(race, "kills"));
        Assert.Equal(1, Get<int>(race, "comboKills"));
        Assert.Equal(10, Get<int>(race, "moneyComboKill"));
        Assert.Equal(1, ProgressCokies.achivs.RoadRoller.currentCount);
        // The combo opened the nitro: the camera swings ahead and shakes while it burns.
        var camera = Camera.main.GetComponent<CONCameraController>();
        race.OnEventValue("Nitro");
        PlayerLoop.RunFrames(5);
        // Burning the nitro resets the combo kill counter to 0.
        Assert.Equal(0, Get<int>(race, "comboKillsCounter"));
        Assert.True(Get<bool>(camera, "_isShaking"));
        Assert.Equal("", string.Join("\n", errors));
    }

    [Fact]
    public void TurretsAndBikesShootRocketCarsFireOnlyNearThePlayerAndGrenadeCarsDropOneFromAbove()
    {
        var level = Level(1);
        Shooter();
        var missilePrefab = Resources.Load("Pool/Missile_1") as GameObject;
        Fill(missilePrefab.AddComponent<ACTMissileRocket>(), null, depth: 1);
        var grenadePrefab = Resources.Load("Pool/Granade") as GameObject;
        Set(new GameObject("pool").AddComponent<Pool>(), "serializedList", new List<PoolBase.PoolItem>
        {
            new PoolBase.PoolItem { name = "Missile_1", prefab = missilePrefab },
            new PoolBase.PoolItem { name = "Granade", prefab = grenadePrefab }
        });
        var rocketPrefab = Enemy<CONEnemyVehicleRocket>("RocketCar");
        rocketPrefab.rocketLauncher = Child<ACTRocketLauncher>(rocketPrefab.transform);
        // The rocket car fires 20-damage rockets with a cooldown of 1.
        rocketPrefab.rocketLauncher.damage = 20;
        rocketPrefab.rocketCooldown = 1;
        var throwerPrefab = Enemy<CONEnemyThrowGranade>("Thrower");
        throwerPrefab.granade = Pool.eTypePool.Granade;
        var bikePrefab = Enemy<CONEnemyVehicleShoot>("Bike");
        bikePrefab.typeCar = CONEnemyVehicleShoot.eTypeShootVehicle.MotorCycle;
        int rocketItem = Item(rocketPrefab), throwerItem = Item(throwerPrefab), turretItem = Item(Enemy<CONEnemyShootable>("Turret")), bikeItem = Item(bikePrefab);
        var player = Run(level);

        MANSpawnerManager.SpawnEnemyVehicle(turretItem, 1, new Vector3(30, 1, 0));
        var turret = UnityEngine.Object.FindObjectOfType<CONEnemyShootable>();
        PlayerLoop.RunFrames(1);
        Assert.True(turret.weapons[0].canShoot);
        Assert.Equal(5, turret.weapons[0].damage);
        // Within a frame the turret can shoot, deals 5 damage per shot and targets the player's
        // car.
        Assert.Contains(player.transform, turret.weapons[0].targets);
        var bike = MANSpawnerManager.SpawnEnemyVehicle(bikeItem, 1, new Vector3(30, 1, 0));
        bike.SetDamage(500, ACTDamageObject.eTypeDamage.None);
        // Killing a motorcycle-type shooter adds to the daily motorcycle count.
        Assert.Equal(1, ProgressCokies.Daily.motorcyclesKilled.count);

        var rocketCar = MANSpawnerManager.SpawnEnemyVehicle(rocketItem, 1, new Vector3(30, 1, 0));
        // One that waits for the player to pass x 1000 fires nothing, even within reach.
        MANSpawnerManager.SpawnEnemyVehicle(rocketItem, 1, new Vector3(8, 1, 0), 1000);
        // For 60 frames no missile appears: the car at x 30 is too far from the player, and the
        // car at x 8 is holding fire.
        PlayerLoop.RunFrames(60);
        Assert.Null(UnityEngine.Object.FindObjectOfType<ACTMissileRocket>());
        // Moving the first rocket car to x 8, close to the player, makes it fire within one frame.
        // Its missile skips objects tagged Enemy and has the player as its only target.
        rocketCar.transform.position = new Vector3(8, 1, 0);
        PlayerLoop.RunFrames(1);
        var missile = UnityEngine.Object.FindObjectOfType<ACTMissileRocket>();
        Assert.Equal(20, missile.damage);
        Assert.Contains("Enemy", missile.doNotTouch);
        Assert.Equal(new[] { player.transform }, missile.possibleTargets);

        // Two throwers at heights 1 and 4 over x 0. Within 30 frames only one grenade is out, at
        // height 3, one unit below the higher thrower.
        var low = MANSpawnerManager.SpawnEnemyVehicle(throwerItem, 1, new Vector3(0, 1, 0));
        var high = MANSpawnerManager.SpawnEnemyVehicle(throwerItem, 1, new Vector3(0, 4, 0));
        PlayerLoop.RunFrames(30);
        var grenades = Pool.instance.poolList["Granade"].objects;
        Assert.Single(grenades);
        Assert.True(grenades[0].activeSelf);
        Assert.Equal(new Vector3(0, 3, 0), grenades[0].transform.position);
        PlayerLoop.RunFrames(150);
        // After 150 more frames the high thrower is gone while the low one is still active.
        Assert.False(high.gameObject.activeSelf);
        Assert.True(low.gameObject.activeSelf);
        Assert.Equal("", string.Join("\n", errors));
    }

    [Fact]
    public void RescuedCompanionJoinsAtItsTriggerFollowsThePlayerAndItsDeathLoses()
    {
        var level = Level(8);
        // The rocket counter is moved under a new parent standing in for the ally rocket panel.
        LogicHUDController.Instance.HUD.CountRocketFb.transform.SetParent(new GameObject("ally rockets").transform);
        var player = Run(level);
        var ends = Ends();
        var trigger = UnityEngine.Object.FindObjectOfType<ELLETECCompanionActivator>();
        var companion = ((MANRaceManager)MANBaseManager.Instance)._playerManager.companionControlls;
        Assert.False(companion.gameObject.activeSelf);
        // The companion waits inactive at x 20 in lane 3 until its trigger is entered.
        Assert.Equal(new Vector3(20, 1, 3), companion.transform.position);

        // An enemy activator's collider does not wake the companion; the player's collider does,
        // showing the friend health bar.
        trigger.SendMessage("OnTriggerEnter", UnityEngine.Object.FindObjectOfType<ELLETECEnemyActivator>().GetComponent<Collider>());
        Assert.False(companion.gameObject.activeSelf);
        trigger.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
        Assert.True(companion.gameObject.activeSelf);
        Assert.Equal(25, companion.GetComponent<CONCompanionController>().activationDistance);
        Assert.True(LogicHUDController.Instance.HUD.friendHp.Active);
        PlayerLoop.RunFrames(10);
        // The companion keeps a lane 2.5 off the player's. With the player at x 1, behind it, it
        // stays still; once the player is at x 30, ahead of it, it drives forward.
        Assert.Equal(player.Direction + 2.5f, companion.Direction);
        Assert.Equal(0, companion.Vehicle.rigid.velocity.x);
        player.transform.position = new Vector3(30, 1, 0);
        PlayerLoop.RunFrames(10);
        Assert.True(companion.Vehicle.rigid.velocity.x > 0);

        // Killing the companion loses the mission with reason Support.
        companion.SetDamage(companion.Health, ACTDamageObject.eTypeDamage.None);
        PlayerLoop.RunFrames(2);
        Assert.Equal(new[] { "False Support" }, ends);
        Assert.Equal("", string.Join("\n", errors));
    }

    [Fact]
    public void RammersChargeThePlayersLaneAndBackOffAfterAHitSideRammersFlankBothSides()
    {
        var level = Level(1);
        Shooter();
        int ramItem = Item(Enemy<CONEnemyVehicleRam>("Ram")), sideItem = Item(Enemy<CONEnemyVehicleSideRam>("SideRam"));
        var player = Run(level);

        // The rammer spawns 5 behind in the player's lane. The two side rammers spawn 20 behind,
        // at lanes 0 and 1.
        var ram = MANSpawnerManager.SpawnEnemyVehicle(ramItem, 1, new Vector3(-5, 1, 0));
        var left = MANSpawnerManager.SpawnEnemyVehicle(sideItem, 1, new Vector3(-20, 1, 0));
        var right = MANSpawnerManager.SpawnEnemyVehicle(sideItem, 1, new Vector3(-20, 1, 1));
        PlayerLoop.RunFrames(5);
        // The rammer takes the player's lane with nitro on and full acceleration. The two side
        // rammers take the lanes 2 to either side of the player.
        Assert.Equal(player.Direction, ram.Direction);
        Assert.Equal(1, Get<int>(ram.Vehicle, "_nitro"));
        Assert.Equal(1, Get<float>(ram.Vehicle, "_acceleration"));
        Assert.Equal(new[] { player.Direction + 2, player.Direction - 2 }, new[] { left.Direction, right.Direction });

        // A hit on something other than the player leaves the nitro on. Hitting the player turns
        // it off and the rammer stops accelerating, to back off.
        ram.SendMessage("OnCollisionEnter", new Collision { collider = UnityEngine.Object.FindObjectOfType<ELLETECEnemyActivator>().GetComponent<Collider>() });
        PlayerLoop.RunFrames(2);
        Assert.Equal(1, Get<int>(ram.Vehicle, "_nitro"));
        ram.SendMessage("OnCollisionEnter", new Collision { collider = player.GetComponent<Collider>() });
        PlayerLoop.RunFrames(2);
        Assert.Equal(0, Get<int>(ram.Vehicle, "_nitro"));
        Assert.True(Get<float>(ram.Vehicle, "_acceleration") <= 0);
        Assert.Equal("", string.Join("\n", errors));
    }

    [Fact]
    public void MissionRulesForBossTimeAndKills()
    {
        GlobalGame.Init();
        var ends = new List<string>();
        MANTaskManager.OnEvent log = (won, over) => ends.Add(won + " " + over);

        // Mission 3 finished without its kill loses with CompletedTask. Once level 3 holds a
        // blueprint reward, a replay's task becomes ToFinish.
        var boss = new MANTaskManager();
        boss.SetState += log;
        boss.Init(3);
        boss.OnPlayerFinish();
        ProgressCokies.levels.GetLevelByID(3).rewardBluePrint = 1;
        var replay = new MANTaskManager();
        replay.Init(3);
        Assert.Equal(MANTaskManager.eTypeTask.ToFinish, replay.currentTask);

        // Mission 6: two kills within 90 seconds.
        var kills = new MANTaskManager();
        kills.SetState += log;
        kills.Init(6);
        // Two kills at 89 s followed by the finish win. At 91 s, past the limit, the next check
        // reports a time loss even though the call is about the escort's death.
        kills.TimeSet = 89;
        kills.OnKillEnemy();
        kills.OnKillEnemy();
        kills.OnPlayerFinish();
        kills.TimeSet = 91;
        kills.OnSupportDead();
        Assert.Equal(new[] { "False CompletedTask", "True Finish", "False InNeedTime" }, ends);
    }

    [Fact]
    public void TimedMissionShowsItsTaskAndIsLostWhenTheMinuteRunsOut()
    {
        Run(Level(5));
        var ends = Ends();
        // The timed task's line is the fifth text in the HUD's task list.
        Assert.True(LogicHUDController.Instance.HUD.TaskParent.transform.GetChild(4).gameObject.activeSelf);
        // At 30 frames a second with game time at MAXTIMESCALE, this many frames covers the task's
        // time. One second short, nothing has ended; one second past, the mission is lost on time.
        int frames = (int)(30 * ConfigLoader.TaskRelations.Task(5).needValue / MANBaseManager.MAXTIMESCALE);
        PlayerLoop.RunFrames(frames - 30);
        Assert.Empty(ends);
        PlayerLoop.RunFrames(60);
        Assert.Equal(new[] { "False InNeedTime" }, ends);
        Assert.Equal("", string.Join("\n", errors));
    }

    [Fact]
    public void AnActivatorSpawnsTheEnemyWhoseKillWinsTheKillMission()
    {
        var level = Level(2);
        Shooter();
        var player = Run(level);
        var ends = Ends();

        // The activator spawns the shooter at x 40 with 100 health. 150 rocket damage kills it and
        // counts toward the Rocket1 achievement.
        UnityEngine.Object.FindObjectOfType<ELLETECEnemyActivator>().SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
        var enemy = UnityEngine.Object.FindObjectOfType<CONEnemyVehicleShoot>();
        Assert.Equal(40, enemy.transform.position.x);
        Assert.Equal(100, enemy.Health);
        enemy.SetDamage(150, ACTDamageObject.eTypeDamage.Rocket);
        PlayerLoop.RunFrames(60);
        Assert.Equal(1, ProgressCokies.achivs.Rocket1.currentCount);
        // The kill the mission asks for has been made, so crossing the finish at 300 wins.
        player.transform.position = new Vector3(301, 1, 0);
        PlayerLoop.RunFrames(2);
        Assert.Equal(new[] { "True Finish" }, ends);
    }

    static GameObject[] Objects(int n)
    {
        // Returns n new empty objects named "o0" to "o" followed by n − 1.
        return Enumerable.Range(0, n).Select(i => new GameObject("o" + i)).ToArray();
    }

    // The CanvasFinishRewardUPD prefab (a canvas with its chest boxes, saved hidden), placed as the HUD scene holds it: under the
    // hidden finish window.
    internal static void FinishBox()
    {
        var prefab = Resources.Load("CanvasFinishRewardUPD") as GameObject;
        prefab.SetActive(false);
        prefab.AddComponent<Canvas>();
        var box = prefab.GetComponent<RewardWinBox>() ?? prefab.AddComponent<RewardWinBox>();
        // Four chest boxes, each with its own parent, animator and reward card.
        box.parents = Objects(4);
        box.AnimatorBox = new Animator[4];
        box.contextReward = new CardRewardInfo[4];
        for (int i = 0; i < 4; i++)
        {
            box.AnimatorBox[i] = Child<Animator>(prefab.transform);
            box.contextReward[i] = Child<CardRewardInfo>(prefab.transform);
        }
        Fill(box, null, depth: 1);
        var hud = LogicHUDController.Instance.HUD;
        // The finish window gets seven reward objects, and the box parent and fuel image get the
        // parents the HUD scene gives them.
        hud.FinishResult.rewardGo = Objects(7);
        hud.ParentBox.transform.SetParent(hud.FinishResult.transform);
        var frame = new GameObject("fuel");
        frame.transform.SetParent(new GameObject("bars").transform);
        hud.FuelImage.transform.SetParent(frame.transform);
    }

    [Fact]
    public void BossKillWinsTheBossMissionAndSavesTheBossFlags()
    {
        var level = Level(3);
        Shooter();
        FinishBox();
        var bar = LogicHUDController.Instance.bossHpBar;
        // Three boss portraits on the health bar and three on the kill banner; the first boss
        // lights the first of each.
        bar.bossesPortraits = Objects(3);
        bar.KillBoss.PortretBoss = Objects(3);
        var player = Run(level);
        var ends = Ends();

        var activator = UnityEngine.Object.FindObjectOfType<ELLETECEnemyActivator>();
        Assert.True(activator.isBoss);
        activator.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
        PlayerLoop.RunFrames(2);
        var boss = UnityEngine.Object.FindObjectOfType<CONEnemyVehicleShoot>();
        Assert.True(bar.gameObject.activeSelf);
        Assert.Equal(new[] { true, false, false }, bar.bossesPortraits.Select(p => p.activeSelf));
        // Meeting the boss freezes time while its dialogue is open.
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("So you beat my boys. Now you face me!", Get<Text>(LogicHUDController.Instance.HUD.dialogue, "dialogue").text);
        Time.timeScale = 1; // the "boss 1" dialogue is closed
        boss.SetDamage(30, ACTDamageObject.eTypeDamage.Rocket);
        PlayerLoop.RunFrames(1);
        // Worked number: the boss's health is 200 (30 + 170 kills it), so 30 damage leaves the bar
        // at (200 − 30) / 200 = 0.85.
        Assert.Equal(0.85f, bar.pbr.fillAmount, 3);
        boss.SetDamage(170, ACTDamageObject.eTypeDamage.Rocket);
        PlayerLoop.RunFrames(1);
        Assert.False(bar.gameObject.activeSelf);
        Assert.Equal(new[] { true, false, false }, bar.KillBoss.PortretBoss.Select(p => p.activeSelf));
        Assert.False(bar.KillBoss.gameObject.activeSelf); // the death animation (of no length here) has played
        // After the kill, the finish at 300 is crossed. The mission is won, one boss kill and the
        // rate-us flag are saved, Boss1 counts 1, and mission 3 is won and mission 4 activated.
        PlayerLoop.RunFrames(59);
        player.transform.position = new Vector3(301, 1, 0);
        PlayerLoop.RunFrames(100);
        Assert.Equal(new[] { "True Finish" }, ends);
        Assert.Equal(1, ProgressCokies.progressGame.countKillBoss);
        Assert.True(ProgressCokies.progressGame.ShowRateUs);
        Assert.Equal(1, ProgressCokies.achivs.Boss1.currentCount);
        Assert.Equal(0, ProgressCokies.achivs.Boss2.currentCount);
        Assert.True(ProgressCokies.levels.GetLevelByID(3).won);
        Assert.Equal(1, ProgressCokies.levels.GetLevelByID(3).rewardBluePrint);
        Assert.True(ProgressCokies.levels.GetLevelByID(4).activatedLevel);
        Assert.Equal("", string.Join("\n", errors));
    }

    [Fact]
    public void DeathMatchSpawnsItsCarsOnTimeThenOpensTheWayAndADeathZoneKills()
    {
        var level = Level(2);
        Shooter();
        var gate = new GameObject("gate").AddComponent<Animator>();
        // The gate is registered as XML level object 0, so the death match can open it by that id.
        new GameObject("xml").AddComponent<XmlLevelBaseElement>().levelObj.Add(new TargetObjectXmlLevel(0, gate.gameObject, 0));
        level.SetActive(true);
        PlayerLoop.RunFrames(5);
        var player = MANBaseManager.Instance.playerControlls;
        // x 101 is where the player meets the death match zone.
        player.transform.position = new Vector3(101, 1, 0);
        PlayerLoop.RunFrames(2);

        var match = UnityEngine.Object.FindObjectOfType<ELLETECDeathMatch>();
        // Three cars are queued: two at 0.5 s (x 80 and x 140) and one at 5 s (x 130).
        match.carItems.Add(new DeathZoneCars { typeCar = 0, onTime = 0.5f, coords = new Vector3(80, 1, 0), difficulty = 1 });
        match.carItems.Add(new DeathZoneCars { typeCar = 0, onTime = 0.5f, coords = new Vector3(140, 1, 0), difficulty = 1 });
        match.carItems.Add(new DeathZoneCars { typeCar = 0, onTime = 5, coords = new Vector3(130, 1, 0), difficulty = 1 });
        // An enemy activator entering the zone does not start the match. The player's entry does,
        // showing a timer that reads "00:01".
        match.SendMessage("OnTriggerEnter", UnityEngine.Object.FindObjectOfType<ELLETECEnemyActivator>().GetComponent<Collider>());
        PlayerLoop.RunFrames(30);
        Assert.Null(UnityEngine.Object.FindObjectOfType<CONEnemyVehicleShoot>());
        Text timer = LogicHUDController.Instance.HUD.DeathMatchTimer;
        Assert.False(timer.gameObject.activeSelf);
        match.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
        PlayerLoop.RunFrames(10);
        Assert.Null(UnityEngine.Object.FindObjectOfType<CONEnemyVehicleShoot>());
        Assert.True(timer.gameObject.activeSelf);
        Assert.Equal("00:01", timer.text);
        PlayerLoop.RunFrames(20);
        var cars = UnityEngine.Object.FindObjectsOfType<CONEnemyVehicleShoot>().OrderBy(c => c.transform.position.x).ToArray();
        Assert.Equal(3, cars.Length);
        Assert.Equal(Vector3.forward, cars[0].Vehicle.DirVectored); // behind the player: drives on
        Assert.Equal(Vector3.back, cars[2].Vehicle.DirVectored); // far ahead: turned to face the player
        // Of the three cars found, the middle one by x stands at x 120 with 200 health.
        var enemy = cars[1];
        Assert.Equal(new Vector3(120, 1, 0), enemy.transform.position);
        Assert.Equal(200, enemy.Health);
        Assert.False(gate.GetBool("Open"));
        match.SendMessage("OnTriggerEnter", player.GetComponent<Collider>()); // once only: the clock is not reset
        PlayerLoop.RunFrames(30);
        // When the match's time is up, the gate's Open flag is set and the timer is hidden.
        Assert.True(gate.GetBool("Open"));
        Assert.False(timer.gameObject.activeSelf);
        PlayerLoop.RunFrames(120);
        Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<CONEnemyVehicleShoot>().Length); // the car due after the end never comes

        // A death zone takes all of a car's health at once.
        new GameObject("zone", typeof(BoxCollider)).AddComponent<ELLETECDeathZone>().SendMessage("OnTriggerEnter", enemy.GetComponent<Collider>());
        Assert.Equal(0, enemy.Health);
        Assert.Equal("", string.Join("\n", errors));
    }

    // The theft-auto mission 7 (its start car is car 0's, the stolen one the chosen car), with the scene's stolen car
    // mark at x 50 and the route the first car takes to its end.
    UnityStandardAssets.Utility.WaypointCircuit TheftAuto()
    {
        var level = Level(7, true);
        // The stolen car's mark stands at x 50.
        new GameObject("stolen") { tag = "StartStolen" }.transform.position = new Vector3(50, 1, 0);
        var waypoints = new GameObject("waypoints") { tag = "WaypointXML" }.AddComponent<UnityStandardAssets.Utility.WaypointCircuit>();
        foreach (float x in new[] { 60f, 90f }) new GameObject("point").transform.SetParent(waypoints.transform);
        // The two route points sit at x 60 and x 90, both in lane 3.
        waypoints.transform.GetChild(0).position = new Vector3(60, 1, 3);
        waypoints.transform.GetChild(1).position = new Vector3(90, 1, 3);
        level.SetActive(true);
        PlayerLoop.RunFrames(20);
        Time.timeScale = 1; // the "dump_Tutorial" dialogue, which froze time, is closed
        MANBaseManager.Instance.playerControlls.transform.position = new Vector3(1, 1, 0);
        PlayerLoop.RunFrames(2);
        return waypoints;
    }

    [Fact]
    public void DamageTriggersHurtACarOnceWhileItIsInsideThem()
    {
        var player = Run(Level(1));
        var receiver = Child<ACTTriggerReceiver>(player.transform);
        // The receiver passes trigger damage on to the player's car.
        receiver.damageObj = player;
        Func<float, Collider> trigger = damage =>
        {
            var t = new GameObject("spikes", typeof(BoxCollider)) { tag = "DamageTrigger" };
            t.AddComponent<ELLETECDamageTrigger>().damage = damage;
            return t.GetComponent<Collider>();
        };
        // Two damage triggers, spikes for 10 and fire for 25.
        Collider spikes = trigger(10), fire = trigger(25);
        float health = player.Health;

        // A non-damage collider does nothing. Entering the spikes costs 10, and entering the fire
        // while still inside the spikes costs nothing more.
        receiver.SendMessage("OnTriggerEnter", UnityEngine.Object.FindObjectOfType<ELLETECEnemyActivator>().GetComponent<Collider>());
        Assert.Equal(health, player.Health);
        receiver.SendMessage("OnTriggerEnter", spikes);
        receiver.SendMessage("OnTriggerEnter", fire);
        Assert.Equal(health - 10, player.Health);
        receiver.SendMessage("OnTriggerExit", spikes);
        receiver.SendMessage("OnTriggerExit", fire);
        // After leaving both, touching the fire again costs 25, so health ends 35 below the start.
        receiver.SendMessage("OnCollisionEnter", new Collision { collider = fire });
        Assert.Equal(health - 35, player.Health);
        Assert.Equal("", string.Join("\n", errors));
    }

    [Fact]
    public void TheftAutoSwitchesToTheStolenCarAndTheFirstExplodesAtItsRouteEnd()
    {
        var waypoints = TheftAuto();
        var first = MANBaseManager.Instance.playerControlls;
        var second = UnityEngine.Object.FindObjectsOfType<CONPlayerControlls>().First(c => c != first);
        // The second player car stands on the stolen car's mark at x 50.
        Assert.Equal(50, second.transform.position.x);

        // Reaching x 51, next to the stolen car, hands control to it. The HUD follows, and the
        // first car becomes a waypoint-driven car on the scene's route.
        first.transform.position = new Vector3(51, 1, 0);
        PlayerLoop.RunFrames(30);
        Time.timeScale = 1; // and the "Stealth" one
        PlayerLoop.RunFrames(2);
        Assert.Same(second, MANBaseManager.Instance.playerControlls);
        Assert.Same(second, LogicHUDController.Instance.player);
        Assert.Same(waypoints, first.GetComponent<UnityStandardAssets.Utility.WaypointProgressTracker>().circuit);
        Assert.NotNull(first.GetComponent<CONEnemyControllerWaypoint>());
        first.transform.position = new Vector3(70, 1, 3);
        PlayerLoop.RunFrames(2);
        Assert.True(first.gameObject.activeSelf);
        // At x 70 the first car is still active. At x 89, by the route's last point at 90, it is
        // gone.
        first.transform.position = new Vector3(89, 1, 3);
        PlayerLoop.RunFrames(2);
        Assert.False(first.gameObject.activeSelf);
        Assert.Equal("", string.Join("\n", errors));
    }

    [Fact]
    public void TheftAutoIsLostAndTheStartCarBlownUpWhenTimeRunsOut()
    {
        TheftAuto();
        var first = MANBaseManager.Instance.playerControlls;
        var ends = Ends();
        int frames = (int)(30 * ConfigLoader.TaskRelations.Task(7).needValue / MANBaseManager.MAXTIMESCALE); // 30 frames a second, game time at 1.13
        PlayerLoop.RunFrames(frames - 60);
        Assert.Empty(ends);
        Assert.True(first.gameObject.activeSelf);
        PlayerLoop.RunFrames(100);
        Assert.Single(ends, "False InNeedTime"); // once, not again each frame until the finish screen

        Assert.False(first.gameObject.activeSelf);
    }

    [Fact]
    public void CameraZoomsOutWithSpeedUntilATriggerHoldsItsZoom()
    {
        var level = Level(1);
        var camera = Camera.main.GetComponent<CONCameraController>();
        camera.canChangeDistance = camera.canChangeDirection = true;
        var player = Run(level);
        // With the camera free to change, driving at speed lowers the added distance within 10
        // frames.
        float zoom = camera.addDistance;
        PlayerLoop.RunFrames(10);
        Assert.True(camera.addDistance < zoom);

        var trigger = new GameObject("zoom", typeof(BoxCollider)).AddComponent<ELLETECCameraControlls>();
        trigger.type = ELLETECCameraControlls.eTypeTrigger.ChangeZoom;
        trigger.value = 8;
        trigger.duration = 1;
        // A held ChangeZoom to 8 over 1 s fixes the added distance at 8 and stops speed from
        // changing it.
        trigger.holdValue = true;
        trigger.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
        PlayerLoop.RunFrames(40);
        Assert.Equal(8, camera.addDistance);
        Assert.False(camera.canChangeDistance);
        Assert.Equal("", string.Join("\n", errors));
    }

    [Fact]
    public void CameraAndAnimationTriggersAnswerOnlyThePlayer()
    {
        var level = Level(1);
        var camera = Camera.main.GetComponent<CONCameraController>();
        var player = Run(level).GetComponent<Collider>();
        var other = UnityEngine.Object.FindObjectOfType<ELLETECEnemyActivator>().GetComponent<Collider>();
        float field = Camera.main.fieldOfView;
        Func<ELLETECCameraControlls.eTypeTrigger, float, bool, ELLETECCameraControlls> trigger = (type, value, hold) =>
        {
            var t = new GameObject("camera trigger", typeof(BoxCollider)).AddComponent<ELLETECCameraControlls>();
            t.type = type;
            t.value = value;
            t.duration = 0.5f;
            t.addValue = 3;
            t.holdValue = hold;
            return t;
        };

        var move = trigger(ELLETECCameraControlls.eTypeTrigger.Move, 4, true);
        // A camera trigger entered by something other than the player leaves the camera free; the
        // player's entry moves it to 4 and locks the direction.
        move.SendMessage("OnTriggerEnter", other);
        PlayerLoop.RunFrames(20);
        Assert.True(camera.canChangeDirection);
        Assert.NotEqual(4, camera.addDirection);
        move.SendMessage("OnTriggerEnter", player);
        PlayerLoop.RunFrames(20);
        Assert.Equal(4, camera.addDirection);
        Assert.False(camera.canChangeDirection);

        // A held perspective change sets the added distance to 2 and widens the field of view by
        // 6. The same trigger without hold puts the view back and unlocks the distance.
        trigger(ELLETECCameraControlls.eTypeTrigger.ChangePerspective, 2, true).SendMessage("OnTriggerEnter", player);
        PlayerLoop.RunFrames(20);
        Assert.Equal(2, camera.addDistance);
        Assert.Equal(field + 6, Camera.main.fieldOfView);
        Assert.False(camera.canChangeDistance);
        trigger(ELLETECCameraControlls.eTypeTrigger.ChangePerspective, 2, false).SendMessage("OnTriggerEnter", player);
        PlayerLoop.RunFrames(20);
        Assert.Equal(field, Camera.main.fieldOfView);
        Assert.True(camera.canChangeDistance);

        // A 0.3 shake is running 5 frames later and has stopped 20 frames after that.
        trigger(ELLETECCameraControlls.eTypeTrigger.Shake, 0.3f, false).SendMessage("OnTriggerEnter", player);
        PlayerLoop.RunFrames(5);
        Assert.True(Get<bool>(camera, "_isShaking"));
        PlayerLoop.RunFrames(20);
        Assert.False(Get<bool>(camera, "_isShaking"));

        var gate = new GameObject("gate").AddComponent<Animator>();
        var animation = new GameObject("animation trigger", typeof(BoxCollider)).AddComponent<ELLETECAnimationActivator>();
        animation.targetAnimator = gate;
        animation.trigger = "Open";
        // The animation activator sets its trigger on the target animator only for the player.
        animation.SendMessage("OnTriggerEnter", other);
        Assert.False(gate.GetBool("Open"));
        animation.SendMessage("OnTriggerEnter", player);
        Assert.True(gate.GetBool("Open"));
        Assert.Equal("", string.Join("\n", errors));
    }

    [Fact]
    public void ALevelWithoutItsXmlStillBuildsAndFuelPickupsOverflowIntoTheBoosterBar()
    {
        var level = Level(1);
        // The mission's XML name is changed before the level starts. The build still finishes,
        // logging the one error shown and using difficulty 0.
        ConfigLoader.TaskRelations.Task(1).xmlLoad = "Missing";
        level.SetActive(true);
        PlayerLoop.RunFrames(5);
        Assert.Equal("No level XML Missing", string.Join("\n", errors));
        Assert.Equal(0, MANLevelBuilder.levelDifficulty);

        var race = (MANRaceManager)MANBaseManager.Instance;
        var player = race.playerControlls;
        float capacity = player.startCapacity;
        // Buying a fuel booster at 0.5 sets up the booster bar before the pickups.
        race.BuyBustersCar(SCRBoosters.ETypeBossters.fuel, 0.5f);
        player.boosterFuel = 0;
        race.Booster(ACTBooster.eTypeBooster.Benzine, 30, player);
        // A 30-fuel pickup raises the tank by 30 and adds 30 to the booster bar. A 1000-fuel
        // pickup leaves the bar at capacity / 2, the 0.5 share bought above.
        Assert.Equal(capacity + 30, player.benzineCapacity);
        Assert.Equal(30, player.boosterFuel);
        race.Booster(ACTBooster.eTypeBooster.Benzine, 1000, player);
        Assert.Equal(capacity / 2, player.boosterFuel);
    }

    [Fact]
    public void EscortKeepsItsLaneAndPaceAndItsMissionIsLostWhenItIsWrecked()
    {
        var level = Level(4);
        var prefab = Resources.Load("Cars/Support") as GameObject; // mission 4's escort
        // The escort prefab gets a controller with its own vehicle and one weapon.
        var support = prefab.AddComponent<CONSupportController>();
        support.vehicle = Vehicle(prefab);
        support.weapons = new[] { Child<ACTWeapon>(prefab.transform) };
        foreach (MonoBehaviour c in prefab.GetComponentsInChildren<MonoBehaviour>(true)) Fill(c, null, depth: 1);
        Run(level);
        var ends = Ends();
        var escort = UnityEngine.Object.FindObjectOfType<CONSupportController>();
        var player = MANBaseManager.Instance.playerControlls;
        Assert.Same(escort, ((MANRaceManager)MANBaseManager.Instance)._playerManager.support);
        float lane = escort.transform.position.z;
        // The escort keeps a lane of its own, not the player's.
        Assert.NotEqual(player.Direction, lane);
        // Worked numbers: 8 ahead of the player the escort holds its lane and does not accelerate;
        // 6 ahead it accelerates at 1 to keep pace.
        escort.transform.position = player.transform.position + new Vector3(8, 0, lane);
        PlayerLoop.RunFrames(2);
        Assert.Equal(lane, escort.Direction);
        Assert.Equal(0, Get<float>(escort.vehicle, "_acceleration"));
        escort.transform.position = player.transform.position + new Vector3(6, 0, lane);
        PlayerLoop.RunFrames(2);
        Assert.Equal(1, Get<float>(escort.vehicle, "_acceleration"));

        // Overturned and still against the road for over a second, the escort is lost.
        escort.transform.rotation = Quaternion.Euler(180, 0, 0);
        // Upside down, at rest, and in contact with the road for 30 calls in a row, the escort is
        // lost, ending the mission with reason Support.
        escort.vehicle.rigid.velocity = Vector3.zero;
        var road = new Collision { collider = new GameObject("road", typeof(BoxCollider)).GetComponent<Collider>() };
        for (int i = 0; i < 30; i++) escort.SendMessage("OnCollisionStay", road);
        PlayerLoop.RunFrames(2);
        Assert.Equal(new[] { "False Support" }, ends);
        Assert.Equal("", string.Join("\n", errors));
    }
}
