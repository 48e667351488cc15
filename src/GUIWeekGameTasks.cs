/*
 * Drives the panel for one day of a week-long mission set. Start reads the week config and builds
 * one cloned row per mission for the saved day index, skipping the Complete and FB-friend kinds
 * and swapping in a replacement mission when the original has nothing left available. Each row's
 * OnComplete raises the Complete mission's counter, refreshes every row and redraws the summary
 * bar through UpdateCompleteStat. Update counts down the day and, when the calendar date changes,
 * resets saved progress and rebinds the rows through Refresh. Claiming the summary reward marks it
 * done, grants it in RewardAll and, for the car blueprint reward, loads the garage scene.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class GUIWeekGameTasks : MonoBehaviour {

	public GUIGameMissionItem prototype;

	/// <summary>
	/// Defaults to an empty lambda so Close can invoke it without a null check.
	/// </summary>
	public Action onClose  = () => {};
	
	public Button closebtn;
	public Button closebtnTab;

	public RectTransform containerObject;

	/// <summary>
	/// Rows are kept in the same order as the day's filtered mission list, because Refresh pairs
	/// items[i] with the i-th filtered entry.
	/// </summary>
	private List<GUIGameMissionItem> items = new List<GUIGameMissionItem>();

	public Text timeText;
	/// <summary>
	/// Seconds left in the current day, written by Update and shown in timeText.
	/// </summary>
	public float time;
	private SCRDailyMissionSevenDay mission;

	[Header("Comlete mission")]
	public List<CompleteIcoGameObject> completeReward = new List<CompleteIcoGameObject>();
	[Serializable]
	public class CompleteIcoGameObject
	{
		public GameObject go;
		public SCRDailyMission.eTypeReward type;
	}


	[Range(0f, 1f)]
	[SerializeField]
	private float alpha = 0.6f;
	public Text valueTxt;
	public Image pbrComplete;
	public Button ClaimeBtn;
	public GameObject TextIsComplete;
	public GameObject pbrParent;
	[SerializeField]
	private GameObject objGlow;
	public CanvasGroup canvasAlpha;

	public GameObject CarIsComplete;
	public GameObject ParentCar;


	[Header("Reward mission complete")]
	public GUIWeekGameReward rewardWindows;

	/// <summary>
	/// The mission field has to be assigned before Init, because Init indexes mission.days with the
	/// saved day.
	/// </summary>
	public void Start()
	{
		mission = ConfigLoader.WeekMission;
		Init();
		if(closebtn!= null)
		{
			closebtn.onClick.AddListener(()=>{
				Close();
			});
		}
		if(closebtnTab != null)
		{
			closebtnTab.onClick.AddListener(()=>{
				Close();
			});
		}
		ClaimeBtn.onClick.AddListener(GetMyReward);
	}

	private void GetMyReward()
	{
		var weekCompliteMission = ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.Complete);
		// Marking the mission complete before the reward is granted stops a second click from
		// paying out twice.
		if(weekCompliteMission.isComplete)
			return;
		weekCompliteMission.isComplete = true;
		int dayIndex = ProgressCokies.gamesMission.dayTask;
		var missionReward = ConfigLoader.WeekMission.days[dayIndex].missions.Find(w=>w.typeTask == SCRDailyMission.eTypeTask.Complete);
		rewardWindows.Init(missionReward);
		RewardAll();
		MANGameManager.PlayerAnalycticsDayliQuest();
	}


	public void OnEnable()
	{
		// Registers Close with the back-button manager; Close removes it again through
		// DestroyLast.
		MANInputBackManager.Instance.RegisterAction(Close);
		// On the first enable Unity runs OnEnable before Start, so mission is still unset here;
		// Refresh returns before touching it because items is still empty.
		Refresh();
	}

	public void Update()
	{
		var span = DateTime.Now - ProgressCokies.gamesMission.beginDate;
		// Remaining time is a full day minus the time elapsed since beginDate. For example, a
		// begin time of 10:00 and a current time of 16:30 give 86400 - 23400 = 63000 seconds.
		time = (float)(24 * 60 * 60 - span.TotalSeconds);

		// The reset follows the local calendar date, so it fires at midnight even when fewer than
		// 24 hours have passed since beginDate.
		if (ProgressCokies.gamesMission.beginDate.Date != System.DateTime.Now.Date)
		{
			time = (float)(24 * 60 * 60);
			ProgressCokies.gamesMission.Refresh();
			Refresh();
		}
		timeText.text = Helpers.TimeToString(time);
	}

	public void Close()
	{
		gameObject.SetActive(false);
		MANInputBackManager.Instance.DestroyLast(Close);
		// The panel is hidden and the back action released before the onClose callback runs.
		onClose();
	}

	public void Init()
	{
		int indexDay = ProgressCokies.gamesMission.dayTask;

		// The Complete mission is shown in the summary bar instead of as a row, so it and the
		// FB-friend mission are left out of the list.
		var forList = mission.days[indexDay].missions.FindAll(w=>w.typeTask != SCRDailyMission.eTypeTask.CompliteFBFriend && w.typeTask != SCRDailyMission.eTypeTask.Complete);
		foreach (var m in forList)
		{
			if(m.typeTask == SCRDailyMission.eTypeTask.CompliteFBFriend)
				continue;
			var newGUIMission = Instantiate(prototype);
			newGUIMission.transform.SetParent(prototype.transform.parent);
			newGUIMission.transform.localScale = prototype.transform.localScale;
			// Only z is reset, keeping the clone flat on the canvas plane.
			newGUIMission.transform.localPosition = new Vector3(newGUIMission.transform.localPosition.x, newGUIMission.transform.localPosition.y, 0f);
			var getMission = ProgressCokies.gamesMission.GetMission(m.typeTask);
			// The count passed is the amount still needed, needValue[0] minus CountComplited. When
			// CheckHasAvailable returns false, MissionChange supplies a substitute, and its saved
			// progress is read instead.
			var hasAvalibleMission = ProgressCokies.gamesMission.CheckHasAvailable(m.typeTask, (int)m.needValue[0] - getMission.CountComplited);
			var miss = m;
			if(!hasAvalibleMission)
			{
				miss = mission.MissionChange(m);
				getMission = ProgressCokies.gamesMission.GetMission(miss.typeTask);
			}
			// The lambda captures miss, so the reward window opens for the substitute mission
			// whenever one was chosen.
			newGUIMission.OnComplete += ()=>{
				ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.Complete).MyValues++;
				for (var i = 0; i < items.Count; i++)
				{
					items[i].Refresh();
				}
				UpdateCompleteStat();
				rewardWindows.Init(miss);
			};
			newGUIMission.Init(getMission, miss);
			items.Add(newGUIMission);
		}
		UpdateCompleteStat();
		// Resets the scroll container to y = 0, which shows the top of the list.
		containerObject.transform.localPosition = new Vector3(containerObject.transform.localPosition.x, 0f);
		// The prototype only serves as a template, so it is hidden once the clones exist.
		prototype.gameObject.SetActive(false);
	}

	private void InitNewElement(SCRDailyMission.DailyMission mission)
	{
		// The prototype is switched on briefly so the clone is created active, then switched off
		// again at the end.
		prototype.gameObject.SetActive(true);

		var newGUIMission = Instantiate(prototype);
		newGUIMission.transform.SetParent(prototype.transform.parent);
		newGUIMission.transform.localScale = prototype.transform.localScale;
		newGUIMission.transform.localPosition = new Vector3(newGUIMission.transform.localPosition.x, newGUIMission.transform.localPosition.y, 0f);

			var getMission = ProgressCokies.gamesMission.GetMission(mission.typeTask);
			newGUIMission.OnComplete += ()=>{
				ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.Complete).MyValues++;
				for (var i = 0; i < items.Count; i++)
				{
					items[i].Refresh();
				}
				rewardWindows.Init(mission);
				UpdateCompleteStat();
			};
			newGUIMission.Init(getMission, mission);
			items.Add(newGUIMission);
		prototype.gameObject.SetActive(false);
	}

	private void SortingMission()
	{
		// Completed rows get a sibling index past the end, which moves them to the bottom; after
		// that the Complete row is moved to the very last place.
		for(var i = 0; i < items.Count; i++)
		{
			if(items[i].isComplete)
				items[i].transform.SetSiblingIndex(items.Count);
		}

		var compliteMission = items.Find(w=>w.missionSave.typeMission == SCRDailyMission.eTypeTask.Complete);
		if(compliteMission != null)
			compliteMission.transform.SetSiblingIndex(items.Count);
	}

	public void Refresh()
	{
		int indexDay = ProgressCokies.gamesMission.dayTask;
		
		if(items.Count == 0)
			return;
		// Uses the same filter and substitution rule as Init, so each index still refers to the
		// same logical row.
		var forList = mission.days[indexDay].missions.FindAll(w=>w.typeTask != SCRDailyMission.eTypeTask.CompliteFBFriend && w.typeTask != SCRDailyMission.eTypeTask.Complete);
		for (var i = 0; i < forList.Count; i++)
		{
			var getMission = ProgressCokies.gamesMission.GetMission(forList[i].typeTask);
			var hasAvalibleMission = ProgressCokies.gamesMission.CheckHasAvailable(forList[i].typeTask, (int)forList[i].needValue[0] - getMission.CountComplited);
			var miss = forList[i];
			if(!hasAvalibleMission)
			{
				miss = mission.MissionChange(forList[i]);
				getMission = ProgressCokies.gamesMission.GetMission(miss.typeTask);
			}
			// When the day has more missions than there are rows, the extra missions get new rows;
			// existing rows are rebound in place.
			if(i >= items.Count)
			{
				InitNewElement(miss);
			}
			else
				items[i].Refresh(getMission, miss);
		}
		UpdateCompleteStat();
	}

	private void UpdateCompleteStat()
	{
		int indexDay = ProgressCokies.gamesMission.dayTask;
		var getCompleteMission = mission.days[indexDay].missions.Find(w=>w.typeTask == SCRDailyMission.eTypeTask.Complete);
		var valueComplete = ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.Complete);
		// The car at index 4 counts as finished once its saved blueprints reach the required count
		// from the upgrade config, or once the summary reward has been claimed.
		bool isCarIsComplete = ProgressCokies.shop.cars[4].BluePrint >= ConfigLoader.CarUpgrade.Cars[4].CountBluePrint || valueComplete.isComplete;
		if(getCompleteMission != null)
		{
			for(var i = 0; i < completeReward.Count; i++)
			{
				completeReward[i].go.SetActive(completeReward[i].type == getCompleteMission.rewardType);
			}
			valueTxt.text = string.Format("{0}/{1}", valueComplete.MyValues, (int)getCompleteMission.needValue[0]);
			// The fill is the progress ratio; for example, 3 of 5 gives 0.6.
			pbrComplete.fillAmount = (float)valueComplete.MyValues / (float)getCompleteMission.needValue[0];
			// The claim button works only while the reward is unclaimed and the counter has
			// reached the target.
			ClaimeBtn.interactable = !valueComplete.isComplete && valueComplete.MyValues >= (int)getCompleteMission.needValue[0];
			TextIsComplete.gameObject.SetActive(valueComplete.isComplete);
			canvasAlpha.alpha = valueComplete.isComplete || valueComplete.MyValues < (int)getCompleteMission.needValue[0] ? alpha : 1f; 

			pbrParent.gameObject.SetActive(!valueComplete.isComplete);
			objGlow.SetActive(!valueComplete.isComplete && valueComplete.MyValues >= (int)getCompleteMission.needValue[0]);
			CarIsComplete.SetActive(isCarIsComplete);
			ParentCar.SetActive(!isCarIsComplete);
			// If the car is already finished, the summary is marked complete as soon as the
			// counter exactly equals the target, without going through RewardAll. A counter above
			// the target does not trigger this.
			if (isCarIsComplete)
			{
				if (!valueComplete.isComplete)
				{
					if (valueComplete.MyValues == (int)getCompleteMission.needValue[0])
					{
						valueComplete.isComplete = true;
						MANGameManager.PlayerAnalycticsDayliQuest();
					}
				}
			}
		}
	}

	private void RewardAll()
	{
		List<GUIShopPanel.UpAnimation> anim = new List<GUIShopPanel.UpAnimation>();
		int indexDay = ProgressCokies.gamesMission.dayTask;
		var getCompleteMission = ConfigLoader.WeekMission.days[indexDay].missions.Find(w=>w.typeTask == SCRDailyMission.eTypeTask.Complete);
		if(getCompleteMission == null)
			return;
		var valueComplete = ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.Complete);
		SCRDailyMission.eTypeReward eType = SCRDailyMission.eTypeReward.BluePrint4;
		int value = 0;
		// GetTypes may override the reward through its ref arguments; when it returns true, eType
		// and value replace the config's reward type and amount in every branch below.
		var substituteBlueprint = ConfigLoader.SubstituteBlueprint.GetTypes(getCompleteMission.rewardType, ref eType, ref value);
			// Each branch adds the reward to the matching store and queues a top-panel animation
			// for it.
			switch(substituteBlueprint ? eType : getCompleteMission.rewardType)
			{
				case SCRDailyMission.eTypeReward.Coins:
					ProgressCokies.shop.SetMoney(substituteBlueprint ? value : (int)getCompleteMission.rewards[valueComplete.CountComplited], "Daily Task Reward", "Daily task window");
					anim.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.Coins, substituteBlueprint ? value : (int)getCompleteMission.rewards[valueComplete.CountComplited - 1]));
				break;
				case SCRDailyMission.eTypeReward.Gold:
					ProgressCokies.shop.AddPremMoney(substituteBlueprint ? value : (int)getCompleteMission.rewards[valueComplete.CountComplited], "Daily", "Daily task window");
					anim.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.Premium, substituteBlueprint ? value : (int)getCompleteMission.rewards[valueComplete.CountComplited - 1]));
				break;
				case SCRDailyMission.eTypeReward.Fuel:
					GlobalGame.Instance.SetFuel(substituteBlueprint ? value : (int)getCompleteMission.rewards[valueComplete.CountComplited], "Daily", "Daily task window");
					anim.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.Fuel, substituteBlueprint ? value : (int)getCompleteMission.rewards[valueComplete.CountComplited - 1]));
				break;
				case SCRDailyMission.eTypeReward.BluePrintArmor:
					ProgressCokies.shop.bluePrintArmor += substituteBlueprint ? value : (int)getCompleteMission.rewards[valueComplete.CountComplited];
					anim.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.BlArror, substituteBlueprint ? value : (int)getCompleteMission.rewards[valueComplete.CountComplited - 1]));
				break;
				case SCRDailyMission.eTypeReward.BluePrintDamage:
					ProgressCokies.shop.bluePrintDamage += substituteBlueprint ? value : (int)getCompleteMission.rewards[valueComplete.CountComplited];
					anim.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.BlDamege, substituteBlueprint ? value : (int)getCompleteMission.rewards[valueComplete.CountComplited - 1]));
				break;
				case SCRDailyMission.eTypeReward.BluePrintEngine:
					ProgressCokies.shop.bluePrintSpeed += substituteBlueprint ? value : (int)getCompleteMission.rewards[valueComplete.CountComplited];
					anim.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.BlEngine, substituteBlueprint ? value : (int)getCompleteMission.rewards[valueComplete.CountComplited - 1]));
				break;
				case SCRDailyMission.eTypeReward.BluePrintFuel:
					ProgressCokies.shop.bluePrintFuel += substituteBlueprint ? value : (int)getCompleteMission.rewards[valueComplete.CountComplited];
					anim.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.BlFuel, substituteBlueprint ? value : (int)getCompleteMission.rewards[valueComplete.CountComplited - 1]));
				break;
				case SCRDailyMission.eTypeReward.BluePrint4:
					// The car blueprint reward queues no animation; instead it switches to the
					// garage with car 4 selected.
					ProgressCokies.shop.cars[4].BluePrint += substituteBlueprint ? value : (int)getCompleteMission.rewards[valueComplete.CountComplited];
					SendToGarage(4);
				break;
			}
		// The animation list is empty when the BluePrint4 branch ran.
		GUIUpperPanel.Instance._shopPanelAnimationUpPlay(anim);
		UpdateCompleteStat();
	}

	private void SendToGarage(int indexCar = 0)
	{
		// An index of 0 leaves GUIGarageModel.LoadToCar unchanged.
		if(indexCar != 0)
		{
			GUIGarageModel.LoadToCar = indexCar;
		}
		StartCoroutine(ToGarage());
	}

	IEnumerator ToGarage()
	{
		float currentTime = 0;
		float maxTime = 1;
		// Waits one second of unscaled time, so the delay still passes when Time.timeScale is
		// zero, and only then stops the GUI music and loads the garage.
		while(currentTime < maxTime)
		{
			currentTime += Time.unscaledDeltaTime;
			yield return new WaitForEndOfFrame();
		}
		MusicManager.StopGui();
		MusicManager.OnDisableFireCrossmenu();
		MANGameManager.LoadScene(MANGameManager.eScenes.GarageScene, true, true);
	}
}
