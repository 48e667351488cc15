/*
 * Runs a two-car stealth mission. The player starts in a first car while a second car waits at a
 * StartStolen marker, with weapons, swipe and revive off and a timer on. A coroutine waits until
 * the first car closes to within 12 units on x, then drives it on automatically and hands it to a
 * waypoint controller. Control, camera and HUD then move to the second car. When the first car
 * reaches the end of its waypoint circuit it is killed and time slows briefly. _firstCar,
 * _secondCar and startStolen are set in CreatePlayerCar and read later by SetManagers and the
 * coroutines, so that method must run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityStandardAssets.Utility;

public class MANStealthMissionManager : MANRaceManager {

    private CONPlayerControlls _firstCar;
    private CONPlayerControlls _secondCar;

    [SerializeField]
    private WaypointCircuit _endOfFirstCar;
    public override void CreatePlayerCar()
    {
        // The start car is chosen per difficulty from the task config; a null entry falls back to
        // the car saved as the player's choice.
        GameObject go = ConfigLoader.TaskRelations.Task(MANBaseManager.taskId).TheftAutoStartCar[MANBaseManager.difficulty];
        if(go == null) {
            go = Resources.Load(ConfigLoader.CarUpgrade.Cars[ProgressCokies.progressGame.choosenCar].CarPath) as GameObject;
        }
        _player = (GameObject)Instantiate(go, _startPoint.transform.position, go.transform.rotation);
        // _firstCar keeps the starting car, so the handover coroutine can still drive it after
        // playerControlls moves to the second car.
        playerControlls = _firstCar = _player.GetComponent<CONPlayerControlls>();
        SetCameraAndPlayer();

        // goStolen first holds the prefab, with the same fallback, and is replaced below by the
        // spawned instance.
        goStolen = ConfigLoader.TaskRelations.Task(MANBaseManager.taskId).TheftAutoNextCar[MANBaseManager.difficulty];
        if(goStolen == null) {
            goStolen = Resources.Load(ConfigLoader.CarUpgrade.Cars[ProgressCokies.progressGame.choosenCar].CarPath) as GameObject;
        }

        // Needs a scene object tagged StartStolen; SetManagers also reads its position for the HUD
        // marker.
        startStolen = GameObject.FindGameObjectWithTag("StartStolen");
        goStolen = (GameObject)Instantiate(goStolen, startStolen.transform.position, goStolen.transform.rotation);
        _secondCar = goStolen.GetComponent<CONPlayerControlls>();
        
        LogicHUDController.Instance.SetStateTimer(true);
        LogicHUDController.Instance.SetRocket(false);
        LogicHUDController.Instance.HUD.RocketCountObject.gameObject.SetActive(false);
        LogicHUDController.Instance.SetTurret(false);
        LogicHUDController.Instance.ShowChangeWeapon(false);

        StartCoroutine(CheckForEndFirstCar());       
    }
        

    protected override void SetManagers(bool tutorial = false)
    {
        base.SetManagers(tutorial);
        LogicHUDController.Instance.DisableBoosterParent();
        LogicHUDController.Instance.DisableBoosterItems();
        LogicHUDController.Instance.ShowTheftAuto(true);

        // The HUD marker is the stolen car's share of the start-to-finish x span. For example,
        // start 0, finish 200 and stolen car at 50 give 50 / 200 = 0.25.
        float allDistance = _finishPoint.transform.position.x - _startPoint.transform.position.x;
        LogicHUDController.Instance.SetTheftAutoPosition((startStolen.transform.position.x - _startPoint.position.x) / allDistance);

        _playerManager.SetWeaponsShot(false);
        // Revive and swipe stay off until the handover in CheckForEndFirstCar turns them back on.
        _playerManager.disableRevive = true;
        _playerManager.disableSwipe = true;
        _enemyManager.SetWeaponShot(false);

        // A scene object tagged WaypointXML overrides the inspector value of _endOfFirstCar. If
        // none is found, the serialized circuit is kept and an error is logged.
        GameObject go = GameObject.FindGameObjectWithTag("WaypointXML");
        if (go == null)
        {
            Debug.LogError("Can't find explosion waypoint");
        }
        else
            _endOfFirstCar = go.GetComponent<WaypointCircuit>();
        StartCoroutine(SetDialogue());
    }

    /// <summary>
    /// Waits half a second of scaled time, then freezes the game with timeScale 0 until the
    /// dialogue callback sets it back to 1.
    /// </summary>
    private IEnumerator SetDialogue()
    {
        yield return new WaitForSeconds(0.5f);
        SCRDialogueBase dlg = ConfigLoader.Dialogue("dump_Tutorial");
        Time.timeScale = 0f;
        LogicHUDController.Instance.SetDialogueWindow(dlg, () => 
        {
            Time.timeScale = 1f;
        });
    }
    
    GameObject goStolen;
    GameObject startStolen;

    bool _slowmoExp;
    protected override void OnEnemyDie(CONEnemyControllerBase[] enemy)
    {
        base.OnEnemyDie(enemy);
        // _slowmoExp limits this to one slow-motion, on the first enemy death while the player is
        // under 17 units from the finish on x; DISTANCETOSUPP is passed as the slow-down duration.
        if(!_slowmoExp)
        {
            if(_finishPoint.transform.position.x - (_player.transform.position.x) < 17f)
            {
                _slowmoExp = true;
                StartCoroutine(SlowMo(DISTANCETOSUPP));                
            }
        }
    }

    /// <summary>
    /// Phase one ends when the x gap between the cars drops to 12 or less. For example, second car
    /// at 300 and first at 290 give 10, which ends the loop. The camera speed is sampled only while
    /// time runs, because a paused frame has a deltaTime of 0.
    /// </summary>
    private IEnumerator CheckForEndFirstCar()
    {
        float cameraSpeed = 0f;
        float prevCam = _cameraControlls.transform.position.x;

        LogicHUDController.Instance.SetTimer(555f);
        while(_secondCar.transform.position.x - _firstCar.transform.position.x > 12)
        {  
            if(Time.timeScale != 0f)
                cameraSpeed = (_cameraControlls.transform.position.x - prevCam) / Time.deltaTime;

            yield return new WaitForEndOfFrame();

            prevCam = _cameraControlls.transform.position.x;
        }
        
        MusicManager.StopTimer();
        LogicHUDController.Instance.HUD.StatPlayer.gameObject.SetActive(false);
        // With its player controller off, the first car is steered by this coroutine: 3 above the
        // second car's direction at full throttle, until the camera reaches the second car's x.
        _firstCar.GetComponent<CONPlayableVehicleController>().enabled = false;
        
        float speed = cameraSpeed;
        while(_secondCar.transform.position.x - _cameraControlls.transform.position.x > 0f)
        {
            _firstCar.Direction = _secondCar.Direction + 3f;
            _firstCar.Accelerate(1f);
            yield return null;
        }   
        LogicHUDController.Instance.HUD.RocketCountObject.gameObject.SetActive(true);
        LogicHUDController.Instance.ShowTheftAuto(false);

        // The tracker is reset after its circuit is assigned, so progress starts from the start of
        // _endOfFirstCar; the waypoint controller then drives the first car along it.
        WaypointProgressTracker wpt = _firstCar.gameObject.AddComponent<WaypointProgressTracker>();
        wpt.circuit = _endOfFirstCar;
        wpt.Reset();

        CONEnemyControllerWaypoint waypointController = _firstCar.gameObject.AddComponent<CONEnemyControllerWaypoint>();
        waypointController.waypoint = wpt;
        // The game is frozen for the Stealth dialogue while the player is switched to the second
        // car in the player manager, enemy manager, _player, playerControlls, HUD and camera.
        Time.timeScale = 0f;
        _playerManager.disableRevive = false;
        LogicHUDController.Instance.SetDialogueWindow(ConfigLoader.Dialogue("Stealth"), () => {Time.timeScale = 1f;});
        _playerManager.ChangePlayer(_secondCar);
        _enemyManager.ChangePlayer(_secondCar);
        _player = _secondCar.gameObject;
        _playerManager.disableSwipe = false;
        _playerManager.SetWeaponsShot(true);
        _enemyManager.SetWeaponShot(true);
        LogicHUDController.Instance.SetRocket(true);
        LogicHUDController.Instance.SetTurret(true);
        LogicHUDController.Instance.ShowChangeWeapon(true);
        LogicHUDController.Instance.SetStateTimer(false);
        LogicHUDController.Instance.HUD.StatPlayer.gameObject.SetActive(true);
        LogicHUDController.Instance.RegisterPlayerCar(_playerManager.playerControlls);
        // In MANTaskManager a false needTime stops TimeSet from raising a ByTime failure and makes
        // NeedTime return -1.
        _taskManager.needTime = false;
        playerControlls = _secondCar;
        LogicHUDController.Instance.player = _secondCar;
        _cameraControlls.Target = _secondCar.transform;
        // CheckForExplosions receives the same tracker, so the end of phase two is measured along
        // the first car's circuit.
        StartCoroutine(CheckForExplosions(wpt));
    }
    
    public override void OnTaskState(bool completed, MANTaskManager.eTypeOver type)
    {
        base.OnTaskState(completed, type);

        // InNeedTime has the same value as ByTime, so either name matches here; a time-out also
        // kills the first car.
        if(!completed && type == MANTaskManager.eTypeOver.ByTime) { 
            _firstCar.Dead(ACTDamageObject.eTypeDamage.None);
        }
    }

    /// <summary>
    /// Works in two phases measured in unscaled time, so it advances while slowed. First it eases
    /// the time scale toward 0.05 with SmoothDamp (0.3 s smoothing) for needTime seconds. Then it
    /// lerps from the value reached to MAXTIMESCALE over backTime; with backTime 1.5, after 0.75 s
    /// the scale is halfway there.
    /// </summary>
    IEnumerator SlowMo(float needTime = 1f, float backTime = 1.5f, float needScale = 0.05f)
    {
        float currentDeltaTime = Time.timeScale;
        float currentTime = 0f;
        float vel = 0f;
        while (currentTime < needTime)
        {
            yield return new WaitForEndZeroTimeScale();
            currentTime += Time.unscaledDeltaTime;
            currentDeltaTime = Mathf.SmoothDamp(currentDeltaTime, 0.05f, ref vel, .3f);
            TimeScale = currentDeltaTime;
			yield return new WaitForEndOfFrame();
		}
        currentTime = 0f;
		float begin = currentDeltaTime;
        while (currentTime < backTime){
            yield return new WaitForEndZeroTimeScale();
            currentTime += Time.unscaledDeltaTime;
            currentDeltaTime = Mathf.Lerp(begin, MAXTIMESCALE, currentTime / backTime);
            TimeScale = currentDeltaTime;
			yield return new WaitForEndOfFrame();
		}
    }

    IEnumerator CheckForExplosions(WaypointProgressTracker wpt)
    {
        // Waits until the tracker is within 2 units of the circuit's full length, then kills the
        // first car and plays a one-second slow-motion.
        float fullDistance = wpt.circuit.FullDistance;
        while (wpt.ProgressDistance < fullDistance - 2f)
            yield return new WaitForEndOfFrame();

        _firstCar.Dead(ACTDamageObject.eTypeDamage.None);

        yield return StartCoroutine(SlowMo(1f));

    }
}
