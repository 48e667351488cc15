/*
 * Connects the player's vehicle to game-wide events, applies the chosen car's upgrades, and keeps
 * the target lists of the player, support and companion weapons in step. Init takes the vehicle
 * and subscribes only to damage and start; EnableDelegates hooks the remaining events, and
 * ChangePlayer moves every one of them to another vehicle. The revive path starts at OnEndHp: time
 * is slowed, input is blocked and the booster event is watched. It ends in ReviveDecide,
 * OnReviveHelpsBooster or OnReviveStopFinish. Both upgrade methods read values from DPGameConfig
 * for each stat level.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class MANPlayerManager : MonoBehaviour
{
    /// <summary>
    /// Counts revives used in this run. OnEndHp allows a revive only while it is 0, and a booster
    /// taken during a revive resets it.
    /// </summary>
    public int playerRevives;

    public Action playerMove;
    public Action playerDead;
    public Action<int> playerDamage;
    public Action playerRevive;
    public Action playerFuelEnd;
    public Action companionDead;
    public Action<Vector3, float> playerImpulse; //Impulse
    public Action playerHpBooster;

    IEnumerator startRevive;

    public bool disableRevive;
    public bool disableTouch;
    public bool disableSwipe;
    public bool playerUseRevive;

    private bool _inited;
    private GameObject _player;
    private ACTWeapon[] _playerWeapon;
    /// <summary>
    /// Every enemy ever added and not yet removed, kept once each; ChangePlayer gives this set to
    /// the weapons of a new vehicle.
    /// </summary>
    private List<Transform> _targets = new List<Transform>();
    public CONSupportController support;
    public CONPlayerControlls playerControlls;
    public CONPlayerControlls companionControlls;

    public float needActivationX;

    SCRTasksRelations.TaskItem taskItem;

    public void Init(CONPlayerControlls player, CONEnemyControllerBase[] enemies, int id, bool tutorial = false)
    {
        _inited = true;

        _player = player.gameObject;
        playerControlls = player;
        playerRevives = 0;
        playerControlls.PlayerStarted = OnPlayerStarted;
        taskItem = ConfigLoader.TaskRelations.Task(id);
        // Without a task item the player gets weapon 0. The companion in CreateCompanion falls
        // back to -1 instead.
        playerControlls.ChangeWeapon(taskItem == null ? 0 : taskItem.taskGiver);
        playerControlls.onActorDamage += PlayerDamageReceive;
        _playable = _player.AddComponent<CONPlayableVehicleController>();
        _sound = _player.AddComponent<CONSoundPlayerController>();
        _playerWeapon = _player.GetComponentsInChildren<ACTWeapon>();

        // Player weapons start with the enemies passed here; enemies that spawn later arrive
        // through AddEnemyToWishList.
        for (int i = 0; i < _playerWeapon.Length; i++) _playerWeapon[i].highPriorityTag = "Enemy";
        for (int i = 0; i < enemies.Length; i++) AddEnemyToWishList(enemies[i].transform);

        // In tutorial mode the damage level is forced to 3 whatever the shop progress; the other
        // stats come from the chosen car's saved progress.
        SetUpgradeToCar(
            playerControlls,
            ProgressCokies.progressGame.choosenCar,
            ProgressCokies.shop.cars[ProgressCokies.progressGame.choosenCar].armorProgress,
            tutorial ? 3 : ProgressCokies.shop.cars[ProgressCokies.progressGame.choosenCar].damageProgress,
            ProgressCokies.shop.cars[ProgressCokies.progressGame.choosenCar].speedProgress,
            ProgressCokies.shop.cars[ProgressCokies.progressGame.choosenCar].fuelProgress);
    }

    public void SetPlayerNitro()
    {
        playerControlls.Vehicle.SetNitro();
    }

    private void PlayerDamageReceive(CONDamageActor actor, float damage)
    {
        // Reports damage as a whole percentage of max health: 25 damage against 200 max health
        // gives 12.5, truncated to 12.
        if (playerDamage != null) playerDamage((int)(damage / actor.MaxHealth * 100));
    }

    public void ChangePlayer(CONPlayerControlls player)
    {
        // These removals match the subscriptions made by EnableDelegates and by earlier
        // ChangePlayer calls. Without them the old vehicle would keep raising this manager's
        // events.
        playerControlls.onActorDead -= PlayerDead;
        playerControlls.onEndHp -= OnEndHp;
        playerControlls.OnFuelEnd -= playerFuelEnd;
        playerControlls.Impulsed -= playerImpulse;
        playerControlls.onActorDamage -= PlayerDamageReceive;
        playerControlls.onRocketLaunch -= OnRocketLaunch;
        playerControlls.onRamShot -= onRamShot;
        playerControlls.Vehicle.OnNitroUse -= PlayerUseNitro;
        // The old vehicle's sound and driving components are only disabled, not removed, and fresh
        // ones are added to the new vehicle.
        _sound.enabled = false;

        playerControlls = player;
        _sound = player.gameObject.AddComponent<CONSoundPlayerController>();
        player.onActorDead += PlayerDead;
        player.Vehicle.OnNitroUse += PlayerUseNitro;

        player.onEndHp += OnEndHp;
        player.OnFuelEnd += playerFuelEnd;
        playerControlls.onActorDamage += PlayerDamageReceive;
        player.Impulsed += playerImpulse;
        player.onRocketLaunch += OnRocketLaunch;
        player.onRamShot += onRamShot;
        _playable.enabled = false;
        _playable = player.gameObject.AddComponent<CONPlayableVehicleController>();

        _player = player.gameObject;
        _playerWeapon = _player.GetComponentsInChildren<ACTWeapon>();
        for (int i = 0; i < _playerWeapon.Length; i++)
        {
            _playerWeapon[i].isPlayerWeapon = true;
            _playerWeapon[i].highPriorityTag = "Enemy";
            // Each weapon of the new vehicle receives the whole accumulated target set, so enemies
            // added before the switch stay targetable.
            _playerWeapon[i].targets.AddRange(_targets);
        }
    }

    /// <summary>
    /// Call once after Init. Calling it twice would subscribe every handler twice.
    /// </summary>
    public void EnableDelegates()
    {
        playerControlls.onActorDead += PlayerDead;
        playerControlls.onEndHp += OnEndHp;
        playerControlls.OnFuelEnd += playerFuelEnd;
        playerControlls.Impulsed += playerImpulse;
        playerControlls.onRocketLaunch += OnRocketLaunch;
        playerControlls.onRamShot += onRamShot;
        playerControlls.Vehicle.OnNitroUse += PlayerUseNitro;
    }

    void PlayerUseNitro(bool enable)
    {
        if (playerControlls.nitroParticle != null)
        {
            if (enable)
            {
                if (!playerControlls.nitroParticle.gameObject.activeSelf) playerControlls.nitroParticle.gameObject.SetActive(true);
                // The nitro camera effect is given twice the configured nitro time.
                MANBaseManager.Instance.SetNitroCamera(ConfigLoader.GameConfig.timeNitro * 2, ConfigLoader.GameConfig.powerNitro);
                playerControlls.nitroParticle.Play();
            }
            else playerControlls.nitroParticle.Stop();
        }
    }

    public void SetWeaponsShot(bool enable)
    {
        for (int i = 0; i < _playerWeapon.Length; i++) _playerWeapon[i].disableTargets = !enable;
    }

    public void SetTouch(int value)
    {
        // Input is ignored while touch is disabled or before Init has created the driving
        // component.
        if (!disableTouch && _playable != null) _playable.touchValue = value;
    }

    public void SetSwipe(int value)
    {
        if (!disableSwipe && _playable != null) _playable.swipeValue = value;
    }

    public void SetStartMotor()
    {
        _sound.SetStart();
    }

    void onRamShot(int layer)
    {
        // Ramming the Player, Enemy or Support layer plays the heavy-hit sound; any other layer
        // plays the medium one.
        if (Helpers.HasLayerMask(LayerMask.GetMask("Player", "Enemy", "Support"), 1 << layer))
        {
            MusicManager.PlayAudio(Audio.Action.OnRamHighthit);
        }
        else
        {
            MusicManager.PlayAudio(Audio.Action.OnRamMedHit);
        }
    }

    public void CreateCompanion(GameObject go, int choosen, int damage, int armor, int speed, int fuel)
    {
        companionControlls = go.GetComponent<CONPlayerControlls>();
        companionControlls.infiniteFuel = true;
        companionControlls.ChangeWeapon(taskItem == null ? -1 : taskItem.taskGiver);

        var script = go.AddComponent<CONCompanionController>();
        script.player = playerControlls;

        SetUpgradeToCar(companionControlls, choosen, armor, damage, speed, fuel);
        // The companion copies the targets and priority tag of the player's first weapon, so both
        // Weapons arrays need at least one entry.
        foreach (var a in companionControlls.Weapons)
        {
            a.targets.AddRange(playerControlls.Weapons[0].targets);
            a.highPriorityTag = playerControlls.Weapons[0].highPriorityTag;
        }

        // The companion dies as soon as its health runs out; it never enters the revive path.
        companionControlls.onEndHp += () => companionControlls.Dead();
        companionControlls.onActorDead += SuppDead;

        //calculate additional difficult
        var playerDPS = playerControlls.Weapons[0].damage / playerControlls.Weapons[0].Delay * playerControlls.Weapons[0].countShoots;
        var companionDPS = companionControlls.Weapons[0].damage / companionControlls.Weapons[0].Delay * companionControlls.Weapons[0].countShoots;
        // Averages the player-to-companion ratios of damage, max health and first-weapon DPS. When
        // they average 0.5, the bonus is (int)(1/0.5) = 2; an average above 1 truncates to 0.
        var value = (playerControlls.Damage / companionControlls.Damage + playerControlls.MaxHealth / companionControlls.MaxHealth + playerDPS / companionDPS) / 3;
        var plusDifficlt = (int)(1 / value);
        CONEnemyControllerBase.difficultyByCompanion = plusDifficlt;
        Debug.Log("Plus difficult: " + plusDifficlt);

        // The companion is configured but left inactive here.
        go.SetActive(false);
    }

    void SuppDead()
    {
        if (companionDead != null) companionDead();
    }

    void OnRocketLaunch(bool obj)
    {
        // True counts a launch toward the daily statistic; false only informs the music manager.
        if (obj) ++ProgressCokies.Daily.launchedRockets.count;
        else MusicManager.SetNowRocket();
    }
    #region HP

    public bool Immortal
    {
        get { return playerControlls.immortal; }
        set
        {
            playerControlls.immortal = value;
            // The support unit is optional and follows the player's immortality only when one is
            // assigned.
            if(support) support.immortal = value;
        }
    }

    void OnEndHp()
    {
        // The flag is true only on the first end of health, with revives allowed and a
        // playerRevive listener present. The coroutine below starts even when no listener exists.
        playerUseRevive = playerRevives == 0 && !disableRevive && playerRevive != null;
        playerControlls.playerUseRevive = playerUseRevive;
        if (playerRevives == 0 && !disableRevive)
        {
            startRevive = Reviving();
            StartCoroutine(startRevive);

            // While the revive runs, picking up an hp booster resumes play directly through
            // OnReviveHelpsBooster.
            MANBaseManager.PlayerBooster += OnReviveHelpsBooster; //+hp booster

            //block inputs
            _playable.blockControlls = true;
            playerRevives++;
        }
        else playerControlls.Dead();
    }

    void OnReviveHelpsBooster()
    {
        playerRevives = 0;
        MANBaseManager.PlayerBooster -= OnReviveHelpsBooster;
        if (startRevive != null) StopCoroutine(startRevive);
        // The booster path stops the slowdown, returns the game state to Game and restores
        // controls without waiting for ReviveDecide.
        MANGameManager.StateChange(MANGameManager.eStates.Game, true);

        StartCoroutine(NextFrame());

        playerControlls.skinner.SetDestroySkinner(false);
        _playable.blockControlls = false;
        LogicHUDController.Instance.OnHpBoosterInRevive();
    }

    IEnumerator NextFrame()
    {
        float currentTime = 0f;
        float maxTime = 0.35f;
        float startValue = MANBaseManager.Instance.TimeScale;
        // Eases the time scale from its current value to 1.13 over 0.35 seconds of scaled time,
        // then clears immortality.
        while (currentTime < maxTime)
        {
            currentTime += Time.deltaTime;
            MANBaseManager.Instance.TimeScale = Mathf.Lerp(startValue, 1.13f, currentTime / maxTime);
            yield return new WaitForEndOfFrame();
        }

        Immortal = false;

        MANBaseManager.Instance.TimeScale = 1.13f;
    }

    IEnumerator Reviving()
    {
        float timescale = MANBaseManager.Instance.TimeScale;
        while (timescale != 0.1f)
        {
            // Lowers the time scale by 0.5 per real second, with a floor of 0.1. Starting from 1,
            // the floor is reached after about 1.8 real seconds, and the clamp makes the exact 0.1
            // comparison end the loop.
            timescale = Mathf.Clamp(timescale - Time.unscaledDeltaTime * 0.5f, 0.1f, 1);
            if(Time.timeScale != 0) MANBaseManager.Instance.TimeScale = timescale;
            // Reading the stored value back drops the step when Time.timeScale is 0, so the
            // slowdown pauses while the game is paused.
            timescale = MANBaseManager.Instance.TimeScale;
            yield return new WaitForEndOfFrame();
        }

        if (playerRevive != null) playerRevive();
    }

    public void OnReviveStopFinish()
    {
        if (startRevive != null)
        {
            StopCoroutine(startRevive);
            // The normal 1.13 time scale is restored only when no revive screen is open; if one is
            // open, it is told the revive finished.
            if (!LogicHUDController.Instance.ActiveRevive) MANBaseManager.Instance.TimeScale = 1.13f;
        }
        if (LogicHUDController.Instance.ActiveRevive) LogicHUDController.Instance.ReviveFinishOk(true);
    }

    public void ReviveDecide(bool isUse)
    {
        // Both outcomes stop listening for the booster and restore the 1.13 time scale before the
        // revive is resolved.
        MANBaseManager.PlayerBooster -= OnReviveHelpsBooster;
        MANBaseManager.Instance.TimeScale = 1.13f;
        playerControlls.playerUseRevive = false;
        playerControlls.OnRevive();
        if (isUse)
        {
            // Accepting passes minus MaxHealth to SetDamage, sets the booster hp to MaxHealth
            // times startUpgradeBoost, adds one startCapacity of fuel, and grants a short
            // immortality.
            playerControlls.SetDamage(-playerControlls.MaxHealth);
            playerControlls.boosterHp = playerControlls.MaxHealth * playerControlls.startUpgradeBoost;
            playerControlls.benzineCapacity += playerControlls.startCapacity * 1f;
            if (playerControlls.skinner) playerControlls.skinner.SetDestroySkinner(false);
            Immortal = true;
            StartCoroutine(ImmortalInRevive());
            _playable.blockControlls = false;
        }
        else
        {
            Immortal = false;
            playerControlls.Dead();
        }
    }

    IEnumerator ImmortalInRevive()
    {
        float currentTime = 0f;
        float maxTime = 1;
        // Counts one second of scaled time, so it lasts longer or shorter in real time depending
        // on the time scale.
        while (currentTime < maxTime)
        {
            currentTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        Immortal = false;
    }
    #endregion

    void PlayerDead()
    {
        if (playerDead != null) playerDead();
    }

    void SetUpgradeToCar(CONPlayerControlls playerControlls, int choosen, int armor, int damage, int speed, int fuel)
    {
        // A vehicle without a skinner keeps its current stats; nothing here is applied to it.
        if (playerControlls.skinner == null) return;

        playerControlls.skinner.SetAllUpgrades(damage, speed, armor, fuel);
        playerControlls.MaxSpeed = DPGameConfig.GetValueConfig(choosen, "Speed", speed);
        playerControlls.Damage = DPGameConfig.GetValueConfig(choosen, "Damage", damage);
        // Before the first level is won, fuel capacity is doubled: a config value of 50 becomes
        // 100.
        float plus = ProgressCokies.levels.CountWonLevels != 0 ? 1 : 2;
        playerControlls.benzineCapacity = DPGameConfig.GetValueConfig(choosen, "Fuel", fuel) * plus;
        playerControlls.RamPower = DPGameConfig.GetRamConfig(choosen, armor);
        playerControlls.health = DPGameConfig.GetValueConfig(choosen, "Armor", armor);
        playerControlls.RocketLauncher.upgrade = damage;
        playerControlls.skinner.SetToGameShader();
    }

    public void SetUpStats(int speed, int damage, int fuel, int armor)
    {
        // The skinner receives the raw levels; only the config lookups below use the values
        // clamped to zero or above, so -2 is looked up as 0.
        playerControlls.skinner.SetAllUpgrades(damage, speed, armor, fuel);
        damage = (int)Mathf.Clamp(damage, 0f, Mathf.Infinity);
        speed = (int)Mathf.Clamp(speed, 0f, Mathf.Infinity);
        armor = (int)Mathf.Clamp(armor, 0f, Mathf.Infinity);
        fuel = (int)Mathf.Clamp(fuel, 0f, Mathf.Infinity);
        playerControlls.MaxSpeed = DPGameConfig.GetValueConfig(ProgressCokies.progressGame.choosenCar, "Speed", speed);
        playerControlls.Damage = DPGameConfig.GetValueConfig(ProgressCokies.progressGame.choosenCar, "Damage", damage);
        float plus = ProgressCokies.levels.CountWonLevels != 0 ? 1 : 2;
        playerControlls.benzineCapacity = DPGameConfig.GetValueConfig(ProgressCokies.progressGame.choosenCar, "Fuel", fuel) * plus;
        playerControlls.RamPower = DPGameConfig.GetRamConfig(ProgressCokies.progressGame.choosenCar, armor);
        playerControlls.health = DPGameConfig.GetValueConfig(ProgressCokies.progressGame.choosenCar, "Armor", armor);
        playerControlls.RocketLauncher.upgrade = damage;
    }

    void OnPlayerStarted()
    {
        if (playerMove != null) playerMove();
        if (support != null) support.starting = true;
    }

    public void AddEnemyToWishList(Transform enemy)
    {
        AddTargets(_playerWeapon, enemy);

        if (support != null && support.weapons != null)
        {
            AddTargets(support.weapons, enemy);
        }
        if (companionControlls != null)
        {
            AddTargets(companionControlls.Weapons, enemy);
        }
    }

    public void RemoveEnemyFromWishList(Transform enemy)
    {
        RemoveTargets(_playerWeapon, enemy);

        if (support != null && support.weapons != null)
        {
            RemoveTargets(support.weapons, enemy);
        }
        if (companionControlls != null)
        {
            RemoveTargets(companionControlls.Weapons, enemy);
        }
    }

    /// <summary>
    /// Weapon lists append the enemy each time it is added, while _targets keeps it only once.
    /// </summary>
    void AddTargets(ACTWeapon[] weapons, Transform enemy)
    {
        for (int i = 0; i < weapons.Length; i++)
        {
            weapons[i].targets.Add(enemy);
        }
        if (!_targets.Contains(enemy)) _targets.Add(enemy);
    }
    void RemoveTargets(ACTWeapon[] weapons, Transform enemy)
    {
        for (int i = 0; i < weapons.Length; i++)
        {
            weapons[i].targets.Remove(enemy);
        }
        _targets.Remove(enemy);
    }

    public GameObject Player
    {
        get
        {
            return _player;
        }
    }

    CONPlayableVehicleController _playable;
    CONSoundPlayerController _sound;
}
