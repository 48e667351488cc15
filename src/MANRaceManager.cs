/*
 * Runs one race mission. It places the player car behind the start point and pans the camera
 * forward until it reaches the car, then starts the race. From then on it counts time each frame
 * until the car passes the finish point's x or the task manager reports a result. SetManagers
 * wires everything before the race: an optional briefing with boosters and a music fade-in, the
 * task and death-match managers, the control scheme, and a support or companion car chosen by task
 * type. During the race, kills feed money, combo counters and the nitro button, while fuel loss,
 * death or companion loss go through OnPlayerFail. Finishing waits 1.5 seconds, settles the
 * result, saves progress, achievements and analytics, and shows the finish window.
 */
using Lorvizo.Analytics;
using Lorvizo.Audio;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MANRaceManager : MANBaseManager {
	#region statics
	/// <summary>
	/// Pulls the player car back this many units along x before the intro. It is also the number of
	/// seconds left on the task timer at which the music cue fires in UpdateHudElements.
	/// CreateCompanion uses it as an x offset too.
	/// </summary>
	public const float STARTDISTANCE = 10;
	/// <summary>
	/// Offset along Vector3.forward at which the companion and support cars are placed, relative to
	/// the start point or the player.
	/// </summary>
	public const float DISTANCETOSUPP = 2.5f;
	#endregion
	#region variables
	private bool playerDead;
	/// <summary>
	/// Health coefficient from the car's star effects. BuyBustersCar adds it to a bought hp
	/// booster, so the star bonus is kept. Example: star value 0.2 and booster count 0.5 give
	/// boosterHp = Health * 0.7.
	/// </summary>
	private float _startCoefHealth = 0;
	private float _startCountRocket = 0;
	/// <summary>
	/// Set by a Nitro star effect. Lets the Nitro event fire once without a combo kill, and is
	/// cleared when nitro is used.
	/// </summary>
	private bool _nitro;
	/// <summary>
	/// Handle to the running DampingSoundUp coroutine, kept so SetTimeScale can stop the fade-in
	/// when the briefing closes.
	/// </summary>
	private IEnumerator dumpingup;
	/// <summary>
	/// Makes the MusicManager.SetNowTime cue fire only once per race.
	/// </summary>
	private bool startTime = false;
	/// <summary>
	/// Tips that reached two charges in CheckTutorial.
	/// </summary>
	public List<ELLETECTutorial.eTypeTutorialTip> passedTutorials = new List<ELLETECTutorial.eTypeTutorialTip>();
	public ELLETECTutorial.eTypeTutorialTip currentTutorial;
	/// <summary>
	/// Number of counted CheckTutorial hits for currentTutorial. SetTutorial resets it to 0 when it
	/// switches to a different tip.
	/// </summary>
	public int tutorialCharges;
	/// <summary>
	/// Cleared by SetTutorial and set by CheckTutorial, so only the first CheckTutorial after each
	/// SetTutorial can add a charge.
	/// </summary>
	public bool wasSet = false;
	public static int level = 1;
	public static int pack = 1;
	/// <summary>
	/// Накинуть +coef к хп игрока
	/// </summary>
	public void BuyBustersCar(SCRBoosters.ETypeBossters type, float count) {
		// For fuel and hp, count is a multiplier of capacity or Health; for rockets it is a number
		// of rockets, truncated to int. PlayerStarEffect calls this with count 0, so the hp
		// booster then equals Health times the star coefficient alone.
		switch(type) {
			case SCRBoosters.ETypeBossters.fuel:
			// Example: benzineCapacity 100 and count 0.3 give a fuel booster of 30. startFuelBoost
			// keeps that starting amount.
			playerControlls.boosterFuel = playerControlls.benzineCapacity * (count);
			playerControlls.startFuelBoost = playerControlls.boosterFuel;
			break;
			case SCRBoosters.ETypeBossters.hp:
			playerControlls.boosterHp = playerControlls.Health * (count + _startCoefHealth);
			playerControlls.startHpBoost = playerControlls.boosterHp;
			// The HUD receives the combined coefficient, not the absolute hp amount.
			LogicHUDController.Instance.RegisterBoosterPlayerCar(count + _startCoefHealth);
			break;
			case SCRBoosters.ETypeBossters.rocket:
			playerControlls.Rockets += (int)count;
			break;
		}
	}
	#endregion
	private Camera cameraMain;

	void Awake() { }
	/// <summary>
	/// Nothing below runs before OnStart sets _started, or after _finished is set by crossing the
	/// finish or by Finishing. Elapsed time is advanced first, so the finish check and the task
	/// manager see this frame's time.
	/// </summary>
	protected override void UpdateBase() {
		base.UpdateBase();

		if(!_started || _finished) {
			return;
		}

		_timeElapsed += Time.deltaTime;
		CheckPlayerFinish();
		_inited = true;
		_taskManager.TimeSet = _timeElapsed;
		_deathManager.Update();
		// Passes the remaining death-match time (NeedTime minus TimeElapsed) together with whether
		// the death match is active.
		LogicHUDController.Instance.SetDeathMatch(_deathManager.NeedTime - _deathManager.TimeElapsed, _deathManager.Activated);
	}

	public override void SetAllElements() {
		// Negative task ids are clamped to 0 before base setup. Mathf.Clamp works on floats, so
		// the result is cast back to int.
		MANRaceManager.taskId = (int)Mathf.Clamp(taskId, 0, float.PositiveInfinity);
		base.SetAllElements();
	}

	/// <summary>
	/// Waits half a second of scaled time, then freezes the game with timeScale 0 while the boss
	/// dialogue is open. The close callback restores timeScale to 1.
	/// </summary>
	IEnumerator SetDialogue() {
		yield return new WaitForSeconds(0.5f);
		int id = ConfigLoader.TaskRelations.Task(taskId).bossOrder;
		// The dialogue key is built from the task's boss order; for example, bossOrder 2 gives
		// "boss 2".
		SCRDialogueBase dial = ConfigLoader.Dialogue("boss " + id);

		Time.timeScale = 0;

		LogicHUDController.Instance.SetDialogueWindow(dial, () => {
			Time.timeScale = 1;
		});
	}


	public override void AfterHudLoad() {
	}

	/// <summary>
	/// Для пуска пуска
	/// </summary>
	public void SetTimeScale() {
		// Subscribed to the briefing's onClose in SetManagers. It removes itself from the
		// back-button stack, so a back press cannot call it again after the game starts.
		MANInputBackManager.Instance.DestroyLast(SetTimeScale);
		if(dumpingup != null)
			StopCoroutine(dumpingup);
		MusicManager.StopBriefing();
		AudioManager.instance.Resume();
		MANInputBackManager.Instance.RegisterAction(LogicHUDController.Instance.ClickHandlerPause);
		MANGameManager.StateChange(MANGameManager.eStates.Game);
	}

	/// <summary>
	/// Fades music from 0 up to the saved volume over 5 seconds. It uses unscaled time, so the fade
	/// still advances while the briefing holds the game. Example: after 2.5 s the volume is half
	/// the saved value; Lerp clamps t at 1 on the last step.
	/// </summary>
	IEnumerator DampingSoundUp() {
		float currectTime = 0;
		float maxTime = 5;
		float val = 0;
		while(currectTime < maxTime) {
			currectTime += Time.unscaledDeltaTime;
			val = Mathf.Lerp(0, ProgressCokies.progressGame.musicVolume, currectTime / maxTime);
			AudioManager.instance.musicVolume = val;
			yield return new WaitForEndOfFrame();
		}
	}

	protected override void SetManagers(bool tutorial = false) {
		// The base is always set up in non-tutorial mode, whatever the tutorial argument is.
		base.SetManagers(false);

		GlobalGame.Instance.AddUserProperty("missions_played", 1);
		// Clears the back-button stack, so only the actions registered below are active for this
		// race.
		MANInputBackManager.Instance.DestroyAll();
		// The briefing appears only once at least one level has been won. First-time players go
		// straight in, with pause as the back action and the booster panel hidden.
		if(ProgressCokies.levels.CountWonLevels != 0) {
			MANGameManager.StateChange(MANGameManager.eStates.BriefGame);
			LogicHUDController.Instance.brifWindows.Init();
			LogicHUDController.Instance.brifWindows.onClose += SetTimeScale;
			LogicHUDController.Instance.brifWindows.BoosterAddValue += BuyBustersCar;
			// Audio is paused and music set to 0, so the fade-in coroutine starts from silence.
			AudioManager.instance.Pause();
			AudioManager.instance.musicVolume = 0;

			dumpingup = DampingSoundUp();
			StartCoroutine(dumpingup);

			MusicManager.BriefindSound();

		} else {
			MANInputBackManager.Instance.RegisterAction(LogicHUDController.Instance.ClickHandlerPause);
			LogicHUDController.Instance.DisableBoosterParent();
		}

		// The tap tutorial is on only with fewer than 2 won levels and the cross menu already
		// passed.
		ProgressCokies.progressGame.TapTutorial = ProgressCokies.levels.CountWonLevels < 2 && ProgressCokies.progressGame.CrossmenuPassed;
		_taskManager = new MANTaskManager();
		_deathManager = new MANDeathMatchManager(_player.transform);
		_deathManager.OnDeathMatchEnd = DeathMatchOver;
		buttonControlls = ProgressCokies.progressGame.controls;
		// Needs _playerManager and buttonControlls already set. It also shows the nitro button if
		// nitro is already earned.
		ChangeControlls();
		// The task manager must be initialised before currentTask is read below. Its SetState
		// result goes to OnTaskState, which starts Finishing.
		_taskManager.Init(taskId);
		_taskManager.SetState += OnTaskState;
		levelName = ConfigLoader.TaskRelations.Task(taskId).name;

		// Support tasks get a convoy car and RescueFriend tasks get a companion; other task types
		// get neither.
		if(_taskManager.currentTask == MANTaskManager.eTypeTask.Support) {
			CreateSupportCar();
		} else if(_taskManager.currentTask == MANTaskManager.eTypeTask.RescueFriend) {
			CreateCompanion();
		}
		// The player stays immortal through the camera intro until OnStart clears the flag.
		_playerManager.Immortal = true;
		if(_taskManager.currentTask != MANTaskManager.eTypeTask.TheftAuto)
			StartCoroutine(PlayerStarEffect());

		// chest_id is the level's win count, or -1 once it exceeds 2. For example, 0, 1 and 2 pass
		// through, while 3 becomes -1.
		int ch = ProgressCokies.levels.GetLevelByID(taskId).countWon;
		if(ch > 2)
			ch = -1;

		GlobalGame.Instance.LogEvent("Mission_Start", new Dictionary<string, object>() {
			{"mission_id", ConfigLoader.TaskRelations.Task(taskId).indexMission },
			{ "chest_id", ch}
		});
		LogicHUDController.Instance.RegisterPlayerCar(_playerManager.playerControlls);
		LogicHUDController.Instance.SetKills(kills);
		_playerManager.playerDamage = PlayerDamageReceive;
		MANObjectManager.Instance.Init();
	}

	/// <summary>
	/// After one frame, applies the first `star` entries of the chosen car's star-effect list in
	/// order. Example: star 2 with effects [Health, Rocket, Nitro] applies Health and Rocket only.
	/// Health stores the coefficient and rebuilds the hp booster with count 0; Nitro grants one
	/// free nitro and shows the button.
	/// </summary>
	public IEnumerator PlayerStarEffect() {
		yield return new WaitForEndOfFrame();
		CarUpgreding config = ConfigLoader.CarUpgrade.Cars[ProgressCokies.progressGame.choosenCar];

		int star = Helpers.GetPlayerStar(ProgressCokies.progressGame.choosenCar);
		for(int i = 0; i < config.StarsEffects.Count; i++) {
			if(i < star) {
				ETypeStarEffect type = config.StarsEffects[i].type;
				switch(type) {

					case ETypeStarEffect.Health:
					_startCoefHealth = config.StarsEffects[i].value;
					playerControlls.startUpgradeBoost = config.StarsEffects[i].value;
					BuyBustersCar(SCRBoosters.ETypeBossters.hp, 0);
					break;

					case ETypeStarEffect.Nitro:
					_nitro = true;
					CheckForNitro();
					break;

					case ETypeStarEffect.Rocket:
					playerControlls.Rockets += (int)config.StarsEffects[i].value;
					break;

					default:
					break;
				}
			}
		}
	}

	void PlayerDamageReceive(int damage) {
		// Only hits of 50 damage or more are shown on the HUD.
		if(damage >= 50) {
			LogicHUDController.Instance.SetPlayerDamage(damage);
		}
	}

	void OnCloseBriefing() {
		MANInputBackManager.Instance.RegisterAction(LogicHUDController.Instance.ClickHandlerPause);
	}
	#region Logic
	/// <summary>
	/// check for player overcome the line
	/// </summary>
	private void CheckPlayerFinish() {

		// Crossing is measured on the x axis only. The _finished guard makes the finish sequence
		// run once: the car drives itself, the camera stops following, and the task manager
		// decides the result.
		Vector3 pos = _player.transform.position;
		if(pos.x > _finishPoint.position.x && !_finished) {
			_finished = true;
			playerControlls.autoAccelerating = true;
			_cameraControlls.Target = null;
			_taskManager.OnPlayerFinish();
			_playerManager.OnReviveStopFinish();
		}
	}

	protected override void SetHudElements() {
		base.SetHudElements();
		// The timer starts at the task's NeedTime, and UpdateHudElements counts it down.
		LogicHUDController.Instance.SetTimer(_taskManager.NeedTime);
		LogicHUDController.Instance.SetTaskInHUD();
		LogicHUDController.Instance.NameMission();
	}

	public override void CreatePlayerCar() {
		base.CreatePlayerCar();
		// The prefab comes from Resources via the chosen car's CarPath and spawns at the start
		// point with the prefab's own rotation. SetCameraAndPlayer then runs the intro through
		// Starting.
		GameObject car = Resources.Load(ConfigLoader.CarUpgrade.Cars[ProgressCokies.progressGame.choosenCar].CarPath) as GameObject;
		_player = Instantiate(car, _startPoint.position, car.transform.rotation);
		playerControlls = _player.GetComponent<CONPlayerControlls>(); 
		SetCameraAndPlayer();
	}


	public override void OnEventValue(string message) {
		base.OnEventValue(message);

		// Reset, Change, Exit and Nitro are handled here. The other messages that Touched and
		// Swiped send (Gas, Break, Turel, Rocket) reach only the base.
		switch(message) {
			case "Reset":
			// If Restart returns false, the game goes back to the cross menu scene. The save is
			// written in both cases.
			bool ok = MANLevelBuilder.Restart(taskId);
			if(ok) {
				MANGameManager.StateChange(MANGameManager.eStates.Game);
			} else {
				MANGameManager.StateChange(MANGameManager.eStates.CrossMenu);
				MANGameManager.LoadScene(MANGameManager.eScenes.CrossMenu);
			}
			GameWrapper.SaveGameSave();
			break;

			case "Change":
			// Cycles the control scheme 0→1→2→0 and stores it in progress.
			buttonControlls = buttonControlls + 1 == 3 ? 0 : buttonControlls + 1;
			ProgressCokies.progressGame.controls = buttonControlls;
			ChangeControlls();
			break;

			case "Exit":
			MANGameManager.LoadScene(MANGameManager.eScenes.CrossMenu);
			GameWrapper.SaveGameSave();
			break;

			case "Nitro":
			// Nitro fires with at least one stored combo or a star nitro. Using it clears both, so
			// one activation consumes all stored combos.
			if(comboKillsCounter >= 1 || _nitro) {
				MusicManager.NitroSound(_playerManager.playerControlls.transform.position);
				_playerManager.SetPlayerNitro();
				comboKillsCounter = 0;
				LogicHUDController.Instance.ShowNitroButton(false);
				_nitro = false;
			}
			break;
			default:
			break;
		}
	}

	/// <summary>
	/// Zeroes swipe and touch input, so no old direction carries over. Scheme 0 subscribes the
	/// gesture handlers, and any other scheme removes them.
	/// </summary>
	void ChangeControlls() {
		_playerManager.SetSwipe(0);
		_playerManager.SetTouch(0);

		LogicHUDController.Instance.ChangeControls(buttonControlls);

		if(buttonControlls > 0) {
			inputs.OnSwipe -= Swiped;
			inputs.OnTouch -= Touched;
		} else {
			inputs.OnSwipe += Swiped;
			inputs.OnTouch += Touched;

		}
		CheckForNitro();
	}

	protected override void UpdateHudElements() {
		base.UpdateHudElements();
		// On timed tasks the cue fires once, when fewer than STARTDISTANCE seconds remain.
		// Example: with NeedTime 60, it fires at 50.1 s elapsed (9.9 left).
		if(_taskManager.needTime && (_taskManager.NeedTime - _timeElapsed) < STARTDISTANCE) {
			if(!startTime) {
				MusicManager.SetNowTime();
				startTime = true;
			}
		}
		// Clamped at zero, so the timer never shows a negative value.
		LogicHUDController.Instance.SetTimer(Mathf.Clamp(_taskManager.NeedTime - _timeElapsed, 0, float.PositiveInfinity));
	}

	protected override void OnPlayerDead() {
		playerDead = true;
		OnPlayerFail(MANTaskManager.eTypeOver.Dead);
	}

	/// <summary>
	/// Only sets the flag; the task manager decides what a dead boss means for the result.
	/// </summary>
	protected override void OnBossDie(CONEnemyControllerBase enemy) {
		_taskManager.bossDead = true;
	}

	protected override void OnFuelEnd() {
		base.OnFuelEnd();
		OnPlayerFail(MANTaskManager.eTypeOver.Fuel);
	}

	protected override void OnStart() {
		base.OnStart();
		// _started enables the UpdateBase loop and the touch and swipe handlers. Immortality from
		// SetManagers is lifted here.
		_started = true;
		_playerManager.Immortal = false;
	}
	private void DeathMatchOver() {
	}

	protected override void OnEnemyAdd(CONEnemyControllerBase enemy) {
		if(enemy as CONEnemyStatic != null) {
			return;
		}
	}


	#region Controlls
	/// <summary>
	/// Ignored before the race starts. A dir of -1 sends Break and anything else sends Gas; the raw
	/// direction is then passed to the player manager.
	/// </summary>
	private void Touched(int dir) {
		if(!_started)
			return;
		if(dir == -1) {
			OnEventValue("Break");
		} else {
			OnEventValue("Gas");
		}
		_playerManager.SetTouch(dir);
	}
	/// <summary>
	/// Ignored before the race starts. A dir of -1 sends Turel and anything else sends Rocket.
	/// </summary>
	private void Swiped(int dir) {
		if(!_started)
			return;
		if(dir == -1) {
			OnEventValue("Turel");
		} else {
			OnEventValue("Rocket");
		}
		_playerManager.SetSwipe(dir);
	}
	#endregion

	public override void OnTaskState(bool completed, MANTaskManager.eTypeOver type) {
		// The result is handled in a coroutine, so the finish screen comes after Finishing's 1.5 s
		// delay.
		StartCoroutine(Finishing(completed, type));
	}

	protected override void OnReviveRequest() {
		// A back-button action is registered only when usedRevives is above 0.
		if(ProgressCokies.progressGame.usedRevives > 0) {
			MANInputBackManager.Instance.RegisterAction(LogicHUDController.Instance.BackClickInput);
		}
		MANGameManager.StateChange(MANGameManager.eStates.Revive, false);
		LogicHUDController.Instance.OpenRevive(OnRevive);
	}

	/// <summary>
	/// The player manager applies the choice. Delay_Death is logged only when the player revives,
	/// and the state returns to Game either way.
	/// </summary>
	private void OnRevive(bool revive) {
		_playerManager.ReviveDecide(revive);
		if(revive) {
			GlobalGame.Instance.LogEvent("Delay_Death", new Dictionary<string, object>() { { "mission_id", ConfigLoader.TaskRelations.Task(taskId).indexMission } });
		}
		MANGameManager.StateChange(MANGameManager.eStates.Game);
	}

	#endregion
	/// <summary>
	/// Does nothing without a HUD instance. Switching to a different tip resets the charge count,
	/// and clearing wasSet lets the next CheckTutorial count.
	/// </summary>
	public override void SetTutorial(ELLETECTutorial.eTypeTutorialTip tutorial, bool show) {
		var HUD = LogicHUDController.Instance;
		if(!HUD)
			return;
		if(currentTutorial != tutorial) {
			tutorialCharges = 0;
		}
		show = show && passedTutorials.IndexOf(tutorial) == -1;

		currentTutorial = tutorial;
		wasSet = false;
	}

	/// <summary>
	/// Example: SetTutorial(A), CheckTutorial(A) gives 1 charge; a second SetTutorial(A),
	/// CheckTutorial(A) gives 2 and marks A passed. wasSet is also set for a non-matching tip,
	/// which blocks counting until the next SetTutorial.
	/// </summary>
	public void CheckTutorial(ELLETECTutorial.eTypeTutorialTip tut) {
		if(tut == currentTutorial && !wasSet) {
			tutorialCharges++;
			if(tutorialCharges == 2) {
				passedTutorials.Add(tut);
			}
		}
		wasSet = true;
	}

	#region StaticMethidsLogic

	/// <summary>
	/// The player is made immortal first, so nothing changes the outcome during the 1.5 s wait.
	/// GetFinishResultal may rewrite both won and type through ref. The calls that follow use the
	/// settled values, and ChangeManipulation runs before ChangeAnaliticks.
	/// </summary>
	public IEnumerator Finishing(bool won, MANTaskManager.eTypeOver type) {
		_playerManager.Immortal = true;
		yield return new WaitForSeconds(1.5f);
		type = _taskManager.GetFinishResultal(ref won, type);
		_finished = true;
		StartCoroutine(DampingVolume());
		SCRTasksRelations.TaskItem task = ConfigLoader.TaskRelations.Task(taskId);
		if(won) {
			RewardWinBox box = LogicHUDController.Instance.HUD.FinishResult.finishBoxReward;
			if(box != null) {
				box.GetRewardFromBox();
			}
		}

		ChangeAchievment(won);
		ProgressCokies.progressGame.countKills += kills;
		ProgressCokies.progressGame.score += (int)moneyEarned;


		ChangeManipulation(won, task);

		ChangeAnaliticks(won, type, task);

		AudioManager.instance.musicVolume = ProgressCokies.progressGame.musicVolume;

		LogicHUDController.Instance.SetFinishWindow(type, (int)moneyEarned, kills, _timeElapsed, won, comboKills, countEnemy);
		// Bonus values are truncated products: rockets × coefRocketWin, fuel percent ×
		// coefFuelWin, and hp percent × coefHealthWin.
		LogicHUDController.Instance.InitStatistik(type, won, (int)moneyEarned,
			playerControlls.GetPercentFuel(), playerControlls.Rockets, playerControlls.GetPercentHp(),
			(int)(playerControlls.Rockets * ConfigLoader.FinishCoef.coefRocketWin), moneyComboKill,
			(int)(playerControlls.GetPercentFuel() * ConfigLoader.FinishCoef.coefFuelWin), (int)(playerControlls.GetPercentHp() * ConfigLoader.FinishCoef.coefHealthWin));
		MANGameManager.SceneUnload();

	}

	/// <summary>
	/// Turns off the main camera and stores the last task id and result. level.won is only ever
	/// turned on here, never back off.
	/// </summary>
	private void ChangeManipulation(bool won, SCRTasksRelations.TaskItem task) {
		cameraMain = Camera.main;
		cameraMain.gameObject.SetActive(false);
		var level = ProgressCokies.levels.GetLevelByID(taskId);
		if(!level.won)
			level.won = won;
		ProgressCokies.progressGame.lastid = taskId;
		ProgressCokies.progressGame.lastResult = won;

		if(won) {
			// For ordinary tasks, the salon reward is set on the first win. RescueFriend and
			// TheftAuto set it only once rewardBluePrint reaches 3.
			if(!level.winRewardSalon && task.task != MANTaskManager.eTypeTask.RescueFriend && task.task != MANTaskManager.eTypeTask.TheftAuto) {
				level.winRewardSalon = won;
			} else if(!level.winRewardSalon && level.rewardBluePrint >= 3) {
				if((task.task == MANTaskManager.eTypeTask.RescueFriend || task.task == MANTaskManager.eTypeTask.TheftAuto)) {
					level.winRewardSalon = won;
				}
			}

			// RescueFriend and TheftAuto unlock the next level only with 3 or more blueprints,
			// logging an open-next event if the level was active. Other task types always unlock.
			// Example: a RescueFriend win with 2 blueprints sets level.won but changes nothing
			// else.
			if(task.task == MANTaskManager.eTypeTask.RescueFriend || task.task == MANTaskManager.eTypeTask.TheftAuto) {
				if(level.rewardBluePrint >= 3) {
					if(level.activatedLevel) {
						switch(task.task) {
							case MANTaskManager.eTypeTask.RescueFriend:
							AnalyticsManager.Log_Event("level_win", "open_next_arena_" + task.indexMission, ProgressCokies.progressGame.choosenCar.ToString(), -1);
							break;
							case MANTaskManager.eTypeTask.TheftAuto:
							AnalyticsManager.Log_Event("level_win", "open_next_TheftAuto_" + task.indexMission, ProgressCokies.progressGame.choosenCar.ToString(), -1);
							break;
							default:
							break;
						}
					}
					level.activatedLevel = false;
					ProgressCokies.levels.CheckActivatedAfterWon(taskId);
				}
			} else {
				level.activatedLevel = false;
				ProgressCokies.levels.CheckActivatedAfterWon(taskId);
			}
		}
	}

	/// <summary>
	/// Win and loss counters always update. A Support win also counts toward three defend
	/// achievements and the WinConvoi daily mission.
	/// </summary>
	private void ChangeAchievment(bool won) {
		if(won)
			GlobalGame.Instance.AddUserProperty("missions_win", 1);
		else
			GlobalGame.Instance.AddUserProperty("missions_lost", 1);
		if(won && _taskManager.currentTask == MANTaskManager.eTypeTask.Support) {
			ProgressCokies.achivs.Defend1.IncreaseValue(1);
			ProgressCokies.achivs.Defend2.IncreaseValue(1);
			ProgressCokies.achivs.Defend3.IncreaseValue(1);
			ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.WinConvoi).MyValues++;
		} else if(won && _taskManager.currentTask == MANTaskManager.eTypeTask.KillBoss) {
			ProgressCokies.progressGame.countKillBoss++;
			ProgressCokies.progressGame.ShowRateUs = true;

			// Boss orders 1–5 map to Bosses[0..4] and Boss1..Boss5. The daily KillBoss mission
			// counts only while that boss flag is false. Other orders only raise countKillBoss.
			switch(ConfigLoader.TaskRelations.Task(taskId).bossOrder) {
				case 1:
				if(!ProgressCokies.levels.Bosses[0])
					ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.KillBoss).MyValues += 1;
				ProgressCokies.achivs.Boss1.IncreaseValue(1);
				break;
				case 2:
				if(!ProgressCokies.levels.Bosses[1])
					ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.KillBoss).MyValues += 1;
				ProgressCokies.achivs.Boss2.IncreaseValue(1);
				break;
				case 3:
				if(!ProgressCokies.levels.Bosses[2])
					ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.KillBoss).MyValues += 1;
				ProgressCokies.achivs.Boss3.IncreaseValue(1);
				break;
				case 4:
				if(!ProgressCokies.levels.Bosses[3])
					ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.KillBoss).MyValues += 1;
				ProgressCokies.achivs.Boss4.IncreaseValue(1);
				break;
				case 5:
				if(!ProgressCokies.levels.Bosses[4])
					ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.KillBoss).MyValues += 1;
				ProgressCokies.achivs.Boss5.IncreaseValue(1);
				break;
				default:
				break;
			}
		}
	}

	private void ChangeAnaliticks(bool won, MANTaskManager.eTypeOver type, SCRTasksRelations.TaskItem task) {

		// Read before countWon is incremented below, so it matches the chest_id logged at mission
		// start.
		int ch = ProgressCokies.levels.GetLevelByID(taskId).countWon;

		if(ch > 2)
			ch = -1;
		GlobalGame.Instance.UpdateUserProperty("max_mission", ProgressCokies.levels.MaxWinLevel);
		GlobalGame.Instance.LogEvent("Mission_Complete", new Dictionary<string, object>() {
			{ "mission_id", task.indexMission },
			{ "chest_id", ch},
			{ "result", won == false ? "Lost" : "Win" },
			{"time",_timeElapsed }
		});


		// Example: indexMission 7 and ch 1 give "Level_07_1".
		string levelIndex = string.Format("Level_{0:D2}_{1}", task.indexMission, ch);
		if(won) {
			ProgressCokies.Daily.missionPassed.count++;
			ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.MissionPassed).MyValues++;
			ProgressCokies.levels.GetLevelByID(taskId).countWon++;
			AnalyticsManager.Log_Event("level_win", levelIndex, ProgressCokies.progressGame.choosenCar.ToString(), -1);
		} else {
			ProgressCokies.levels.GetLevelByID(taskId).loses++;
			string rezult = string.Empty;
			// Builds the loss reason. Example: ByTime on a KillEnemiesByTime task gives
			// "time_killenemies", which is logged with "_" and the car id appended.
			switch(type) {
				case MANTaskManager.eTypeOver.ByTime:
				rezult = "time";
				if(_taskManager.currentTask == MANTaskManager.eTypeTask.KillEnemiesByTime) {
					rezult += "_killenemies";
				}
				break;
				case MANTaskManager.eTypeOver.Dead:
				rezult += "dead";
				break;
				case MANTaskManager.eTypeOver.Fuel:
				rezult += "fuel";
				break;
				case MANTaskManager.eTypeOver.Finish:
				if(_taskManager.currentTask == MANTaskManager.eTypeTask.KillEnemies || _taskManager.currentTask == MANTaskManager.eTypeTask.KillEnemiesByTime) {
					rezult += "nonono kill enemies";
				} else if(_taskManager.currentTask == MANTaskManager.eTypeTask.KillBoss) {
					rezult += "nonono kill boss";
				}
				break;
				case MANTaskManager.eTypeOver.Support:
				rezult += "Support is dead";
				break;
			}
			AnalyticsManager.Log_Event("level_lose", levelIndex, rezult + "_" + ProgressCokies.progressGame.choosenCar.ToString(), -1);
		}

		// Submits the running totals, which Finishing has already raised by this race's score and
		// kills.
		GameWrapper.LeaderboardHighscoreSubmit(ProgressCokies.progressGame.score);
		GameWrapper.LeaderboardKillsSubmit(ProgressCokies.progressGame.countKills);
	}

	#endregion

	public override void GamePause() {
		// Pausing is suppressed during the briefing and the revive prompt.
		if(MANGameManager.CurrentState != MANGameManager.eStates.BriefGame && MANGameManager.CurrentState != MANGameManager.eStates.Revive) {
			LogicHUDController.Instance.ClickHandlerPause();
		}
	}

	/// <summary>
	/// Fades music from its current level to 0 over 1.5 s of scaled time. It yields before each
	/// step, so the first change lands on the next frame.
	/// </summary>
	IEnumerator DampingVolume() {
		float time = 0;
		float startvalue = AudioManager.instance.musicVolume;
		while(time < 1.5f) {
			yield return null;
			time += Time.deltaTime;
			AudioManager.instance.musicVolume = Mathf.Lerp(startvalue, 0, time / 1.5f);
		}
	}

	/// <summary>
	/// Handles a batch of enemies that died together. Every reward counts toward money, but only
	/// non-static enemies not tagged "Lock" count as kills. Two or more counted kills make a combo:
	/// combo money is added once and both combo counters rise. Example: three enemies with one
	/// static give count 2, which is a combo.
	/// </summary>
	protected override void OnEnemyDie(CONEnemyControllerBase[] enemy) {
		float coins = 0;
		int count = 0;

		for(int i = 0; i < enemy.Length; i++) {
			coins += enemy[i].Reward;

			if(!(enemy[i] as CONEnemyStatic) && enemy[i].gameObject.tag != "Lock") {
				kills++;
				LogicHUDController.Instance.SetKills(kills);
				if(ConfigLoader.TaskRelations.Task(taskId).task == MANTaskManager.eTypeTask.KillEnemies || ConfigLoader.TaskRelations.Task(taskId).task == MANTaskManager.eTypeTask.KillEnemiesByTime) {
					LogicHUDController.Instance.SetCountKilsEnemy(kills);
				}
				ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.KillEnemis).MyValues++;
				count++;

				_taskManager.killedEnemies++;
			}
			// Each enemy in the batch, counted or not, is removed from the player manager's wish
			// list.
			_playerManager.RemoveEnemyFromWishList(enemy[i].transform);
		}

		if(count > 1) {
			moneyComboKill += (int)ConfigLoader.FinishCoef.rewardForComboKill;
		}

		moneyEarned += coins;

		if(count > 1) {
			comboKills++;
			comboKillsCounter++;
			ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.KomboKills).MyValues++;
			LogicHUDController.Instance.ComboKillsVisibleEffect(count);
			CheckForNitro();
		}
	}

	/// <summary>
	/// Only shows the button; it is hidden again when the Nitro event fires.
	/// </summary>
	void CheckForNitro() {
		if(comboKillsCounter > 0 || _nitro) {
			LogicHUDController.Instance.ShowNitroButton(true);
		}
	}

	/// <summary>
	/// Spawns the companion car inactive, with the car and upgrade ids from the task config. It is
	/// placed at an ELLETECCompanionActivator in the scene (its transform plus its position), or
	/// else STARTDISTANCE behind the start point and DISTANCETOSUPP forward. The same controller is
	/// passed twice to RegisterSupport.
	/// </summary>
	void CreateCompanion() {
		int carID = 0;
		int damageID = 0;
		int armorID = 0;
		int fuelID = 0;
		int speedID = 0;
		SCRTasksRelations.TaskItem task = ConfigLoader.TaskRelations.Task(taskId);
		carID = task.carCompanion;
		damageID = task.damageCompanion;
		armorID = task.armorCompanion;
		fuelID = task.fuelCompanion;
		speedID = task.speedCompanion;
		GameObject car = Resources.Load(ConfigLoader.CarUpgrade.Cars[carID].CarPath) as GameObject;
		car = Instantiate(car);
		car.SetActive(false);
		var act = FindObjectOfType<ELLETECCompanionActivator>();
		if(act == null) {
			car.transform.position = _startPoint.position + Vector3.forward * DISTANCETOSUPP - Vector3.right * STARTDISTANCE;
		} else {
			car.transform.position = act.transform.position + act.position;
		}
		LogicHUDController.Instance.RegisterSupport(car.GetComponent<CONPlayerControlls>(), car.GetComponent<CONPlayerControlls>());
		_enemyManager.AddCompanion(car.GetComponent<CONPlayerControlls>());
		_playerManager.CreateCompanion(car, carID, damageID, armorID, speedID, fuelID);
		LogicHUDController.Instance.EnableAllyProgreesBar();
		StartCoroutine(PositionArenaCar());
	}

	void CreateSupportCar() {
		GameObject spp = Instantiate(ConfigLoader.TaskRelations.Task(taskId).carSupp);
		// Grounded 20 units ahead of the player on x and DISTANCETOSUPP along forward. It is then
		// linked to the player, both managers and the HUD friend health bar.
		Helpers.SetOnGround(spp.transform, _player.transform.position + Vector3.forward * DISTANCETOSUPP + Vector3.right * 20);

		CONSupportController sppControll = spp.GetComponent<CONSupportController>();
		sppControll.player = playerControlls;

		_playerManager.support = sppControll;
		_enemyManager.AddSupport(sppControll);

		LogicHUDController.Instance.RegisterSupport(sppControll);
		LogicHUDController.Instance.HUD.friendHp.Init(sppControll.GetComponent<CONDamageActor>());
		LogicHUDController.Instance.HUD.friendHp.Active = true;
		LogicHUDController.Instance.HUD.friendHp.IsSupport = true;
		LogicHUDController.Instance.EnableAllyProgreesBar();
		StartCoroutine(HPSupport());
	}

	/// <summary>
	/// Loops without end, once per frame. Progress is the support's x distance past the start
	/// (floored at 0) divided by the track length. Example: start 0, finish 200, support at 50
	/// gives 0.25.
	/// </summary>
	IEnumerator HPSupport() {
		while(true) {

			Vector3 pos = _playerManager.support.transform.position;
			float dist = Mathf.Clamp(pos.x - _startPoint.position.x, 0, float.PositiveInfinity);
			LogicHUDController.Instance.SetAllyProgressBar(dist / (_finishPoint.transform.position.x - _startPoint.transform.position.x));
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Same progress formula as HPSupport, applied to the companion car.
	/// </summary>
	IEnumerator PositionArenaCar() {
		while(true) {
			Vector3 pos = _playerManager.companionControlls.transform.position;
			float dist = Mathf.Clamp(pos.x - _startPoint.position.x, 0, float.PositiveInfinity);
			LogicHUDController.Instance.SetAllyProgressBar(dist / (_finishPoint.transform.position.x - _startPoint.transform.position.x));
			yield return new WaitForEndOfFrame();
		}
	}

	protected override void SetCameraAndPlayer() {
		Starting();
	}

	/// <summary>
	/// Hides the HUD and snaps the camera to the spawn point before pulling the car STARTDISTANCE
	/// back, so the camera begins ahead of the car. The car drives itself during the intro.
	/// </summary>
	void Starting() {
		LogicHUDController.Instance.SetCanvasAlpha(0);
		_cameraControlls.SnapToPosition(_player.transform);
		_player.transform.position -= Vector3.right * STARTDISTANCE;
		Helpers.SetOnGround(_player.transform, _player.transform.position);
		playerControlls.autoAccelerating = true;
		StartCoroutine(SetCamera());
	}

	IEnumerator SetCamera() {
		// The camera moves right at 3 units per second until it is no more than OffsetX ahead of
		// the car. The car keeps accelerating meanwhile, and only then are control, camera follow
		// and spawning handed over.
		while(_player.transform.position.x - _cameraControlls.transform.position.x < -_cameraControlls.OffsetX) {
			_cameraControlls.transform.position += Vector3.right * 3 * Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		playerControlls.autoAccelerating = false;
		_cameraControlls.Target = _player.transform;
		LogicHUDController.Instance.EnableSpawn();
		OnStart();
	}

	public void EnemyDirectionTrigger(Rigidbody col, bool on) {
		// Ignored while managerEnabled is false.
		if(!managerEnabled)
			return;
		_enemyManager.SetToPlayerDirection(col.gameObject, on);
	}

	protected override void OnCompanionDead() {
		OnPlayerFail(MANTaskManager.eTypeOver.Support);
	}

	public override void OnPlayerFail(MANTaskManager.eTypeOver type) {
		// A failure is reported only when the player is not using a revive, so losses during a
		// revive are dropped.
		if(!playerControlls.playerUseRevive)
			_taskManager.OnPlayerDead(type);
	}

	public override void OnDeathMatchBegin(List<DeathZoneCars> cars, float needTime, Animator anim, string needKey) {
		// Forwards the death-match settings; UpdateBase then updates the death manager each frame.
		_deathManager.Init(cars, needTime, anim, needKey);
	}
}
