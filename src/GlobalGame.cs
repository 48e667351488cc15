// The game's services hub: Init starts the persistent services and the saved progress once; the fuel economy gives
// a unit back every Cooldown seconds while the tank is below capacity, and fuel spent counts for the daily task and
// the week mission "FuelUsed" (as coins gained count in Shop.SetMoney); analytics events and user properties go to Amplitude.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GlobalGame : MonoBehaviour
{
	public static GlobalGame Instance { get; private set; }

	public float maxCapacity;
	// Capacity that the bought cars add to the base tank.
	public int addFuel;
	public float Cooldown;

	readonly Dictionary<string, object> _userProperties = new Dictionary<string, object>();

	public static void Init()
	{
		if (Instance != null)
			return;
		GameObject go = new GameObject("_GlobalGame");
		DontDestroyOnLoad(go);
		Instance = go.AddComponent<GlobalGame>();
		DPGameConfig.Init();
		Instance.Cooldown = DPGameConfig.GetFuelConfig()["Restore"];
		MANGameManager.Init();
		ProgressCokies.Load();
		Instance.UpdateMaxCapacity();
		GameWrapper.Init();
		NotificationWrapper.Init();
		AppFlyerWrapper.Init();
		_ = SmartLocalization.MANLocalizationManager.Instance;
		ProgressCokies.Save();
		SceneManager.sceneLoaded += (scene, mode) => ProgressCokies.Save();
	}

	public static void EnableCheats()
	{
		TestDPCheats.CeateCheats();
	}

	void Update()
	{
		ProgressCokies.ProgressGame game = ProgressCokies.progressGame;
		if (game.CountFuel >= maxCapacity)
			return;
		int units = (int)((DateTime.UtcNow - game.prevTimeDecrease).TotalSeconds / Cooldown);
		if (units <= 0)
			return;
		game.prevTimeDecrease = game.prevTimeDecrease.AddSeconds(units * Cooldown);
		game.CountFuel = Mathf.Min(game.CountFuel + units, (int)maxCapacity);
	}

	void OnApplicationPause(bool pause)
	{
		if (pause)
			ProgressCokies.Save();
	}

	void OnApplicationQuit()
	{
		ProgressCokies.Save();
	}

	public bool SetFuel(int value, string reason, string location)
	{
		if (ProgressCokies.progressGame.CountFuel + value < 0)
			return false;
		ProgressCokies.progressGame.CountFuel += value;
		if (value < 0)
		{
			ProgressCokies.Daily.fuelUsed.count -= value;
			ProgressCokies.gamesMission.GetMission(SCRDailyMission.eTypeTask.FuelUsed).MyValues -= value;
		}
		return true;
	}

	public void UpdateMaxCapacity()
	{
		Dictionary<string, float> fuel = DPGameConfig.GetFuelConfig();
		int bought = ProgressCokies.shop.cars.Count(car => car.bought);
		addFuel = (int)fuel["AddFuelBuy"] * Mathf.Max(0, bought - 1);
		maxCapacity = fuel["Capacity"] + addFuel;
	}

	// Called before the fuel goes down: a tank that was full starts its refill clock now.
	public void UpdateTimer()
	{
		if (ProgressCokies.progressGame.countFuel >= maxCapacity)
			ProgressCokies.progressGame.prevTimeDecrease = DateTime.UtcNow;
	}

	public float TimeLeft
	{
		get
		{
			if (ProgressCokies.progressGame.CountFuel >= maxCapacity)
				return 0f;
			return Cooldown - (float)((DateTime.UtcNow - ProgressCokies.progressGame.prevTimeDecrease).TotalSeconds % Cooldown);
		}
	}

	public float ProggressFill
	{
		get { return ProgressCokies.progressGame.InfinityFuel ? 1f : Mathf.Clamp01(ProgressCokies.progressGame.CountFuel / maxCapacity); }
	}

	public void LogEvent(string name, Dictionary<string, object> properties = null)
	{
		Amplitude.Instance.logEvent(name, properties);
	}

	public void SetUserProperties(Dictionary<string, object> properties)
	{
		foreach (KeyValuePair<string, object> property in properties)
			_userProperties[property.Key] = property.Value;
		Amplitude.Instance.setUserProperties(properties);
	}

	public void UpdateUserProperty(string name, int value, bool setOnce = false)
	{
		if (setOnce && _userProperties.ContainsKey(name))
			return;
		SetUserProperties(new Dictionary<string, object> { { name, value } });
	}

	// The service adds the value to the player's running total.
	public void AddUserProperty(string name, int value)
	{
		Amplitude.Instance.addUserProperty(name, value);
	}
}
