// The main-menu (CrossMenu scene) controller: taps on the menu's 3D objects open the garage, the map, the saloon, the
// daily chest, the reward video, the week tasks and the settings; Enters keeps the panels entered, for the back
// button; the markers over the objects show what is waiting for the player.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LogicCrossMenu : MonoBehaviour
{
	public enum EventTouchAction
	{
		clicked
	}

	public static LogicCrossMenu Instance;
	/// <summary>
	/// Static, so it keeps the entered panels across the trip to the garage scene and back; only
	/// Show pushes the map and the saloon, and the menu itself is never pushed.
	/// </summary>
	public static Stack<GUIUpperPanel.eTypePanel> Enters = new Stack<GUIUpperPanel.eTypePanel>();
	// A part key (Armor, Fuel, Damage, Speed) whose blueprints the garage sent the player to find on the map.
	public static string MapLoadBlFind = string.Empty;
	// The state the garage was opened from, to return to.
	public static MANGameManager.eStates StartState = MANGameManager.eStates.CrossMenu;

	public VisibleCrossMenu ViewObjectCrossmenu;
	public GameObject Saloon;
	public GUITimerOpenNextBox boxWindow;
	public GUITutorialCrossmenu tutorial;

	[Header("Touched objects")]
	public GameObject garageObject;
	public GameObject mapObject;
	public GameObject saloonObject;
	public GameObject boxObject;
	public GameObject videoObject;
	public GameObject weekObject;
	public GameObject settingsObject;

	[Header("Markers")]
	public GameObject PointObjectAdvertising;
	public GameObject PointObjectBox;
	public GameObject PointObjectWeek;
	public Renderer boxRenderer;
	public Material boxReadyMaterial;
	public Material boxWaitMaterial;

	[NonSerialized] public bool IsRewarded;
	bool _blocked;
	// The cloud copy is offered once a session, by the menu that is there when it is found or by the next one.
	static bool _cloudOffered;

	public bool IsTutorial
	{
		get { return ProgressCokies.progressGame.showTutorial && ProgressCokies.progressGame.TapTutorial; }
	}

	public bool IsActiveBriefing
	{
		get { return ViewObjectCrossmenu.briefWindow.IsActive; }
	}

	bool BoxReady
	{
		// Ready when today's chest is unclaimed and its opening time has passed; it drives both
		// the chest material and its marker.
		get { return !ProgressCokies.gamesMission.claimedDayliReward && ProgressCokies.gamesMission.openNextBox <= DateTime.UtcNow; }
	}

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		ProgressCokies.progressGame.CrossmenuPassed = true;
		GUIUpperPanel.Instance.backButton.onClick.AddListener(ClickBack);
		ViewObjectCrossmenu.OKExitButton.onClick.AddListener(Application.Quit);
		ViewObjectCrossmenu.CancelExitButton.onClick.AddListener(() => ViewObjectCrossmenu.AreYouSure.SetActive(false));
		ViewObjectCrossmenu.AchieventButton.onClick.AddListener(GameWrapper.AchievementsShow);
		ViewObjectCrossmenu.LeaderBoardButton.onClick.AddListener(GameWrapper.LeaderboardHighscoresShow);
		ViewObjectCrossmenu.weekMission.onClose = ActiveMarkerCrossMenu;
		ProgressCokies.OnCloudSaveAvailable += OfferCloud;
		GUIUpperPanel.Instance._newShopPanel.OnClose += UnBlock;
		MANInputBackManager.Instance.DestroyAll();
		MANInputBackManager.Instance.RegisterAction(OnBackKey);

		// The Garage entry pushed on the way out is dropped on return, so the panel entered before
		// it is shown again.
		if (Enters.Count > 0 && Enters.Peek() == GUIUpperPanel.eTypePanel.Garage)
			Enters.Pop();
		// With nothing entered, the state the garage was opened from chooses the map, the saloon
		// or the menu.
		GUIUpperPanel.eTypePanel panel = Enters.Count > 0 ? Enters.Pop()
			: StartState == MANGameManager.eStates.Map ? GUIUpperPanel.eTypePanel.Map
			: StartState == MANGameManager.eStates.Saloon ? GUIUpperPanel.eTypePanel.Saloon
			: GUIUpperPanel.eTypePanel.Crossmenu;
		if (MapLoadBlFind != string.Empty)
		{
			// Speed blueprints are the engine ones, so "Speed" becomes "BluePrintEngine" and
			// "Armor" becomes "BluePrintArmor"; the request is cleared and the map is opened
			// whatever panel was chosen.
			MissionLoadMultiTasks.findBl = MapLoadBlFind == "Speed" ? "BluePrintEngine" : "BluePrint" + MapLoadBlFind;
			MapLoadBlFind = string.Empty;
			panel = GUIUpperPanel.eTypePanel.Map;
		}
		// Reset so a later start without a garage trip falls back to the menu.
		StartState = MANGameManager.eStates.CrossMenu;
		Show(panel);
		SetMaterialBox();
		if (tutorial != null)
			tutorial.SetTutorial(IsTutorial ? ProgressCokies.levels.CountWonLevels : -1);
		// A cloud copy found before this menu existed is offered here; one found later arrives
		// through the event.
		if (ProgressCokies.HasCloud && !_cloudOffered)
			OfferCloud();
	}

	void OfferCloud()
	{
		_cloudOffered = true;
		ViewObjectCrossmenu.cloudSave.Show();
	}

	void OnDestroy()
	{
		// The event is static, so without this it would keep calling this menu after the scene
		// unloads.
		ProgressCokies.OnCloudSaveAvailable -= OfferCloud;
		if (GUIUpperPanel.Instance != null)
			GUIUpperPanel.Instance._newShopPanel.OnClose -= UnBlock;
		MANInputBackManager.Instance.DestroyLast(OnBackKey);
		if (Instance == this)
			Instance = null;
	}

	public void LogicCrossMenu_EventTouch(EventTouchAction action, GameObject touched)
	{
		// Touches count only in the menu state, and not while blocked (settings open, until
		// UnBlock) or while a reward is pending.
		if (_blocked || IsRewarded || MANGameManager.CurrentState != MANGameManager.eStates.CrossMenu)
			return;
		if (touched == garageObject)
		{
			MusicManager.StopAllMusic();
			MANGameManager.StateChange(MANGameManager.eStates.Garage, true);
			MANGameManager.LoadScene(MANGameManager.eScenes.GarageScene, true, true);
			// Pushed so the back button and the next Start know the garage was entered.
			Enters.Push(GUIUpperPanel.eTypePanel.Garage);
		}
		else if (touched == mapObject)
			Open(GUIUpperPanel.eTypePanel.Map);
		else if (touched == saloonObject)
			Open(GUIUpperPanel.eTypePanel.Saloon);
		else if (touched == boxObject)
			boxWindow.Init(ActiveMarkerCrossMenu);
		else if (touched == videoObject)
			ViewObjectCrossmenu.rewardVideo.gameObject.SetActive(true);
		else if (touched == weekObject)
			ViewObjectCrossmenu.weekMission.gameObject.SetActive(true);
		else if (touched == settingsObject)
		{
			Block();
			MusicManager.OnDisableFireCrossmenu();
			ViewObjectCrossmenu.SetVisibleSetting(true);
		}
	}

	void Open(GUIUpperPanel.eTypePanel panel)
	{
		MANGameManager.Transition(() =>
		{
			MusicManager.StopAllMusic();
			Show(panel);
		});
	}

	// Shows one panel of the scene (the menu itself, the map or the saloon) and hides the others.
	void Show(GUIUpperPanel.eTypePanel panel)
	{
		if (IsActiveBriefing)
			ViewObjectCrossmenu.briefWindow.IsActive = false;
		ViewObjectCrossmenu.SetVisibleMap(panel == GUIUpperPanel.eTypePanel.Map);
		Saloon.SetActive(panel == GUIUpperPanel.eTypePanel.Saloon);
		ViewObjectCrossmenu.SetVisibleBar(true);
		GUIUpperPanel.Instance.ChangeTypePanel(panel);
		if (panel == GUIUpperPanel.eTypePanel.Crossmenu)
		{
			MANGameManager.StateChange(MANGameManager.eStates.CrossMenu, true);
			MusicManager.SetInterfaceMusic();
			MusicManager.OnFireCrossmenu();
			ActiveMarkerCrossMenu();
			return;
		}
		if (panel == GUIUpperPanel.eTypePanel.Map)
			MANGameManager.StateChange(MANGameManager.eStates.Map, true);
		// The saloon keeps the current state, while the map switches it to Map before being
		// pushed.
		Enters.Push(panel);
	}

	// The upper panel's back button: back to the panel entered before the current one, or to the menu.
	void ClickBack()
	{
		// No back in the garage or while the tutorial runs.
		if (MANGameManager.CurrentState == MANGameManager.eStates.Garage || IsTutorial)
			return;
		// Drops the current panel, then pops the previous one, which Show pushes again; with [Map,
		// Saloon] the saloon goes and the map is shown, and with an empty stack the menu is shown.
		if (Enters.Count > 0)
			Enters.Pop();
		GUIUpperPanel.eTypePanel panel = Enters.Count > 0 ? Enters.Pop() : GUIUpperPanel.eTypePanel.Crossmenu;
		MANGameManager.Transition(() => Show(panel));
	}

	void OnBackKey()
	{
		// In the menu itself the back key toggles the quit question instead.
		if (MANGameManager.CurrentState != MANGameManager.eStates.CrossMenu)
			ClickBack();
		else
			ViewObjectCrossmenu.AreYouSure.SetActive(!ViewObjectCrossmenu.AreYouSure.activeSelf);
	}

	public void ClickGoHome()
	{
		MANGameManager.Transition(() =>
		{
			// Going home forgets every entered panel, so back from here has nowhere further to go.
			Enters.Clear();
			Show(GUIUpperPanel.eTypePanel.Crossmenu);
		});
	}

	public void Block()
	{
		_blocked = true;
	}

	public void UnBlock()
	{
		_blocked = false;
	}

	public void SetBriefing(int id)
	{
		SetBriefing(true, id);
	}

	public void SetBriefing(bool show, int id)
	{
		ViewObjectCrossmenu.SetBriefing(show, id);
	}

	public void StartLoadMission()
	{
		ViewObjectCrossmenu.briefWindow.StartLevel();
	}

	public void ActiveMarkerCrossMenu()
	{
		PointObjectAdvertising.SetActive(AdvertWrapper.instance.CheckRewardVideo(AdvertWrapper.eRewardVideoType.Reward));
		PointObjectWeek.SetActive(ProgressCokies.gamesMission.HasCompliteGameMission);
		SetBoxActived();
	}

	public void SetMaterialBox()
	{
		boxRenderer.sharedMaterial = BoxReady ? boxReadyMaterial : boxWaitMaterial;
	}

	public void SetBoxActived()
	{
		PointObjectBox.SetActive(BoxReady);
	}
}
