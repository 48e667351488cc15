/*
 * Runs an end-of-level reward screen where the player picks one of three boxes and receives a
 * reward taken from the current task's configuration. OnEnable loads the level record and task for
 * MANBaseManager.taskId, fills each box slot with an icon and amount, and starts Spawn, which
 * blocks clicks until the intro animations finish. A click goes through ClickHandlerReward:
 * GetRandsWins picks the winning reward and GetIndexBox maps it to a regular or substitute index
 * in res. AnimationPlay then shows that reward, and ClickHandlerAward grants it, bumps the level's
 * rewardBluePrint counter and hands off to Deactivate. The static IsClick flag and the ClickEnable
 * and isOneReward fields hold back further box or award clicks while one is being handled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RewardOnFinish : MonoBehaviour
{
	private void OnEnable()
	{
		if (this.NewAnimationMix != null)
		{
			this.NewAnimationGo = this.NewAnimationMix.gameObject;
		}
		// A taskId of -1 is turned into 0, so the level and task lookups below use entry 0 instead
		// of -1.
		if (MANBaseManager.taskId == -1)
		{
			MANBaseManager.taskId = 0;
		}
		Debug.Log("Man Id = " + MANBaseManager.taskId);
		ProgressCokies.levels.GetLevelByID(MANBaseManager.taskId);
		// save and mission must be set before StartImageRewardMix, which reads both of them.
		this.save = ProgressCokies.levels.GetLevelByID(MANBaseManager.taskId);
		this.mission = ConfigLoader.TaskRelations.Task(MANBaseManager.taskId);
		this.StartImageRewardMix();
		// The result window stays hidden until AnimationPlay turns it on after a box is chosen.
		this.ResultWindow.SetActive(false);
		this.BackReward.SetActive(true);
		base.StartCoroutine(this.Spawn());
	}

	/// <summary>
	/// Hides every child of every slot, then for each reward k shows one icon child plus child 1,
	/// the "+amount" text. For slots 0 to 2, a set BoxBluePrint flag on the level record swaps in a
	/// substitute reward. The substitute index is clamped to rewardSubstitute.Length - 1, so with
	/// two substitutes slot 2 uses substitute 1. Icon children are Money 3, Prem 4, Fuel 5 and the
	/// blueprint types 7 to 10. A type that matches no case leaves the slot blank. ListItemMission
	/// needs at least as many entries as rewards.
	/// </summary>
	private void StartImageRewardMix()
	{
		for (int i = 0; i < this.ListItemMission.Count; i++)
		{
			for (int j = 0; j < this.ListItemMission[i].transform.childCount; j++)
			{
				this.ListItemMission[i].transform.GetChild(j).gameObject.SetActive(false);
			}
		}
		for (int k = 0; k < this.mission.rewards.Length; k++)
		{
			string text = this.mission.rewards[k].TypeReward;
			int sum = 0;
			if (k == 0)
			{
				text = ((!this.save.BoxBluePrint.BoxOne) ? this.mission.rewards[k].TypeReward : this.mission.rewardSubstitute[Mathf.Clamp(k, 0, this.mission.rewardSubstitute.Length - 1)].TypeReward);
				sum = ((!this.save.BoxBluePrint.BoxOne) ? this.mission.rewards[k].Suma : this.mission.rewardSubstitute[Mathf.Clamp(k, 0, this.mission.rewardSubstitute.Length - 1)].Suma);
			}
			if (k == 1)
			{
				text = ((!this.save.BoxBluePrint.BoxTwo) ? this.mission.rewards[k].TypeReward : this.mission.rewardSubstitute[Mathf.Clamp(k, 0, this.mission.rewardSubstitute.Length - 1)].TypeReward);
				sum = ((!this.save.BoxBluePrint.BoxTwo) ? this.mission.rewards[k].Suma : this.mission.rewardSubstitute[Mathf.Clamp(k, 0, this.mission.rewardSubstitute.Length - 1)].Suma);
			}
			if (k == 2)
			{
				text = ((!this.save.BoxBluePrint.BoxThree) ? this.mission.rewards[k].TypeReward : this.mission.rewardSubstitute[Mathf.Clamp(k, 0, this.mission.rewardSubstitute.Length - 1)].TypeReward);
				sum = ((!this.save.BoxBluePrint.BoxThree) ? this.mission.rewards[k].Suma : this.mission.rewardSubstitute[Mathf.Clamp(k, 0, this.mission.rewardSubstitute.Length - 1)].Suma);
			}
			if (text != null)
			{
				switch (text)
				{
				case "Money":
					this.ListItemMission[k].transform.GetChild(3).gameObject.SetActive(true);
					this.ListItemMission[k].transform.GetChild(1).gameObject.SetActive(true);
					this.ListItemMission[k].transform.GetChild(1).GetComponent<Text>().text = "+" + sum.ToString();
					break;
				case "Prem":
					this.ListItemMission[k].transform.GetChild(4).gameObject.SetActive(true);
					this.ListItemMission[k].transform.GetChild(1).gameObject.SetActive(true);
					this.ListItemMission[k].transform.GetChild(1).GetComponent<Text>().text = "+" + sum.ToString();
					break;
				case "Fuel":
					this.ListItemMission[k].transform.GetChild(5).gameObject.SetActive(true);
					this.ListItemMission[k].transform.GetChild(1).gameObject.SetActive(true);
					this.ListItemMission[k].transform.GetChild(1).GetComponent<Text>().text = "+" + sum.ToString();
					break;
				case "BluePrintFuel":
					this.ListItemMission[k].transform.GetChild(7).gameObject.SetActive(true);
					this.ListItemMission[k].transform.GetChild(1).gameObject.SetActive(true);
					this.ListItemMission[k].transform.GetChild(1).GetComponent<Text>().text = "+" + sum.ToString();
					break;
				case "BluePrintEngine":
					this.ListItemMission[k].transform.GetChild(8).gameObject.SetActive(true);
					this.ListItemMission[k].transform.GetChild(1).gameObject.SetActive(true);
					this.ListItemMission[k].transform.GetChild(1).GetComponent<Text>().text = "+" + sum.ToString();
					break;
				case "BluePrintArmor":
					this.ListItemMission[k].transform.GetChild(9).gameObject.SetActive(true);
					this.ListItemMission[k].transform.GetChild(1).gameObject.SetActive(true);
					this.ListItemMission[k].transform.GetChild(1).GetComponent<Text>().text = "+" + sum.ToString();
					break;
				case "BluePrintDamage":
					this.ListItemMission[k].transform.GetChild(10).gameObject.SetActive(true);
					this.ListItemMission[k].transform.GetChild(1).gameObject.SetActive(true);
					this.ListItemMission[k].transform.GetChild(1).GetComponent<Text>().text = "+" + sum.ToString();
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Maps a reward slot into the combined index kept in res, where 0 to 2 mean rewards[i] and 3
	/// or more mean rewardSubstitute[i - 3]. If the slot's BoxBluePrint flag is set, it returns 3
	/// plus the clamped slot. For example, slot 1 with BoxTwo set and one substitute gives Clamp(1,
	/// 0, 0) = 0, so 3, and later code reads rewardSubstitute[0]. In every other case the slot
	/// comes back unchanged.
	/// </summary>
	private int GetIndexBox(int rewardIndex)
	{
		switch (rewardIndex)
		{
		case 0:
			if (ProgressCokies.levels.GetLevelByID(MANBaseManager.taskId).BoxBluePrint.BoxOne)
			{
				return 3 + Mathf.Clamp(rewardIndex, 0, ConfigLoader.TaskRelations.Task(MANBaseManager.taskId).rewardSubstitute.Length - 1);
			}
			break;
		case 1:
			if (ProgressCokies.levels.GetLevelByID(MANBaseManager.taskId).BoxBluePrint.BoxTwo)
			{
				return 3 + Mathf.Clamp(rewardIndex, 0, ConfigLoader.TaskRelations.Task(MANBaseManager.taskId).rewardSubstitute.Length - 1);
			}
			break;
		case 2:
			if (ProgressCokies.levels.GetLevelByID(MANBaseManager.taskId).BoxBluePrint.BoxThree)
			{
				return 3 + Mathf.Clamp(rewardIndex, 0, ConfigLoader.TaskRelations.Task(MANBaseManager.taskId).rewardSubstitute.Length - 1);
			}
			break;
		}
		return rewardIndex;
	}

	/// <summary>
	/// Keeps box clicks disabled until the "Spawn" clip, and the card-mix clip if one is assigned,
	/// have finished playing.
	/// </summary>
	private IEnumerator Spawn()
	{
		this.ClickEnable = false;
		this.animations.Play("Spawn");
		AnimatorStateInfo animatorStateInfo = this.animations.GetCurrentAnimatorStateInfo(0);
		float TimesLoad = (float)animatorStateInfo.length;
		float currectTime = 0f;
		// Time.unscaledDeltaTime is counted, so the wait still ends when Time.timeScale is zero.
		while (currectTime < TimesLoad)
		{
			currectTime += Time.unscaledDeltaTime;
			yield return new WaitForEndOfFrame();
		}
		if (this.NewAnimationMix != null)
		{
			this.NewAnimationMix.gameObject.SetActive(true);
			this.NewAnimationMix.Play("CardMixAnimation");
			// The first won level, before any reward has been taken there (rewardBluePrint 0),
			// plays at SpeedFirstWin. Every other case plays at speed 1. The wait is the clip
			// length divided by the speed, so a 2 s clip at 0.75 waits about 2.67 s.
			float time = (ProgressCokies.levels.CountWonLevels != 1 || this.save.rewardBluePrint != 0) ? 1f : this.SpeedFirstWin;
			this.NewAnimationMix.speed = time;
			float timePlayAnim = this.NewAnimationMix.GetCurrentAnimatorStateInfo(0).length / time;
			currectTime = 0f;
			while (currectTime < timePlayAnim)
			{
				currectTime += Time.unscaledDeltaTime;
				yield return new WaitForEndOfFrame();
			}
			this.NewAnimationMix.gameObject.SetActive(false);
		}
		this.ClickEnable = true;
		yield break;
	}

	private void Start()
	{
		// rew is only checked for null and logged. Nothing else in this class reads it.
		this.rew = (Resources.Load("CNFRewardType") as DPRewards.RewardType);
		if (MANBaseManager.taskId == -1)
		{
			MANBaseManager.taskId = 0;
		}
		if (this.rew == null)
		{
			Debug.Log("rew null");
		}
		for (int i = 0; i < this.ListButton.Count; i++)
		{
			// The loop index is copied so each listener captures its own box number. Capturing i
			// would give every button the final value ListButton.Count.
			int ind = i;
			// Clearing listeners first keeps a repeated Start from adding a second handler to each
			// button.
			this.ListButton[i].onClick.RemoveAllListeners();
			this.ListButton[i].onClick.AddListener(delegate()
			{
				this.ClickHandlerReward(ind);
			});
		}
	}

	/// <summary>
	/// Returns true when the StartValues of all rewards add up to zero, which makes GetRandsWins
	/// pick at random.
	/// </summary>
	private bool isNull()
	{
		int startValues = 0;
		for (int i = 0; i < this.mission.rewards.Length; i++)
		{
			startValues += this.mission.rewards[i].StartValues;
		}
		return startValues == 0;
	}

	/// <summary>
	/// Chooses the winning reward slot. In the random case it keeps drawing until the slot differs
	/// from the clicked box. Otherwise the reward whose StartValues - 1 equals rewardBluePrint, the
	/// count of rewards already taken on this level, wins at once. For example, on the first pick
	/// (rewardBluePrint 0) a reward with StartValues 1 wins. Failing that, one is drawn at random
	/// from the rewards whose StartValues is below rewardBluePrint. Outside the random case, the
	/// clicked box has no effect on the result.
	/// </summary>
	private int GetRandsWins(int _clickIndex)
	{
		int rewardBluePrint = this.save.rewardBluePrint;
		int num = 0;
		bool flag = false;
		if (this.isNull())
		{
			int rewardIndex = UnityEngine.Random.Range(0, this.mission.rewards.Length);
			while (rewardIndex == _clickIndex)
			{
				rewardIndex = UnityEngine.Random.Range(0, this.mission.rewards.Length);
			}
			return rewardIndex;
		}
		List<int> list = new List<int>();
		for (int i = 0; i < this.mission.rewards.Length; i++)
		{
			if (this.mission.rewards[i].StartValues - 1 == rewardBluePrint)
			{
				num = i;
				flag = true;
				return i;
			}
			if (this.mission.rewards[i].StartValues < rewardBluePrint)
			{
				list.Add(i);
			}
		}
		if (!flag)
		{
			num = UnityEngine.Random.Range(0, list.Count);
			return list[num];
		}
		Debug.Log("return 0");
		return 0;
	}

	/// <summary>
	/// Ignores the click while another box is being handled or while Spawn is still running. Then
	/// it counts a daily chest and a BoxOpenWood mission step. res is set here, before
	/// AnimationPlay, which reads it.
	/// </summary>
	private void ClickHandlerReward(int index)
	{
		if (RewardOnFinish.IsClick || !this.ClickEnable)
		{
			return;
		}
		ProgressCokies.Daily.chestsOpened.count++;
		ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.BoxOpenWood).MyValues++;
		MusicManager.SetOpenBox();
		this.OpenBox = index;
		RewardOnFinish.IsClick = true;
		int randsWins = this.GetRandsWins(index);
		this.res = this.GetIndexBox(randsWins);
		base.StartCoroutine(this.AnimationPlay(this.animations));
	}

	/// <summary>
	/// Hides the take-award buttons and all reward visuals, then shows the one for res's type with
	/// its "+amount" on ImageWin child 2. A blueprint won from slots 0 to 2 sets that slot's
	/// BoxBluePrint flag, so later visits show and give the substitute reward there. When res is 3
	/// or more, no flag changes.
	/// </summary>
	private IEnumerator AnimationPlay(Animator an)
	{
		this.takeAward.gameObject.SetActive(false);
		this.takeAwardTab.gameObject.SetActive(false);
		for (int i = 0; i < this.Rewards.Length; i++)
		{
			this.Rewards[i].SetActive(false);
		}
		// Rewards is indexed by type in the order Money, Prem, Fuel, BluePrintFuel,
		// BluePrintEngine, BluePrintArmor, BluePrintDamage.
		string Rew;
		if (this.res < 3)
		{
			Rew = this.mission.rewards[this.res].TypeReward;
		}
		else
		{
			Rew = this.mission.rewardSubstitute[this.res - 3].TypeReward;
		}
		if (Rew != null)
		{
			switch (Rew)
			{
			case "Money":
				this.Rewards[0].SetActive(true);
				this.ImageWin.transform.GetChild(2).gameObject.SetActive(true);
				this.ImageWin.transform.GetChild(2).GetComponent<Text>().text = "+" + ((this.res < 3) ? this.mission.rewards[this.res].Suma.ToString() : this.mission.rewardSubstitute[this.res - 3].Suma.ToString());
				break;
			case "Prem":
				this.Rewards[1].SetActive(true);
				this.ImageWin.transform.GetChild(2).gameObject.SetActive(true);
				this.ImageWin.transform.GetChild(2).GetComponent<Text>().text = "+" + ((this.res < 3) ? this.mission.rewards[this.res].Suma.ToString() : this.mission.rewardSubstitute[this.res - 3].Suma.ToString());
				break;
			case "Fuel":
				this.Rewards[2].SetActive(true);
				this.ImageWin.transform.GetChild(2).gameObject.SetActive(true);
				this.ImageWin.transform.GetChild(2).GetComponent<Text>().text = "+" + ((this.res < 3) ? this.mission.rewards[this.res].Suma.ToString() : this.mission.rewardSubstitute[this.res - 3].Suma.ToString());
				break;
			case "BluePrintFuel":
				this.Rewards[3].SetActive(true);
				this.ImageWin.transform.GetChild(2).gameObject.SetActive(true);
				this.ImageWin.transform.GetChild(2).GetComponent<Text>().text = "+" + ((this.res < 3) ? this.mission.rewards[this.res].Suma.ToString() : this.mission.rewardSubstitute[this.res - 3].Suma.ToString());
				if (this.res == 0)
				{
					this.save.BoxBluePrint.BoxOne = true;
				}
				else if (this.res == 1)
				{
					this.save.BoxBluePrint.BoxTwo = true;
				}
				else if (this.res == 2)
				{
					this.save.BoxBluePrint.BoxThree = true;
				}
				break;
			case "BluePrintEngine":
				this.Rewards[4].SetActive(true);
				this.ImageWin.transform.GetChild(2).gameObject.SetActive(true);
				this.ImageWin.transform.GetChild(2).GetComponent<Text>().text = "+" + ((this.res < 3) ? this.mission.rewards[this.res].Suma.ToString() : this.mission.rewardSubstitute[this.res - 3].Suma.ToString());
				if (this.res == 0)
				{
					this.save.BoxBluePrint.BoxOne = true;
				}
				else if (this.res == 1)
				{
					this.save.BoxBluePrint.BoxTwo = true;
				}
				else if (this.res == 2)
				{
					this.save.BoxBluePrint.BoxThree = true;
				}
				break;
			case "BluePrintArmor":
				this.Rewards[5].SetActive(true);
				this.ImageWin.transform.GetChild(2).gameObject.SetActive(true);
				this.ImageWin.transform.GetChild(2).GetComponent<Text>().text = "+" + ((this.res < 3) ? this.mission.rewards[this.res].Suma.ToString() : this.mission.rewardSubstitute[this.res - 3].Suma.ToString());
				if (this.res == 0)
				{
					this.save.BoxBluePrint.BoxOne = true;
				}
				else if (this.res == 1)
				{
					this.save.BoxBluePrint.BoxTwo = true;
				}
				else if (this.res == 2)
				{
					this.save.BoxBluePrint.BoxThree = true;
				}
				break;
			case "BluePrintDamage":
				this.Rewards[6].SetActive(true);
				this.ImageWin.transform.GetChild(2).gameObject.SetActive(true);
				this.ImageWin.transform.GetChild(2).GetComponent<Text>().text = "+" + ((this.res < 3) ? this.mission.rewards[this.res].Suma.ToString() : this.mission.rewardSubstitute[this.res - 3].Suma.ToString());
				if (this.res == 0)
				{
					this.save.BoxBluePrint.BoxOne = true;
				}
				else if (this.res == 1)
				{
					this.save.BoxBluePrint.BoxTwo = true;
				}
				else if (this.res == 2)
				{
					this.save.BoxBluePrint.BoxThree = true;
				}
				break;
			}
		}
		// The opening animation follows the box the player clicked, not the slot the reward came
		// from.
		switch (this.OpenBox)
		{
		case 0:
			an.Play("ChoseLeft");
			break;
		case 1:
			an.Play("ChoseMiddle");
			break;
		case 2:
			an.Play("ChoseRight");
			break;
		}

		// The wait uses wall-clock time, so Time.timeScale does not affect it. The clip length is
		// turned into milliseconds, so 1.5 s becomes 1500 ms.
		DateTime timeSpan = DateTime.Now;

		AnimatorStateInfo animatorStateInfo = an.GetCurrentAnimatorStateInfo(0);
		DateTime span = timeSpan.Add(new TimeSpan(0, 0, 0, 0, (int)((float)animatorStateInfo.length * 1000f)));
		while (DateTime.Now < span)
		{
			yield return new WaitForEndOfFrame();
		}
		this.ResultWindow.SetActive(true);
		this.ImageWin.gameObject.SetActive(true);
		Animator anim = this.ResultWindow.GetComponent<Animator>();


		// The result window's clip length is read right after the window is turned on. The reward
		// sound plays while that clip runs.
		span = DateTime.Now.Add(new TimeSpan(0, 0, 0, 0, (int)((float)anim.GetCurrentAnimatorStateInfo(0).length * 1000f)));
		MusicManager.SoundRewardInBox();
		while (DateTime.Now < span)
		{
			yield return new WaitForEndOfFrame();
		}
		// Only takeAwardTab is shown again, but both buttons get the same handler.
		this.takeAwardTab.gameObject.SetActive(true);
		this.takeAward.onClick.RemoveAllListeners();
		this.takeAwardTab.onClick.RemoveAllListeners();
		this.takeAward.onClick.AddListener(delegate()
		{
			base.StartCoroutine(this.ClickHandlerAward());
		});
		this.takeAwardTab.onClick.AddListener(delegate()
		{
			base.StartCoroutine(this.ClickHandlerAward());
		});
		// Clearing isOneReward lets the next award click go through ClickHandlerAward.
		this.isOneReward = false;
		yield break;
	}

	/// <summary>
	/// isOneReward turns away repeated clicks until the grant is done. Resetting IsClick lets the
	/// next opening of this screen accept box clicks. After the "TakeCard" clip finishes, it pays
	/// out res's amount to the matching currency, fuel or blueprint counter.
	/// </summary>
	private IEnumerator ClickHandlerAward()
	{
		if (this.isOneReward)
		{
			yield break;
		}
		this.isOneReward = true;
		MusicManager.SetButtonMusic();
		RewardOnFinish.IsClick = false;
		this.TakeReward.SetTrigger("TakeCard");
		float currectTime = 0f;
		float pauseTime = this.TakeReward.GetCurrentAnimatorStateInfo(0).length;
		while (currectTime < pauseTime)
		{
			currectTime += Time.unscaledDeltaTime;
			yield return new WaitForEndOfFrame();
		}
		yield return null;
		string type = (this.res < 3) ? this.mission.rewards[this.res].TypeReward : this.mission.rewardSubstitute[this.res - 3].TypeReward;
		int count = 0;
		if (type != null)
		{
			switch (type)
			{
			case "Money":
				ProgressCokies.shop.SetMoney((this.res < 3) ? this.mission.rewards[this.res].Suma : this.mission.rewardSubstitute[this.res - 3].Suma, "Reward on finish", "Finish Window");
				break;
			case "BluePrintArmor":
				count = ((this.res < 3) ? this.mission.rewards[this.res].Suma : this.mission.rewardSubstitute[this.res - 3].Suma);
				ProgressCokies.shop.bluePrintArmor += ((this.res < 3) ? this.mission.rewards[this.res].Suma : this.mission.rewardSubstitute[this.res - 3].Suma);
				break;
			case "BluePrintFuel":
				count = ((this.res < 3) ? this.mission.rewards[this.res].Suma : this.mission.rewardSubstitute[this.res - 3].Suma);
				ProgressCokies.shop.bluePrintFuel += ((this.res < 3) ? this.mission.rewards[this.res].Suma : this.mission.rewardSubstitute[this.res - 3].Suma);
				break;
			case "BluePrintEngine":
				count = ((this.res < 3) ? this.mission.rewards[this.res].Suma : this.mission.rewardSubstitute[this.res - 3].Suma);
				ProgressCokies.shop.bluePrintSpeed += ((this.res < 3) ? this.mission.rewards[this.res].Suma : this.mission.rewardSubstitute[this.res - 3].Suma);
				break;
			case "BluePrintDamage":
				count = ((this.res < 3) ? this.mission.rewards[this.res].Suma : this.mission.rewardSubstitute[this.res - 3].Suma);
				ProgressCokies.shop.bluePrintDamage += ((this.res < 3) ? this.mission.rewards[this.res].Suma : this.mission.rewardSubstitute[this.res - 3].Suma);
				break;
			case "Fuel":
				GlobalGame.Instance.SetFuel((this.res < 3) ? this.mission.rewards[this.res].Suma : this.mission.rewardSubstitute[this.res - 3].Suma, "Reward on Finish", "Finish Window");
				break;
			case "Prem":
				ProgressCokies.shop.AddPremMoney((this.res < 3) ? this.mission.rewards[this.res].Suma : this.mission.rewardSubstitute[this.res - 3].Suma, "Reward on Finish", "Finish Window");
				break;
			}
		}
		// rewardBluePrint grows by one after every grant. GetRandsWins compares against this
		// counter on the next pick for this level.
		this.save.rewardBluePrint++;
		this.BackReward.SetActive(false);
		this.isOneReward = false;
		// Deactivate runs on the HUD controller because the next line deactivates this object,
		// which would stop any coroutine running on it.
		LogicHUDController.Instance.StartCoroutine(this.Deactivate());
		base.gameObject.SetActive(false);
		yield break;
	}

	/// <summary>
	/// Waits for the end of the frame, requests an interstitial ad, and shows the exit button. The
	/// reset button is shown only once at least one level has been won.
	/// </summary>
	private IEnumerator Deactivate()
	{
		yield return new WaitForEndOfFrame();
		AdvertWrapper.instance.RequestInterstitialAd(null, null);
		LogicHUDController.Instance.HUD.ResetFinich.gameObject.SetActive(false);
		if (ProgressCokies.levels.CountWonLevels != 0)
		{
			LogicHUDController.Instance.HUD.ResetFinich.gameObject.SetActive(true);
		}
		LogicHUDController.Instance.HUD.ExitFinich.gameObject.SetActive(true);
		LogicHUDController.Instance.HUD.ExitFinich.transform.parent.gameObject.SetActive(true);
		LogicHUDController.Instance.HUD.ResetFinich.onClick.AddListener(delegate()
		{
			LogicHUDController.Instance.ClickHandlerReset();
		});
		LogicHUDController.Instance.HUD.ExitFinich.onClick.AddListener(delegate()
		{
			LogicHUDController.Instance.ClickHandlerExit();
		});
		yield break;
	}

	/// <summary>
	/// Animator that plays the "Spawn" and "ChoseLeft/Middle/Right" states.
	/// </summary>
	public Animator animations;

	private DPRewards.RewardType rew;

	public GameObject ObjectParent;

	/// <summary>
	/// A button's position in this list is the box index passed to ClickHandlerReward. 0, 1 and 2
	/// pick the left, middle and right animations.
	/// </summary>
	public List<Button> ListButton = new List<Button>();

	/// <summary>
	/// False while Spawn's animations run, so clicks are ignored during that time.
	/// </summary>
	private bool ClickEnable;

	/// <summary>
	/// Combined reward index: 0 to 2 point into mission.rewards, 3 and above into
	/// mission.rewardSubstitute at res - 3.
	/// </summary>
	private int res;

	public Button takeAward;

	public Button takeAwardTab;

	public GameObject ResultWindow;

	private int suma;

	private int randomImovirnist;

	public GameObject ImageWin;

	public GameObject BackReward;

	public static RewardOnFinish.LocationAndLevel EnterLocation = new RewardOnFinish.LocationAndLevel();

	public Text CountWins;

	/// <summary>
	/// Static, so it is shared by every instance. It is set on a box click and cleared only in
	/// ClickHandlerAward.
	/// </summary>
	private static bool IsClick = false;

	public Animator NewAnimationMix;

	public GameObject[] Rewards;

	/// <summary>
	/// One slot per reward, indexed like mission.rewards. Child 1 holds the amount text and the
	/// other children are type icons.
	/// </summary>
	public List<GameObject> ListItemMission;

	private GameObject NewAnimationGo;

	public int CountNoOff = 2;

	private ProgressCokies.Levels.LevelsItem save;

	private SCRTasksRelations.TaskItem mission;

	private bool blockRaycast;

	private Vector3 inputClick;

	private Ray ray;

	private bool sub;

	[SerializeField]
	private Animator TakeReward;

	/// <summary>
	/// Box the player clicked. It chooses the opening animation only.
	/// </summary>
	private int OpenBox;

	/// <summary>
	/// Animation speed for the card-mix clip on the first won level. Values below 1 make the wait
	/// longer.
	/// </summary>
	public float SpeedFirstWin = 0.75f;

	/// <summary>
	/// True while an award grant is running. It is set back to false when the take-award buttons
	/// are armed.
	/// </summary>
	private bool isOneReward;

	public class LocationAndLevel
	{
		public int Location;

		public int Level;
	}

	/// <summary>
	/// Three flags with the same names as the per-slot BoxBluePrint flags that are read and set on
	/// the level record.
	/// </summary>
	[Serializable]
	public class OpenBoxBluePrint
	{
		public bool BoxOne;

		public bool BoxTwo;

		public bool BoxThree;
	}

}
