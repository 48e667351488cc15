/*
 * Runs the end-of-level statistics screen. SetVisibleStatisticWindow first plays the final-boss
 * end window or the win window, then reveals the time, kills, combo and money rows in turn. Before
 * each next row it waits for that row's animator state length, updates the level's stored records
 * and shows record badges. The skip button sets isSkip, which cuts the waits short and writes
 * money at once instead of counting it up through SetMoney. SetLayoutRecords, SetColorCondition
 * and SetTextColorFuelRestart are separate calls that show the record area, mark failed values red
 * and color the fuel restart text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable 0168

public class ListText : MonoBehaviour
{
	[System.Serializable]
	public struct RecordStruct
	{
		public GameObject TimeRecord;
		public GameObject KillRecord;
		public GameObject ComboRecord;
	}

	[System.Serializable]
	public struct AnimatorStruct
	{
		public Animator TimeAnimator;
		public Animator KillAnimator;
		public Animator ComboAnimator;
		public Animator MoneyAnimator;
	}

	[Header("Text")]
	public List<Text> ResultTextWin = new List<Text>();
	public Text MoneyPole;
	public Text KillsPole;
	public Text TimeGame;
	public Text ComboKills;
	[SerializeField]
	private Text TextCountFuelRestart;

	[Header("GameObject")]
	[SerializeField]
	private GameObject FinishEndGame;
	[SerializeField]
	public GameObject ParentWinReward;
	public List<GameObject> ImageWinReward = new List<GameObject>();
	public GameObject WinWindow;
	public GameObject stats_txt;
	public GameObject stats_value;
	public GameObject restart_btn;
	public GameObject reward_pic;

	[Header("Other")]
	public RecordStruct ObjectRecord;
	public Button btnSkipStatistic;
	public AnimatorStruct AnimationValue;
	private bool isTime;
	private bool isSkip;
	/// <summary>
	/// Static flag. It is set true only after the final-boss end animation has played in
	/// SetVisibleStatisticWindow.
	/// </summary>
	public static bool EndGame;

	[Header("Color")]
	[SerializeField]
	private Color DefautColorText = Color.clear;
	[SerializeField]
	private Color ColorNotFuel = Color.clear;

	[Header("Numeric")]
	public float TimeSleepFinich = 500.0f;
	/// <summary>
	/// Count-up duration in PlayTextAnimation; each SetMoney call overwrites it with its own
	/// timePlay.
	/// </summary>
	public float TimePlay = 1.0f;
	public float SoundTimeTick = 0.15f;
	//RecordTime
	public void SetLayoutRecords(float timeGame, float countKills, int countComboKills = 0, int countEnamy = 0, MANTaskManager.eTypeOver type = MANTaskManager.eTypeOver.Dead)
	{
		var task = ProgressCokies.levels.GetLevelByID(MANBaseManager.taskId);
		// A record is new if the time beats a stored nonzero time, or the kills or combo exceed
		// the stored values; zero kills or combo never count. For example, a stored time of 90 and
		// timeGame 75 is a new record.
		bool isNewRecord = (task.RecordTime != 0.0f && task.RecordTime > timeGame) ||
						  (task.RecordKill < countKills && countKills != 0) ||
						  (countComboKills != 0 && task.RecordCombo < countComboKills) ? true : false;

		// Only TimeRecord's parent is shown here; the individual badges are turned on in
		// SetVisibleStatisticWindow.
		if (isNewRecord)
			ObjectRecord.TimeRecord.transform.parent.gameObject.SetActive(true);

	}

	private void Start()
	{
		btnSkipStatistic.onClick.AddListener(() => { isSkip = true; });
	}

	public void SetColorCondition(float countKills, bool isWin, MANTaskManager.eTypeOver type)
	{
		var taskItem = ConfigLoader.TaskRelations.Task(MANBaseManager.taskId);
		// Only kill and time tasks get coloring; other task types return unchanged.
		if (taskItem.task != MANTaskManager.eTypeTask.KillEnemies &&
			taskItem.task != MANTaskManager.eTypeTask.KillEnemiesByTime &&
			taskItem.task != MANTaskManager.eTypeTask.Time)
			return;
		// On a loss, kills turn red when below needValue, for example 8 kills with 10 needed.
		if (taskItem.task == MANTaskManager.eTypeTask.KillEnemies ||
			taskItem.task == MANTaskManager.eTypeTask.KillEnemiesByTime)
			if (!isWin)
				if (countKills < taskItem.needValue)
				{
					KillsPole.color = Color.red;
				}
		// On a loss, the time turns red only when the game ended with InNeedTime.
		if (taskItem.task == MANTaskManager.eTypeTask.Time ||
			taskItem.task == MANTaskManager.eTypeTask.KillEnemiesByTime)
			if (!isWin)
				if (type == MANTaskManager.eTypeOver.InNeedTime)
				{
					TimeGame.color = Color.red;
				}
	}


	public IEnumerator SetVisibleStatisticWindow(float countKills, float countMoney, float timeGame, bool isWin = false, int countComboKills = 0, MANTaskManager.eTypeOver type = MANTaskManager.eTypeOver.Dead, int countEnamy = 0)
	{
		// Resets the shared flags so a previous run's skip does not carry over.
		EndGame = false;
		isSkip = false;
		btnSkipStatistic.gameObject.SetActive(true);
        MusicManager.SetSoundFinish(isWin);
		float leangthAnim = 0.0f;
		bool isFinalBoss = ConfigLoader.TaskRelations.Task(MANBaseManager.taskId).finalBoss;
		var task = ProgressCokies.levels.GetLevelByID(MANBaseManager.taskId);
		// The final-boss animation plays once per saved progress; the flag is stored before it
		// plays.
		if (isWin && isFinalBoss && !ProgressCokies.progressGame.WatchFinishAnimation)
		{
			ProgressCokies.progressGame.WatchFinishAnimation = true;
			DisableBossWinElement();
			yield return StartCoroutine(SetPlayEndWindowAnimation(FinishEndGame.GetComponent<Animator>()));
			EndGame = true;
		}
		else
			if (isWin)
		{
			EndGame = false;
			var an = WinWindow.GetComponent<Animator>();
			leangthAnim = an.GetNextAnimatorStateInfo(0).length;
			yield return StartCoroutine(SetPlayFinishWindowAnimation(an));
		}

		float currectTime = 0.0f;
		float maxTime = 1.0f;
		// Pause of one unscaled second. A skip fills the timer, so the pause ends on the next
		// frame.
		while (currectTime < maxTime)
		{
			if (isSkip)
			{
				currectTime = maxTime;
			}
			currectTime += Time.unscaledDeltaTime;
			yield return new WaitForEndOfFrame();
		}
		if (!isSkip)
		{
			// When skipping, the row animators stay off, but the labels and values still appear.
			AnimationValue.TimeAnimator.gameObject.SetActive(true);
		}
		stats_txt.transform.GetChild(0).gameObject.SetActive(true);

		var animatorState = AnimationValue.TimeAnimator.GetCurrentAnimatorStateInfo(0);
		float time = animatorState.length;
		float currentTime = 0f;
		// For example, 125.7 seconds gives min 2 and sec 5, shown as "02:05".
		int min = (int)timeGame / 60;
		int sec = (int)timeGame % 60;
		TimeGame.text = string.Format("{0:D2}:{1:D2}", min, sec);
		TimeGame.gameObject.SetActive(true);
		while (currentTime < time && !isSkip)
		{
			currentTime += Time.unscaledDeltaTime;
			yield return new WaitForEndOfFrame();
		}
		// RecordTime 0 means no time is stored yet. The first win stores its time without a badge;
		// later wins show the badge only when faster.
		if (task.RecordTime == 0.0f && isWin != false)
		  task.RecordTime = timeGame;
		else
           if (task.RecordTime > timeGame && isWin)
		{
			task.RecordTime = timeGame;
			ObjectRecord.TimeRecord.gameObject.SetActive(true);
		}
		AnimationValue.TimeAnimator.gameObject.SetActive(false);
		if (!isSkip)
		{
			AnimationValue.KillAnimator.gameObject.SetActive(true);
		}
		stats_txt.transform.GetChild(1).gameObject.SetActive(true);
		KillsPole.gameObject.SetActive(true);

		KillsPole.text = string.Format("{0}/{1}", countKills, countEnamy);

		time = AnimationValue.KillAnimator.GetCurrentAnimatorStateInfo(0).length;

		currentTime = 0f;
		while (currentTime < time && !isSkip)
		{
			currentTime += Time.unscaledDeltaTime;
			yield return new WaitForEndOfFrame();
		}

		AnimationValue.KillAnimator.gameObject.SetActive(false);
		if (task.RecordKill < countKills && countKills != 0)
		{
			task.RecordKill = (int)countKills;
			ObjectRecord.KillRecord.gameObject.SetActive(true);
		}

		// -1 means no kill record yet. With 0 kills the check above fails, so 0 is stored here.
		if (task.RecordKill == -1)
			task.RecordKill = (int)countKills;

		if (!isSkip)
		{
			AnimationValue.ComboAnimator.gameObject.SetActive(true);
		}
		stats_txt.transform.GetChild(2).gameObject.SetActive(true);
		time = AnimationValue.ComboAnimator.GetCurrentAnimatorStateInfo(0).length;

		ComboKills.gameObject.SetActive(true);
		ComboKills.text = string.Format("{0}", countComboKills);

		currentTime = 0.0f;
		while (currentTime < time && !isSkip)
		{
			currentTime += Time.unscaledDeltaTime;
			yield return new WaitForEndOfFrame();
		}
		AnimationValue.ComboAnimator.gameObject.SetActive(false);
		// -1 means no combo record yet. The first value is stored, and the badge is shown only if
		// that value is nonzero.
		if (task.RecordCombo == -1)
		{
			task.RecordCombo = countComboKills;
			if (countComboKills != 0)
				ObjectRecord.ComboRecord.gameObject.SetActive(true);
		}
		else
			if (task.RecordCombo < countComboKills)
		{
			task.RecordCombo = countComboKills;
			ObjectRecord.ComboRecord.gameObject.SetActive(true);
		}


		if (!isSkip)
		{
			AnimationValue.MoneyAnimator.gameObject.SetActive(true);
		}
		stats_txt.transform.GetChild(3).gameObject.SetActive(true);

		MoneyPole.gameObject.SetActive(true);
		if (!isSkip)
		{
			// Counts the money up from 0 over one second; when skipped, the final value is written
			// directly.
			yield return StartCoroutine(SetMoney(MoneyPole, 0, (int)countMoney, Vector3.one, 1f));
		}
		else
		{
			MoneyPole.text = string.Format("{0}", countMoney);
		}

		AnimationValue.MoneyAnimator.gameObject.SetActive(false);
		// Clears skip and hides its button so the next run starts fresh.
		isSkip = false;
		btnSkipStatistic.gameObject.SetActive(false);
	}


	void DisableBossWinElement()
	{
		restart_btn.gameObject.SetActive(false);
	}

	/// <summary>
	/// Counts a Text from start to nextValue over timePlay unscaled seconds, with scale applied
	/// during the count. The original scale is restored afterwards, and the coin sound plays at
	/// most once every 0.07 seconds.
	/// </summary>
	public IEnumerator SetMoney(Text text, int start, int nextValue, Vector3 scale, float timePlay = 1.0f)
	{
		float currectTime = 0.0f;
		TimePlay = timePlay;
		var startscale = text.transform.localScale;
		text.transform.localScale = scale;
		int lastcoint = start;
		int currectMonney = start;
		float laststartSound = 0.0f;
		while (currectTime < TimePlay)
		{
			currectTime += Time.unscaledDeltaTime;
			laststartSound = Mathf.Clamp(laststartSound - Time.unscaledDeltaTime, 0.0f, 1.0f);
			// Mathf.Lerp clamps its factor, so the last frame lands on nextValue. For example, 0
			// to 100 halfway through one second shows 50; the cast truncates.
			currectMonney = (int)Mathf.Lerp(start, nextValue, currectTime / TimePlay);
			if (lastcoint != currectMonney)
			{
				text.text = string.Format("{0}", currectMonney);
				// laststartSound counts down toward 0 and is clamped there; a new coin sound
				// starts only once it reaches 0.
				if (laststartSound == 0.0f)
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

	public void SetTextColorFuelRestart()
	{
		// For rescue-friend tasks the text is set to "0". For other tasks the color depends on
		// whether at least 5 fuel remains.
		if (ConfigLoader.TaskRelations.Task(MANBaseManager.taskId).task != MANTaskManager.eTypeTask.RescueFriend)
            if (ProgressCokies.progressGame.CountFuel >= 5)
            {
                TextCountFuelRestart.color = DefautColorText;

            }
            else
            {
                TextCountFuelRestart.color = ColorNotFuel;
            }
        else
            TextCountFuelRestart.text = "0";
	}


	void DeactiveRewardInFinich()
	{
		for (int i = 0; i < ImageWinReward.Count; i++)
		{
			ImageWinReward[i].SetActive(false);
		}

	}

	
	/// <summary>
	/// Waits for the given animator's current state length in unscaled time.
	/// </summary>
	IEnumerator SetPlayFinishWindowAnimation(Animator an)
	{

		float currentTime = 0.0f;
		float time = an.GetCurrentAnimatorStateInfo(0).length;
		while (currentTime < time)
		{
			currentTime += Time.unscaledDeltaTime;
			yield return new WaitForEndOfFrame();
		}
	}


	/// <summary>
	/// Shows FinishEndGame and waits half a second in unscaled time.
	/// </summary>
	IEnumerator SetPlayEndWindowAnimation(Animator an)
	{
		FinishEndGame.SetActive(true);
		float currentTime = 0.0f;
		while (currentTime < 0.5f)
		{
			currentTime += Time.unscaledDeltaTime;
			yield return new WaitForEndOfFrame();
		}
	}


	IEnumerator SetStartPlay(Text text, float count, bool isTime, bool isEnd = false)
	{
		yield return StartCoroutine(PlayTextAnimation(text, count, isTime, isEnd));
	}

	/// <summary>
	/// Counts a number, or an mm:ss time, from 0 to count over TimePlay. A tick sound plays when
	/// the value changes and more than SoundTimeTick has passed since the last tick. A count of 0
	/// leaves the text untouched, and IsEnd adds the finish sound.
	/// </summary>
	IEnumerator PlayTextAnimation(Text text, float count, bool isTime, bool IsEnd = false)
	{
		bool endBlock = false;
		if (!isTime)
		{

			System.DateTime start = System.DateTime.Now;
			System.TimeSpan span = start.Subtract(System.DateTime.Now);

			float delta = 0.0f;
			int RealValue = 0;
			int lastValue = 0;
			float lastDelta = 0.0f;

			if (count != 0.0f)
			{
				while (delta < TimePlay)
				{
					delta += Time.unscaledDeltaTime;
					RealValue = (int)Mathf.Lerp(0.0f, count, delta / TimePlay);
					lastDelta += Time.unscaledDeltaTime;
					if (RealValue != lastValue && lastDelta > SoundTimeTick)
					{
						lastValue = RealValue;
						lastDelta = 0.0f;
						MusicManager.PlayChargesFinishStat();
					}
					text.text = RealValue.ToString();
					yield return new WaitForEndOfFrame();
				}
			}
		}
		else
		{
			float delta = 0.0f;
			float timeText = 0.0f;
			float count_ = count;
			float lastDelta = 0.0f;
			if (count != 0.0f)
			{
				int lastTime = 0;
				while (delta < TimePlay)
				{
					delta += Time.unscaledDeltaTime;
					lastDelta += Time.unscaledDeltaTime;

					timeText = Mathf.Lerp(0.0f, count, delta / TimePlay);
					if (lastTime != (int)timeText && lastDelta > SoundTimeTick)
					{
						lastTime = (int)timeText;
						lastDelta = 0.0f;
						MusicManager.PlayChargesFinishStat();
					}
					int min = (int)timeText / 60;
					int secT = (int)timeText % 60;

					text.text = string.Format("{0:D2}:{1:D2}", min, secT);
					yield return new WaitForEndOfFrame();
				}
			}
		}
		if (IsEnd)
		{
			MusicManager.SoundFinishStat();
		}
	}
}
