/*
 * Drives the end-of-race result screen. Init fills the timer, kill and mission labels, picks the
 * result panel, colors failed conditions red and starts coroutines that poll GlobalAnimator each
 * frame until named states are reached before revealing mini chests, the reward box or the lose
 * button. InitFinishStatistik writes the per-category rewards and adds their sum to _countEarned,
 * which the reward box raises further through OnMoneyBox. When the box reports completion,
 * ShowX2Money counts the Money text up to double that total. The reward box is created on first
 * access of finishBoxReward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using SmartLocalization.Editor;

public class FinishWindow : MonoBehaviour
{
	/// <summary>
	/// These names must match Animator state names exactly; a coroutine waiting on a name the
	/// controller never enters keeps polling.
	/// </summary>
	[Header("Keys Animator State")]
	[SerializeField]
	private string ShowButtonLose;
	[SerializeField]
	private string ShowButtonWin;
	[SerializeField]
	private string StartOpenBox;
	[SerializeField]
	private string StartOpenMiniChest;

	[Header("Texts")]
	public Text Timer;
	public Text Money;
	public Text ComboKills;
	public Text EnemyKills;
	public Text RocketsLeft;
	public Text HealthLeft;
	public Text FuelLeft;

	[Space]
	public Text EnemiesKillsReward;
	public Text ComboKillsReward;
	public Text RocketsLeftReward;
	public Text HealthLeftReward;
	public Text FuelLeftReward;
	public Text RewardBoxText;
	[Space]
	public Text NumberMissionWin;
	public Text MissionNameWin;
	public Text NumberMissionLose;
	public Text MissionNameLose;
	public Text TextCountFuelRestart;
	[Space]
	public GameObject fuelPriceGO;
	public GameObject[] rewardGo;


	[Header("Animator")]
	public Animator GlobalAnimator;
	[SerializeField]
	private Animator _doubleAnimator;
	public Animator[] miniChestOpen;


	[Header("Others")]
	public float WaitChestTime;
	public ListText.RecordStruct RecordObject;
	public LocalizedText keyLocalizionNumberMission;
	private RewardWinBox _finishBoxReward;
	[SerializeField]
	private Button TutorialButton;
	private bool _doubleMoney;
	/// <summary>
	/// Running money total: InitFinishStatistik and box money add to it, and ShowX2Money animates
	/// it to twice its value.
	/// </summary>
	private int _countEarned;

	[Header("Color")]
	[SerializeField]
	private Color DefautColorText = Color.clear;
	[SerializeField]
	private Color ColorNotFuel = Color.clear;

	/// <summary>
	/// One result panel per game-over type; img is optional and, when set, receives the task
	/// giver's avatar.
	/// </summary>
	[Serializable]
	public struct ResultStruct
	{
		public GameObject resultgo;
		public Image img;
		public MANTaskManager.eTypeOver type;
	}
	public List<ResultStruct> results = new List<ResultStruct>();

	/// <summary>
	/// On first access loads the "CanvasFinishRewardUPD" prefab, instantiates it under the HUD's
	/// ParentBox, gives its Canvas the HUD camera and hooks OnMoneyBox; later accesses return the
	/// cached instance, so that hook is added once.
	/// </summary>
	public RewardWinBox finishBoxReward
	{
		get
		{
			if (_finishBoxReward == null)
			{
				GameObject gameObjectBox = Resources.Load("CanvasFinishRewardUPD") as GameObject;
				gameObjectBox = Instantiate(gameObjectBox,LogicHUDController.Instance.HUD.ParentBox.transform);
				Canvas canvasGameObject = gameObjectBox.GetComponent<Canvas>();
				canvasGameObject.worldCamera = LogicHUDController.Instance.HUD.HudCamera;
				_finishBoxReward = gameObjectBox.GetComponent<RewardWinBox>();
				_finishBoxReward.OnMoneyBox += OnAddBoxMoney;
			}
			return _finishBoxReward;
		}
	}

	private void OnAddBoxMoney(int money)
	{
		_countEarned += money;
	}

	public void Init
	(
		float countKills,
		float countMoney,
		float timeGame,
		bool isWin = false,
		int countComboKills = 0,
		MANTaskManager.eTypeOver type = MANTaskManager.eTypeOver.Dead,
		int countEnamy = 0,
		bool doubleMoney = true
	)
	{
		_doubleMoney = doubleMoney;
		    ProgressCokies.Levels.LevelsItem save = ProgressCokies.levels.GetLevelByID(MANBaseManager.taskId);

		// The cast applies before division: timeGame 125.7 becomes 125, giving 2 minutes 5 seconds
		// and the text "02:05".
		int minutes = (int)timeGame / 60;
		int seconds = (int)timeGame % 60;
		Timer.text = string.Format("{0:D2}:{1:D2}", minutes, seconds);
		EnemyKills.text = string.Format("{0}/{1}", countKills, countEnamy);
		ComboKills.text = string.Format("{0}", countComboKills);

		SCRTasksRelations.TaskItem itask = ConfigLoader.TaskRelations.Task(MANBaseManager.taskId);

		// A loss that still ended at Finish shows the Dead panel without an avatar; otherwise the
		// panel matching type is shown and gets the task giver's avatar.
		if (isWin == false && type == MANTaskManager.eTypeOver.Finish)
		{ 
			for (int i = 0; i < results.Count; i++)
			{
				results[i].resultgo.SetActive(results[i].type == MANTaskManager.eTypeOver.Dead);
			}
		}
		else
		{
			for (int i = 0; i < results.Count; i++)
			{
				results[i].resultgo.SetActive(results[i].type == type);
				if (results[i].type == type)
				{
					if (results[i].img != null)
					{
						results[i].img.sprite = ConfigLoader.AvatarsMap.ArrAvatars[itask.taskGiver].TextureGunter.ToSprite();
					}
				}

			}
		}

		string nameMission = MANLocalizationManager.Instance.GetWord(itask.realNameMission);
		string nameMap = itask.indexMapNumber;
		string numberMission = MANLocalizationManager.Instance.GetWord(keyLocalizionNumberMission.localizedKey);
			MissionNameLose.text = MissionNameWin.text = nameMission ;
		// Every "*" in the localized mission-number text is replaced by the task's indexMapNumber,
		// and both win and lose labels get the same result.
		NumberMissionLose.text = NumberMissionWin.text = numberMission.Replace("*", nameMap.ToString());

		SetTextColorFuelRestart();
		SetColorCondition(countKills, isWin, type);
		// The mini chest sequence starts for wins and losses alike.
		StartCoroutine(WaitChestBox(save));
		if (isWin)
		{
			bool WatchFinish = itask.finalBoss;
			if (isWin)
			{
				// On a win in a final-boss task the WatchFinishAnimation flag is set in saved
				// progress, only when it is still false.
				if (WatchFinish && !ProgressCokies.progressGame.WatchFinishAnimation)
				{
						ProgressCokies.progressGame.WatchFinishAnimation = true;
				}
			}


			StartCoroutine(StartWinAnimation());
			StartCoroutine(ShowRewardBox());
		}
		else
		{
			StartCoroutine(StartWinAnimation(false));
			GlobalAnimator.SetTrigger("LoseRace");
			StartCoroutine(ShowLoseFinishButton());		
		}
		// Accessing finishBoxReward here creates the box if it does not exist yet, even after a
		// loss.
		finishBoxReward.OnCompleteReward += ShowX2Money;
	}


	/// <summary>
	/// With doubling allowed, enables _doubleAnimator and, after a 0.25 s pause, counts Money over
	/// 1 s from _countEarned to twice it, e.g. 150 to 300.
	/// </summary>
	void ShowX2Money()
	{
		if (_doubleMoney)
		{
			_doubleAnimator.enabled = true;
			StartCoroutine(SetMoney(Money, _countEarned, _countEarned*2, Vector3.one, 1f, 0.25f));
		}
	}

	/// <summary>
	/// The trigger fires only after two frames have ended; on a loss no trigger is set here and the
	/// finish sound is played with false instead.
	/// </summary>
	IEnumerator StartWinAnimation(bool win = true)
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		if (win)
			GlobalAnimator.SetTrigger("WinRace");
		else
			MusicManager.SetSoundFinish(false);
	}

	/// <summary>
	/// The total shown in Money is the sum of all rewards, e.g. 100 + 20 + 10 + 5 + 15 = 150, and
	/// the same sum is added to _countEarned.
	/// </summary>
	public void InitFinishStatistik
	(
		int countMoney, 
		int countleftRocket, 
		int countleftHealth,
		int countleftFuel, 
		int rewardRocket, 
		int rewardHealth, 
		int rewardFuel,
		int rewardCombo
	)
	{
		RocketsLeft.text = string.Format("{0}", countleftRocket);
		// Health and fuel are shown as percentages, e.g. 40 gives "40%".
		HealthLeft.text = string.Format("{0}%", countleftHealth);
		FuelLeft.text = string.Format("{0}%", countleftFuel);
		EnemiesKillsReward.text = string.Format("{0}", countMoney);
		ComboKillsReward.text = string.Format("{0}", rewardCombo);
		RocketsLeftReward.text = string.Format("{0}", rewardRocket);
		HealthLeftReward.text = string.Format("{0}", rewardHealth);
		FuelLeftReward.text = string.Format("{0}", rewardFuel);
		Money.text = string.Format("{0}", countMoney + rewardFuel + rewardHealth + rewardRocket + rewardCombo);
		_countEarned += countMoney + rewardFuel + rewardHealth + rewardRocket + rewardCombo;
	}

	/// <summary>
	/// Hides every reward image, then shows the one for a known type; rewardGo needs at least six
	/// entries, and an unknown type leaves all hidden.
	/// </summary>
	public void SetImageRewardBox(string type)
	{
		for (int i = 0; i < rewardGo.Length; i++)
		{
			rewardGo[i].SetActive(false);
		}

		switch (type)
		{
			case "Money":
				rewardGo[0].SetActive(true);
				break;
			case "BluePrintArmor":
				rewardGo[1].SetActive(true);
				break;
			case "BluePrintFuel":
				rewardGo[2].SetActive(true);
				break;
			case "BluePrintDamage":
				rewardGo[3].SetActive(true);
				break;
			case "BluePrintEngine":
				rewardGo[4].SetActive(true);
				break;
			case "Prem":
				rewardGo[5].SetActive(true);
				break;
		}
	}

	IEnumerator ShowRewardBox()
	{
		// Polls layer 0 once per frame until the Animator enters StartOpenBox, then activates the
		// box.
		while (!GlobalAnimator.GetCurrentAnimatorStateInfo(0).IsName(StartOpenBox))
			yield return new WaitForEndOfFrame();

		finishBoxReward.gameObject.SetActive(true);
	}

	/// <summary>
	/// On a loss the money doubling runs once the lose-button state is reached, together with
	/// enabling the finish button.
	/// </summary>
	IEnumerator ShowLoseFinishButton()
	{
		while (!GlobalAnimator.GetCurrentAnimatorStateInfo(0).IsName(ShowButtonLose))
			yield return new WaitForEndOfFrame();

		ShowX2Money();
		LogicHUDController.Instance.ActiveFinishButton(true);
	}

	/// <summary>
	/// Same polling as the lose path, but only enables the finish button.
	/// </summary>
	IEnumerator ShowWinFinishButton()
	{
		while (!GlobalAnimator.GetCurrentAnimatorStateInfo(0).IsName(ShowButtonWin))
			yield return new WaitForEndOfFrame();

		LogicHUDController.Instance.ActiveFinishButton(true);
	}

	/// <summary>
	/// After the mini chest state is reached, waits WaitChestTime before each chest and shows and
	/// enables it only when its index is below rewardBluePrint: with 2 blueprints and 3 chests,
	/// chests 0 and 1 appear and chest 2 stays hidden.
	/// </summary>
	IEnumerator WaitChestBox(ProgressCokies.Levels.LevelsItem save)
	{
		while (!GlobalAnimator.GetCurrentAnimatorStateInfo(0).IsName (StartOpenMiniChest))
			yield return new WaitForEndOfFrame ();

        float time = 0;
		for (int i = 0; i < miniChestOpen.Length; i++)
		{
			time = 0f;
			while (time < WaitChestTime)
			{
				// Unscaled time keeps the wait running when Time.timeScale is 0.
				time += Time.unscaledDeltaTime;
				yield return new WaitForEndOfFrame();
			}
            miniChestOpen[i].gameObject.SetActive(save.rewardBluePrint > i);
				miniChestOpen[i].enabled = save.rewardBluePrint > i;
		}
	}


  /// <summary>
  /// Updates the saved level records and turns on the marker for each one beaten. A time of 0
  /// counts as no time record, and the first winning time is stored without a marker. A faster win
  /// replaces it and shows the marker; losses never touch the time record.
  /// </summary>
  private void ShowRecord(ProgressCokies.Levels.LevelsItem save, int countKill, float time, int combokills, bool isWin)
	{
		if (save.RecordTime == 0 && isWin != false)
		{
			save.RecordTime = time;
		}
		else if(save.RecordTime > time)
		{
			if (isWin == true)
			{
				save.RecordTime = time;
				RecordObject.TimeRecord.gameObject.SetActive(true);
			}
		}

		// A positive kill count above the saved value is stored and marked.
		if (save.RecordKill < countKill && countKill != 0)
		{
			save.RecordKill = countKill;
			RecordObject.KillRecord.gameObject.SetActive(true);
		}

		// Reached only when countKill is 0 or less, since any positive count already beat -1
		// above; the sentinel then becomes that count without a marker.
		if (save.RecordKill == -1)
			save.RecordKill = countKill;

		// -1 means no combo record: the first combo is stored and marked only if nonzero, and
		// later a higher combo replaces it and is marked.
		if (save.RecordCombo == -1)
		{
			save.RecordCombo = combokills;
			if (combokills != 0)
			{

				RecordObject.ComboRecord.gameObject.SetActive(true);
			}
		}
 		else if (save.RecordCombo < combokills)
		{
			save.RecordCombo = combokills;
			RecordObject.ComboRecord.gameObject.SetActive(true);										
		}
	}

	/// <summary>
	/// Applies only to kill and time tasks. On a loss the kills text turns red when kills fall
	/// short of needValue (7 of 10 turns red), and for timed tasks the timer turns red when the run
	/// ended at Finish.
	/// </summary>
	public void SetColorCondition(float countKills, bool isWin, MANTaskManager.eTypeOver type)
	{
		SCRTasksRelations.TaskItem itask = ConfigLoader.TaskRelations.Task(MANBaseManager.taskId);
		if (itask.task != MANTaskManager.eTypeTask.KillEnemies && itask.task != MANTaskManager.eTypeTask.KillEnemiesByTime && itask.task != MANTaskManager.eTypeTask.Time)
			return;

		if (itask.task == MANTaskManager.eTypeTask.KillEnemies || itask.task == MANTaskManager.eTypeTask.KillEnemiesByTime)
		{
				if (!isWin && countKills < itask.needValue)
					EnemyKills.color = Color.red;
		}


		if (itask.task == MANTaskManager.eTypeTask.Time || itask.task == MANTaskManager.eTypeTask.KillEnemiesByTime)
		{
			if (!isWin && type == MANTaskManager.eTypeOver.Finish)
				Timer.color = Color.red;
		}
	} 

	public void SetTextColorFuelRestart()
	{
		// The car's fuel cost may be replaced through ref by a fixed price for the task type.
		int price = DPGameConfig.GetNeedFuel(ProgressCokies.progressGame.choosenCar);
		SCRTasksRelations.TaskItem itask = ConfigLoader.TaskRelations.Task(MANBaseManager.taskId);
		MANGameManager.IsStaticPriceFuel(itask.task, ref price);

		TextCountFuelRestart.text = string.Format("-{0}", price);


		// Tasks that need no fuel hide the price; otherwise the text uses the default color when
		// fuel is enough or infinite, and ColorNotFuel when it is short.
		bool isNeedFuel = MANGameManager.IsNeedFuel(itask.task);
		if (!isNeedFuel)
		{
			fuelPriceGO.SetActive(false);
		}
		else if ((ProgressCokies.progressGame.CountFuel >= price) || ProgressCokies.progressGame.InfinityFuel)
			TextCountFuelRestart.color = DefautColorText;
		else
			TextCountFuelRestart.color = ColorNotFuel;
	}


	/// <summary>
	/// Waits waitPause unscaled seconds, applies scale, interpolates an integer from start to
	/// nextValue over timePlay and restores the original scale at the end.
	/// </summary>
	public IEnumerator SetMoney(Text text, int start, int nextValue, Vector3 scale, float timePlay = 1f, float waitPause = 0f)
	{
		

		float currectTime = 0;
		while (currectTime < waitPause)
		{
			currectTime += Time.unscaledDeltaTime;
			yield return new WaitForEndOfFrame();
		}
		currectTime = 0;        
		float TimePlay = timePlay;
		Vector3 startscale = text.transform.localScale;
		text.transform.localScale = scale;
		int lastcoint = start;
		int currectMonney = start;
		float laststartSound = 0;
		while (currectTime < TimePlay)
		{
			currectTime += Time.unscaledDeltaTime;
			// Counts down the gap between coin sounds, so a sound plays at most once every 0.07 s
			// however often the number changes.
			laststartSound = Mathf.Clamp(laststartSound - Time.unscaledDeltaTime, 0, 1f);
			// The last iteration has a time ratio of at least 1, and Mathf.Lerp clamps it, so the
			// final text is nextValue; with 150 to 300 over 1 s the text reads 225 at 0.5 s.
			currectMonney = (int)Mathf.Lerp((float)start, (float)nextValue, (float)currectTime / TimePlay);
			if (lastcoint != currectMonney)
			{
				text.text = currectMonney.ToString();
				if (laststartSound == 0)
				{
					MusicManager.AddSoundCoins();
					laststartSound = 0.07f;
				}
				lastcoint = currectMonney;

			}
			yield return new WaitForEndOfFrame();
		}
		text.transform.localScale = startscale;
	}
}
