/*
 * Base for level managers. The Init coroutine loads the HUD scene on top, finds the Start and
 * Finish markers and warms the enemy car pool. Through SetAllElements it then builds the player
 * car, the player and enemy managers and the HUD links in a fixed order. Once _inited is set,
 * Update reapplies the custom time scale each frame and steers camera offset and zoom from player
 * speed and nearby enemies. Subclasses fill in the virtual hooks for deaths, bosses, fuel, task
 * state and pause, while boosters, explosions and impacts refill the player or shake the camera.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using Lorvizo.Audio;
using UnityEngine.SceneManagement;
using static ProgressCokies;
using Lorvizo.LogicConstructor;
using Stores;

public abstract class MANBaseManager : MonoBehaviour
{
    /// <summary>
    /// -1 means no task: SetAllElements then starts the engine sound at once instead of waiting for
    /// the briefing window.
    /// </summary>
    public static int taskId = -1;
    public static int difficulty;

    /// <summary>
    /// Raised after a health booster that leaves the sum above zero. PlayerBoosterFuel is
    /// null-checked before use, while PlayerBoosterRocket starts as an empty action so Booster can
    /// call it without a check.
    /// </summary>
    public static System.Action PlayerBooster;
    public System.Action PlayerBoosterFuel;
    public System.Action PlayerBoosterRocket = () => { };

    protected static int buttonControlls;

    protected static MANBaseManager _instance;
    /// <summary>
    /// Found lazily with FindObjectOfType and cached; subclasses share this field, so one scene
    /// manager serves every caller.
    /// </summary>
    public static MANBaseManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<MANBaseManager>();
            }
            return _instance;
        }
    }

    protected GameObject _player;
    [HideInInspector]
    public CONPlayerControlls playerControlls;
    protected CONCameraController _cameraControlls;

    protected bool _started;
    protected bool _finished;
    protected bool _inited;
    protected bool _canPause;
    protected Transform _startPoint;// Where the Level begins
    protected Transform _finishPoint;// Where the Level finish
    protected MANEnemyManager _enemyManager;
    public MANPlayerManager _playerManager;
    protected MANTaskManager _taskManager;
    protected MANDeathMatchManager _deathManager;
    protected InputHelper inputs;
    protected bool managerEnabled;

    private float _timeScale = MAXTIMESCALE;
    /// <summary>
    /// GameTime count
    /// </summary>
    protected float _timeElapsed;
    protected float moneyEarned;
    /// <summary>
    /// Count of Car killed in Level
    /// </summary>
    protected int countEnemy;
    protected int kills;
    protected int moneyComboKill;
    public string levelName;
    protected int comboKills;
    protected int comboKillsCounter;
    protected bool _startMusic;
    /// <summary>
    /// MainCamera
    /// </summary>
    private Camera maincam;

    public float TimeStartMusic = 1.5f;
    public const float MAXTIMESCALE = 1.13f;

    #region For Camera_
    [Header("FOR CAMERA")]
    [SerializeField]
    float maxDistLeft = 30;
    [SerializeField]
    float maxDistRight = 30;
    [SerializeField]
    float maxMoveLeft = 5;
    [SerializeField]
    float maxMoveRight = 5;
    [SerializeField]
    float zoomFactor = 1f;
    [SerializeField]
    float coofSpeedZoom = 5f;
    [SerializeField]
    float coofEnemyZoom = 1f;
    #endregion

    /// <summary>
    /// Writes are dropped while Time.timeScale is 0, and accepted values are clamped to
    /// Epsilon..1.13, so the scale never reaches zero: setting 2 stores 1.13 and setting 0 stores
    /// Epsilon. Update copies the stored value to Time.timeScale each frame.
    /// </summary>
    public float TimeScale
    {
        get { return _timeScale;}
        set 
        {
            if (Time.timeScale != 0)
            {
                _timeScale = Mathf.Clamp(value, Mathf.Epsilon, MAXTIMESCALE);
            }
        }
    }

    void Start()
    {
        GenerationEventInPool.GenerateDelegate = GenerateObject;
        Application.targetFrameRate = 60;
    }

    private void OnDestroy()
    {
        GenerationEventInPool.GenerateDelegate = null;
    }

    private void GenerateObject(GenerationEventInPool obj)
    {
        obj.Generate();
    }

    /// <summary>
    /// The HUD scene is loaded additively and given a frame to appear before anything looks for it.
    /// The Start and Finish markers must be found before the enemy setup, because RegisterEnemy and
    /// the progress bar read them. Pausing on lost focus stays blocked until 1.5 s of scaled time
    /// after setup.
    /// </summary>
    public IEnumerator Init()
    {
        SceneManager.LoadScene("HUD", LoadSceneMode.Additive);
        AudioManager.instance.musicVolume = ProgressCokies.progressGame.musicVolume;
        AudioManager.instance.soundVolume = ProgressCokies.progressGame.soundVolume;
        yield return null;
        FindPoints();
        yield return StartCoroutine(InitializeCarInPool());
        maincam = Camera.main;
        AfterHudLoad();
        SetAllElements();
        float time = 0;

        while (time < 1.5f)
        {
            time += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        _canPause = true;
    }

    /// <summary>
    /// Enabling every pooled car for one frame makes each one run Awake and OnEnable once before
    /// the level starts; the cars are then disabled again.
    /// </summary>
    IEnumerator InitializeCarInPool ()
    {
        SetAllCarActive(true);
		yield return new WaitForEndOfFrame ();
        SetAllCarActive(false);
    }

    /// <summary>
    /// Each pooled car is moved far off the level and stepped 10 units further on every axis, so
    /// none overlap: the first sits at (-1000,-1000,-1000), the second at (-1010,-1010,-1010), and
    /// so on across all pool types.
    /// </summary>
    void SetAllCarActive (bool active)
    {
		List< TypeCarInPool > listCar = CarPoolEnemy.Instance.Pool;
        Vector3 outBfrDist = new Vector3(-1000f, -1000f, -1000f);

        for (int i = 0; i < listCar.Count; i++)
        {
            for (int j = 0; j < listCar[i].stackGameObject.Count; j++ )
            {
                listCar[i].stackGameObject[j].GO.transform.position = outBfrDist;
                listCar[i].stackGameObject[j].GO.SetActive(active);
                outBfrDist -= Vector3.one * 10f;

            }
        }
    }

    IEnumerator DeactivateAfterTime(GameObject go)
    {
        float time = 0;
        
        while (time < 10)
        {
            time += 1;
            yield return new WaitForEndOfFrame();
        }
    }

    public virtual void AfterHudLoad()
    {
        
    }

    /// <summary>
    /// Call from HUD screen when HUD loaded
    /// </summary>
    public virtual void SetAllElements()
    {
        MANGameManager.StateChange(MANGameManager.eStates.Game, true);
        managerEnabled = true;
        _cameraControlls = Camera.main.GetComponent<CONCameraController>();
        MusicManager.StopGui();
        CreatePlayerCar();
        SetManagers();
        SetHudElements();
        _inited = true;
        _cameraControlls.SuperLateUpdate = SuperLateUpdate;

        PreloaderGUI.Instance.Activate(false, true);
        if (taskId == -1 || levels.CountWonLevels == 0)
        {
            StartSoundEngine();
        }
        else
        {
            LogicHUDController.Instance.brifWindows.onClose += StartSoundEngine;
        }
    }

    void StartSoundEngine()
    {
        _playerManager.SetStartMotor();
    }

    public void ShowDialogBossTalk()
    {

        if (_taskManager.currentTask == MANTaskManager.eTypeTask.KillBoss)
        {
            StartCoroutine(SetDialogue());
        }
    }

    /// <summary>
    /// Opens the dialogue keyed "boss N", where N is the task's bossOrder; bossOrder 2 gives "boss
    /// 2". Time is frozen while it shows and set to 1 on close. Update restores the custom scale on
    /// the next frame, because it only skips while the scale is 0.
    /// </summary>
    IEnumerator SetDialogue()
    {
        yield return new WaitForEndOfFrame();
        int i = ConfigLoader.TaskRelations.Task(taskId).bossOrder;

        SCRDialogueBase dlg = ConfigLoader.Dialogue("boss " + i.ToString());
        Time.timeScale = 0;
        LogicHUDController.Instance.SetDialogueWindow(dlg, () =>
            {
                Time.timeScale = 1;
            });

    }

    IEnumerator StartMotorPasive()
    {
        MusicManager.SetStartMotor();
        float currentTime = 0;

        while (currentTime < 1)
        {
            currentTime += Time.unscaledDeltaTime;             
            yield return new WaitForEndOfFrame();
        }
        MusicManager.MotorNewLoopPasive();
    }

    /// <summary>
    /// Set new Dialogue 
    /// </summary>
    /// <param name="dialogue"></param>
    public void ForceDialogue(string dialogue)
    {
        LogicHUDController.Instance.SetDialogueWindow(ConfigLoader.Dialogue(dialogue), null);
        StartCoroutine(DisableDialogue());
    }

    IEnumerator DisableDialogue()
    {
        float time = 0;

        while (time < 1.5f)
        {
            time += Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
        }
        LogicHUDController.Instance.HideDialogue();
    }

    protected virtual void SetHudElements()
    {
        
        LogicHUDController.Instance.SetValue += OnEventValue;
        LogicHUDController.Instance.player = playerControlls;
    }

    /// <summary>
    /// Create some Managers
    /// </summary>
    protected virtual void SetManagers(bool tutorial = false)
    {
        _playerManager = gameObject.AddComponent<MANPlayerManager>();
        _enemyManager = gameObject.AddComponent<MANEnemyManager>();
        inputs = gameObject.AddComponent<InputHelper>();

        CONEnemyControllerBase[] enemies = FindObjectsOfType<CONEnemyControllerBase>();

        foreach (var e in enemies)
        {
            if (!e.CompareTag("EnemyStatic"))
            {
                Instance.RegisterEnemy(e, false);
            }
        }
        _enemyManager.OnEnemyDie += OnEnemyDie;
        _enemyManager.OnEnemyAdd += OnEnemyAdd;
        _enemyManager.OnBossDead += OnBossDie;
        _enemyManager.Init(playerControlls, enemies, taskId);

        CalculationEnemis();

        _playerManager.Init(playerControlls, enemies, taskId, tutorial);
        _playerManager.playerDead = OnPlayerDead;
        _playerManager.playerImpulse = Imulsed;
        _playerManager.playerFuelEnd = OnFuelEnd;
        _playerManager.companionDead = OnCompanionDead;
            _playerManager.playerRevive = OnReviveRequest;

        _playerManager.EnableDelegates();
    }

    /// <summary>
    /// countEnemy adds up every enemy activator, the cars in the death-match trigger found, and
    /// every shootable enemy not tagged Lock. For example, 3 activators, a death zone with 4 cars
    /// and 5 shootables with one locked give 3 + 4 + 4 = 11.
    /// </summary>
    void CalculationEnemis()
    {
        countEnemy = FindObjectsOfType<ELLETECEnemyActivator>().Length;

        var dz = FindObjectOfType<ELLETECDeathMatch>();
        if (dz != null)
        {
            countEnemy += dz.carItems.Count;
        }

        var carsPut = FindObjectsOfType<CONEnemyShootable>();
        if (carsPut != null)
        {
            for (int i = 0; i < carsPut.Length; i++)
            {
                if (carsPut[i].gameObject.tag != "Lock")
                {
                    countEnemy++;
                }
            }
        }
    }

    protected virtual void OnStart()
    {
        StartCoroutine(StartBackMusic());
        Input.multiTouchEnabled = true;
        AudioManager.instance.musicVolume = 0;
    }

    void Update()
    {
        if (!_inited) return;

        // A zero scale means a dialogue or pause holds the game, so it is left alone.
        if (Time.timeScale != 0)
        {
            
            Time.timeScale = _timeScale;

        }

        UpdateBase();
    }

    protected virtual void UpdateBase()
    {
        SetCameraDistance();
        UpdateHudElements();
    }

    /// <summary>
    /// Progress is (playerX - startX) / (finishX - startX), clamped at zero below but not above.
    /// With start 0 and finish 200, x = 50 gives 0.25, x = -10 gives 0 and x = 220 gives 1.1.
    /// </summary>
    protected virtual void UpdateHudElements()
    {
        float p;
        var mes = (_player.transform.position.x - _startPoint.position.x);
        p = Mathf.Clamp(mes, 0f, Mathf.Infinity);

        LogicHUDController.Instance.SetProgressBar(p / (_finishPoint.transform.position.x - _startPoint.transform.position.x));
    }

    /// <summary>
    /// Fades music from 0 to the saved volume over TimeStartMusic seconds of scaled time, so the
    /// fade runs a little faster at the 1.13 scale and stalls while paused.
    /// </summary>
    IEnumerator StartBackMusic()
    {
        MusicManager.SetGameMusic();
        float realTime = 0;
        
        while (realTime < TimeStartMusic)
        {
            realTime += Time.deltaTime;
            AudioManager.instance.musicVolume = Mathf.Lerp(0, ProgressCokies.progressGame.musicVolume, realTime / TimeStartMusic);
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Invoked by the camera controller; moves the HUD progress markers against the cached main
    /// camera.
    /// </summary>
    void SuperLateUpdate()
    {
        LogicHUDController.Instance.UpdateProgressPositions(maincam);
    }

    /// <summary>
    /// Needs one object tagged Start and one tagged Finish in the loaded scenes; if either is
    /// missing, reading .transform on the null result throws.
    /// </summary>
    void FindPoints()
    {//FIND START AND FINISH POINTS
        _startPoint = 
            GameObject.FindGameObjectWithTag("Start").transform;
        _finishPoint =
            GameObject.FindGameObjectWithTag("Finish").transform;
    }

    /// <summary>
    /// Create Player Car
    /// </summary>
    public virtual void CreatePlayerCar()
    {

    }

    /// <summary>
    /// CountDist for DistantCalculator
    /// </summary>
    public void SetCameraDistance()
    {
        var enemies = _enemyManager.AllEnemies;
        float speedCoff = 0;
        float leftMove = 0;
        float rightMove = 0;
        float distCoff = 0;

        var vel = playerControlls.Vehicle.rigid.velocity;
        speedCoff = Mathf.Abs(vel.x) * coofSpeedZoom;

        for (int i = 0; i < enemies.Count; i++)
        {
            var he = (enemies[i] as CONEnemyShootable);
            if (he == null) continue;

            float distToEnemy;

            distToEnemy = Mathf.Abs(enemies[i].transform.position.x - _cameraControlls.transform.position.x);

            float dist = enemies[i].transform.position.x - _player.transform.position.x;

            // leftMove keeps the farthest enemy behind the player within maxDistLeft, and
            // rightMove the farthest ahead within maxDistRight; each enemy counts for one side
            // only.
            if (dist < leftMove && Mathf.Abs(dist) < maxDistLeft)
                leftMove = dist;
			else if(dist > rightMove && Mathf.Abs(dist) < maxDistRight)
			{
				rightMove = dist;
			}
				

			if( distToEnemy < (maxDistRight + maxDistLeft) && distToEnemy > distCoff)
				distCoff = distToEnemy;
        }

		speedCoff = Mathf.Clamp( distCoff * coofEnemyZoom + speedCoff, 0, maxDistLeft + maxDistRight);

        float rightLeftCoff = Mathf.Clamp((rightMove - Mathf.Abs(leftMove)) / 2, -maxMoveLeft, maxMoveRight);

		_cameraControlls.SetNewDirection(rightLeftCoff, 0);
		_cameraControlls.SetNewDistance (- speedCoff / ((maxDistLeft + maxDistRight)/2) * zoomFactor, 0);
    }

    protected virtual void OnPlayerDead()
    {

    }

    protected virtual void OnCompanionDead()
    {

    }

    protected virtual void OnReviveRequest()
    {

    }

    /// <summary>
    /// OnEnd Fuel Action
    /// </summary>
    protected virtual void OnFuelEnd()
    {

    }
    /// <summary>
    /// On Boss Dead
    /// </summary>
    /// <param name="enemy"></param>
    protected virtual void OnBossDie(CONEnemyControllerBase enemy)
    {

    }

    /// <summary>
    /// On Last enemy return to progressBar
    /// </summary>
    /// <param name="enemy"></param> 
    protected virtual void OnEnemyAdd(CONEnemyControllerBase enemy)
    {

    }

    /// <summary>
    /// ON Last enemy return to Progress Bar
    /// </summary>
    /// <param name="enemy"></param>
    protected virtual void OnEnemyDie(CONEnemyControllerBase[] enemies)
    {


    }

    protected virtual void SetCameraAndPlayer()
    {

    }

    public virtual void OnPlayerFail(MANTaskManager.eTypeOver dead)
    {

    }

    /// <summary>
    /// Imulse Action
    /// </summary>
    /// <param name="dir"></param>
    public virtual void Imulsed(Vector3 dir, float damage)
    {
        dir.z = 0;
        dir.Normalize();
        float xx = Mathf.Clamp(damage / 400, 0f, 1.5f);
        _cameraControlls.SetShakeDist(dir * xx, 0.11f);
        _cameraControlls.SetCameraShake(0.3f, xx, 0.4f);
    }

    /// <summary>
    /// When use Nitro for Player
    /// </summary>
    /// <param name="duration"></param>
    /// <param name="magnitude"></param>
    public virtual void SetNitroCamera(float duration, float magnitude)
    {
        _cameraControlls.SetNewDirection(5f, duration / 2);
        _cameraControlls.SetCameraShake(duration, magnitude, 4f);
    }
    /// <summary>
    /// Fuel applies only to CONPlayerControlls actors, and fuel beyond startCapacity spills into
    /// boosterFuel up to startFuelBoost. For example, with capacity 100, current 90, pickup 30 and
    /// booster 0, val is 120, so boosterFuel becomes 20. Health heals through SetDamage with a
    /// negative amount and moves any excess over health into boosterHp, up to startHpBoost. Rockets
    /// add the value truncated to an int, so 2.9 adds 2.
    /// </summary>
    public virtual void Booster(ACTBooster.eTypeBooster type, float value, CONDamageActor actor)
    {
        float val;
        CONPlayerControlls player = actor as CONPlayerControlls;

        switch (type)
        {
            case ACTBooster.eTypeBooster.Benzine:
                {
                    if (player != null)
                    {
                        val = player.benzineCapacity + value;
                        player.benzineCapacity += value;

                        if (val > player.startCapacity)
                        {
                            player.boosterFuel =
                                Mathf.Clamp(val - playerControlls.startCapacity + playerControlls.boosterFuel, 0f, playerControlls.startFuelBoost);
                        }
                        if (PlayerBoosterFuel != null)
                        {
                            PlayerBoosterFuel();
                        }
                    }
                    break;
                }
            case ACTBooster.eTypeBooster.Health:
                {
                    val = actor.Health + value;
                    actor.SetDamage(-value, ACTDamageObject.eTypeDamage.None);

                    if (val > actor.health)
                    {
                        actor.boosterHp =
                            Mathf.Clamp(val - actor.health + actor.boosterHp, 0f, actor.startHpBoost);
                    }

                    if (val > 0 && PlayerBooster != null)
                    {
                        PlayerBooster();
                    }
                    break;
                }
            case ACTBooster.eTypeBooster.Rocket:
                {
                    if (player != null)
                    {
                        player.Rockets += (int)value;
                        PlayerBoosterRocket();
                    }
                    break;
                }
        }
    }
    /// <summary>
    /// On Call when Task set completed or failed;
    /// </summary>
    /// <param name="v"></param>
    public virtual void OnTaskState(bool v, MANTaskManager.eTypeOver finish)
    {
        
    }

    /// <summary>
    /// Call when enemy add in manager
    /// </summary>
    public virtual void EnemyAdded(CONEnemyControllerBase controller, bool isBoss)
    {
        _enemyManager.AddEnemy(controller.gameObject, isBoss);
        _playerManager.AddEnemyToWishList(controller.transform);

    }

    /// <summary>
    /// Register enemy in HudController
    /// </summary>
    /// <param name="controller"></param>
    public virtual void RegisterEnemy(CONEnemyControllerBase controller, bool isBoss)
    {
        float p;
        var mes = (controller.transform.position.x - _startPoint.position.x);
        p = Mathf.Clamp(mes, 0f, Mathf.Infinity);

        LogicHUDController.Instance.SetEnemyProgress(p / (_finishPoint.transform.position.x - _startPoint.transform.position.x));

        if (isBoss)
        {
            LogicHUDController.Instance.CreateBossPbr(ConfigLoader.TaskRelations.Task(taskId).bossOrder - 1, controller);
            ShowDialogBossTalk();
        }
        LogicHUDController.Instance.RegisterProgress(controller);
    }

    /// <summary>
    /// Call when Grenade Blows
    /// </summary>
    /// <param name="center"></param>
    /// <param name="power"></param>
    /// <param name="radius"></param>
    /// <param name="damage"></param>
    public virtual void ExplosionPerfomed(Vector3 center, float power, float radius, float damage)
    {
        if (!managerEnabled)
            return;

        float k = Vector3.Distance(_player.transform.position, center);
        float val = radius / k * 5;
        _cameraControlls.SetCameraShake(0.3f, val, 8);
    }

    public virtual void OnDeathMatchBegin(List<DeathZoneCars> carItems, float needTime, Animator animAfterPass, string needKey)
    {
        
    }

    /// <summary>
    /// Gas and Break send touch +1 and -1, while Rocket and Turel send swipe +1 and -1. Rocket is
    /// dropped until the level has started, and unknown strings do nothing.
    /// </summary>
    public virtual void OnEventValue(string message)
    {
        switch (message)
        {
            case "Rocket":
                {
                    if (!_started) return;
                    _playerManager.SetSwipe(1);
                    break;
                }
            case "Gas":
                _playerManager.SetTouch(1);
                break;
            case "Break":
                _playerManager.SetTouch(-1);
                break;
            case "Turel":
                _playerManager.SetSwipe(-1);
                break;
            
        }
    }

    public virtual void SetTutorial(ELLETECTutorial.eTypeTutorialTip type, bool v)
    {

    }

    /// <summary>
    /// Losing focus and being paused both route to PauseFocus, so one switch away from the app can
    /// call it twice.
    /// </summary>
    void OnApplicationFocus(bool hasFocus)
    {
        if (!hasFocus)
            PauseFocus();
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if(pauseStatus)
            PauseFocus();
    }

    /// <summary>
    /// Pause is skipped until Init sets _canPause, and while a briefing or revive screen already
    /// holds the game.
    /// </summary>
    private void PauseFocus()
    {
        if (_canPause && MANGameManager.CurrentState != MANGameManager.eStates.BriefGame && MANGameManager.CurrentState != MANGameManager.eStates.Revive)
        {
            GamePause();
        }
    }

    public virtual void GamePause()
    {

    }
}
