/*
 * Builds a debug menu whose buttons change saved progress, the current race, social login, ads and
 * map visuals directly. CeateCheats creates one hidden host object on its first call, adding an
 * event system and input module so the buttons can receive clicks, and then calls Show. Show
 * reuses the window by its stored id when the modal still has it, and otherwise builds it and
 * stores the new id in cheatsWindow. The Ads button opens a second window, tracked the same way in
 * adsWindow. The cached map object and the point counter carry over between clicks.
 */
#pragma warning disable 4014
using UnityEngine.UI;
using Lorvizo.DebugModule;
using UnityEngine;
using Lorvizo.Social;
using System;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Advertisements;

public class TestDPCheats : MonoBehaviour
{
	/// <summary>
	/// The single cheats host; OnDestroy sets it back to null, so the next CeateCheats call builds
	/// a new one.
	/// </summary>
	static TestDPCheats _instance;
	/// <summary>
	/// Cached modal, filled lazily by the modal property.
	/// </summary>
	ModalWindow _modal;
	/// <summary>
	/// Found by type on the first use of a map button and reused afterwards.
	/// </summary>
	MissionLoadMultiTasks map;

	/// <summary>
	/// Id of the cheats window in the modal; -1 until Show has built it.
	/// </summary>
	public int cheatsWindow = -1;

	/// <summary>
	/// Components are added only when no instance exists, so repeated calls do not stack extra
	/// event systems; every call still shows the window.
	/// </summary>
	public static void CeateCheats()
	{

		if (_instance == null)
		{
			_instance = new GameObject().AddComponent<TestDPCheats>();
			_instance.gameObject.AddComponent<EventSystem>();
			_instance.gameObject.AddComponent<StandaloneInputModule>();
		}

		_instance.Show();
	}
	void OnDestroy()
	{
		_instance = null;

	}

	/// <summary>
	/// Reads ModalWindow.instance only while the cache is null; Unity's null check also treats a
	/// destroyed modal as null, so it is fetched again.
	/// </summary>
	public ModalWindow modal
	{
		get
		{
			if (_modal == null)
			{
				_modal = ModalWindow.instance;
			}
			return _modal;
		}
	}
	public void Show()
	{
		// Reuses the window built earlier when the modal still knows its id, instead of
		// registering a new one.
		if (modal.HasWindow(cheatsWindow))
		{
			modal.Show(cheatsWindow);
		}
		else
		{
			cheatsWindow = modal.Show("DP Game Cheats", new ButtonInfo[]{
			new ButtonInfo ("Win Race",   ()=> {

				// Race actions run only while a race manager exists, so these buttons do nothing
				// outside a race.
				if(MANBaseManager.Instance != null)
					MANBaseManager.Instance.OnTaskState(true,MANTaskManager.eTypeOver.Finish);
			}),
				new ButtonInfo ("Time2Die",   ()=> {

					// Applies a very large negative health booster to the player's controls.
					if(MANBaseManager.Instance != null)
						MANBaseManager.Instance.Booster(ACTBooster.eTypeBooster.Health,-1000000,MANBaseManager.Instance.playerControlls);
				}),
				new ButtonInfo ("Open all cars",   ()=> {
	
					// Reads the blueprint count from the config car at the same index as the shop
					// car, so the config list must be at least as long as the shop list.
					for(int i=0;i<ProgressCokies.shop.cars.Length;i++)
						{
						ProgressCokies.shop.cars[i].bought = true;
						ProgressCokies.shop.cars[i].bluePrint = ConfigLoader.CarUpgrade.Cars[i].CountBluePrint;
						// For special cars, one chained assignment also sets all four upgrade
						// progress values to 4.
						if(ProgressCokies.shop.cars[i].isSpecialCar)
							ProgressCokies.shop.cars[i].armorProgress = ProgressCokies.shop.cars[i].damageProgress = ProgressCokies.shop.cars[i].fuelProgress = ProgressCokies.shop.cars[i].speedProgress = 4;
						}

				}),
					new ButtonInfo ("Refresh boss car",   ()=> {

		
						for(int i=0;i<ProgressCokies.shop.cars.Length;i++)
							{
						
							// Setting the next-play time to now ends each special car's wait at
							// once.
							if(ProgressCokies.shop.cars[i].isSpecialCar)
								ProgressCokies.shop.cars[i].timeNextPlay=DateTime.UtcNow;
							}

	}),
					new ButtonInfo ("Open all levels",   ()=> {
			
								// Opens the saved level that matches each task id in the config.
								for(int i=0;i<ConfigLoader.TaskRelations.tasks.Length;i++)
										ProgressCokies.levels.GetLevelByID(ConfigLoader.TaskRelations.tasks[i].id).isOpen = true;

				}),
						new ButtonInfo ("Fuel add",   ()=> {
		

								ProgressCokies.progressGame.CountFuel += 50;

			}),
							new ButtonInfo ("End fuel",   ()=> {
		

								ProgressCokies.progressGame.CountFuel = 0;

			}),
							new ButtonInfo ("Init",   ()=> {



				FBLeaderboard.Init();


				}),
					new ButtonInfo ("Login",   ()=> {
						

						FBLeaderboard.LogIn();

					}),
						new ButtonInfo ("Logout",   ()=> {
							
							
							FBLeaderboard.LogOut();
							
						}),
							new ButtonInfo ("ADV",   ()=> {
							
								AdvertWrapper.instance.RequestInterstitialAd();
							
						}),
						new ButtonInfo ("Request Fyber",   ()=> {
							
							AdvertWrapper.instance.RequestFyber();
							
						}),new ButtonInfo ("Show Fyber",   ()=> {
							
							AdvertWrapper.instance.ShowInterstitial();
							
						}),
							new ButtonInfo ("Refresh Daily Task",   ()=> {
							
						ProgressCokies.Daily.Refresh();
							
						}),
						new ButtonInfo ("All Achivs",   ()=> {

						// Raises each listed achievement by a fixed amount, and repeated clicks
						// keep adding.
						ProgressCokies.achivs.Boss1.IncreaseValue(1);
						ProgressCokies.achivs.Mech1.IncreaseValue(5);
						ProgressCokies.achivs.Mech2.IncreaseValue(15);
						ProgressCokies.achivs.Mech3.IncreaseValue(35);
						ProgressCokies.achivs.Boss2.IncreaseValue(1);
						ProgressCokies.achivs.Boss3.IncreaseValue(1);
						ProgressCokies.achivs.Boss4.IncreaseValue(1);
						ProgressCokies.achivs.Boss5.IncreaseValue(1);
						ProgressCokies.achivs.RoadRoller.IncreaseValue(10);
						ProgressCokies.achivs.Rocket1.IncreaseValue(100);
						ProgressCokies.achivs.Rocket2.IncreaseValue(1000);
						ProgressCokies.achivs.Magnat.IncreaseValue(10000);
						ProgressCokies.achivs.Champion.IncreaseValue(1);
						ProgressCokies.achivs.Defend1.IncreaseValue(5);
						ProgressCokies.achivs.Defend2.IncreaseValue(10);
						ProgressCokies.achivs.Defend3.IncreaseValue(20);
							
						}),	
						new ButtonInfo ("Add 5000 gold",   ()=> {
							
						ProgressCokies.shop.AddPremMoney(5000,"By Cheat", string.Empty);
							
						}),
					new ButtonInfo ("Double reset",   ()=> {
							
						// Resets the double-coins timestamp to the earliest DateTime value.
						ProgressCokies.progressGame.doubleCoins = new DateTime(1,1,1);
							
						}),
						new ButtonInfo ("disable avatars ",   ()=> {
						if(map == null)
								map = FindObjectOfType<MissionLoadMultiTasks>();
							for(int i=0;i<map.PointMap.ListNameScene.Count;i++)
								map.PointMap.ListNameScene[i].imageGiver.gameObject.SetActive(false);
						}),
						new ButtonInfo ("disable point in map",   ()=> {
							if(map == null)
								map = FindObjectOfType<MissionLoadMultiTasks>();
							// Hides up to ten map points per click, starting where the last click
							// stopped: the first click hides 0 to 9 and the next hides 10 to 19.
							// Reaching the end of the list returns before the counter moves.
							for(int i=lastcloseindexPoint ;i < lastcloseindexPoint+10;i++)
								{
								if(i==map.PointMap.ListNameScene.Count)
									return;

								map.PointMap.ListNameScene[i].gameObject.SetActive(false);
								}
							lastcloseindexPoint +=10;
						}),
						new ButtonInfo ("Set immortals",
						() =>{
							
							if(MANBaseManager.Instance != null)
							{
							// Both flags flip from their current values, so they stay paired only
							// if they started equal.
							MANBaseManager.Instance._playerManager.Immortal = !MANBaseManager.Instance._playerManager.Immortal;
							MANBaseManager.Instance._playerManager.playerControlls.infiniteFuel = !MANBaseManager.Instance._playerManager.playerControlls.infiniteFuel;
							}
							
						}),
					new ButtonInfo ("Set Facebook scores",
					() =>{

						FBLeaderboard.LoadAppScores();

					}),
				new ButtonInfo ("Get Friends",
			() =>{
			
			// Passes each friend's score through Helpers.Decode and keeps no result.
			for(int i=0;i<FBLeaderboard.users.Count;i++)
				Helpers.Decode(FBLeaderboard.users[i].score);

		}),
new ButtonInfo ("Refresh Daily Mission",
					() =>{

						ProgressCokies.gamesMission.Refresh();

					}),
					new ButtonInfo ("Boss Car ",
					() =>{

						// Buys the car at index 5 with maxed upgrades only if it is not owned yet;
						// in either case its next-play time is set one minute ahead.
						if(!ProgressCokies.shop.cars[5].bought)
						{
						ProgressCokies.shop.cars[5].bought=true;
						ProgressCokies.shop.cars[5].armorProgress = ProgressCokies.shop.cars[5].damageProgress = ProgressCokies.shop.cars[5].fuelProgress = ProgressCokies.shop.cars[5].speedProgress = 4;

						}

						ProgressCokies.shop.cars[5].timeNextPlay=DateTime.UtcNow.AddMinutes(1);

					}),
					new ButtonInfo ("Refresh videos",
					() =>{

						AdvertWrapper.instance.Refresh();

					}),
					new ButtonInfo ("Disable/Enable HUD",
					() =>{

						// Flips the HUD canvas on or off, only when the HUD controller exists.
						if(LogicHUDController.Instance)
						{
						Canvas _tempHud = LogicHUDController.Instance.GetComponent<Canvas>();
						_tempHud.enabled = !_tempHud.enabled;
						}
						}),
					new ButtonInfo ("arena open",
					() =>{

						// Collects the config tasks of the RescueFriend type and opens the saved
						// level for each of their ids.
						SCRTasksRelations.TaskItem[] tasks = System.Array.FindAll(ConfigLoader.TaskRelations.tasks,(w)=> w.task == MANTaskManager.eTypeTask.RescueFriend);
					ProgressCokies.Levels.LevelsItem _Level=null;
					for(int i=0;i<tasks.Length;i++)
						{
						_Level = ProgressCokies.levels.GetLevelByID(tasks[i].id);
							_Level.isOpen = true;
							
							}
					}),
					new ButtonInfo ("Check Garage",
					() =>{

						// Flags the garage to show the collect-car tutorial, focused on car index
						// 2.
						ProgressCokies.progressGame.showCollectCar = true;
						GUIGarageModel.ShowTutorial = GUIDataTutorial.eTypeTurorial.collectCar;
						GUIGarageModel.currentCar = 2;
					}),
					new ButtonInfo ("Set Win levels",
					() =>{
						
						
						// Marks every saved level open and won three times, with all of its
						// rewards taken.
						foreach (var level in  ProgressCokies.levels.levelTasks) {
							
							level.isOpen=true;
							level.won=true;
							level.countWon = 3;
							level.rewardBluePrint = 3;
							level.tookThePrize = true;
							level.winRewardSalon = true;
							
						}
					}),
						new ButtonInfo ("show finish animation",
						() =>{
							
							ProgressCokies.progressGame.WatchFinishAnimation = true;
							ProgressCokies.progressGame.setFinishDialogues=false;
							
						}),
					new ButtonInfo ("restore finish animation",
					() =>{

						ProgressCokies.progressGame.WatchFinishAnimation = false;
						ProgressCokies.progressGame.setFinishDialogues=false;

					}),
					new ButtonInfo ("reset megapack",
					() =>{

						// Replaces the four megapack lists with empty ones, which clears all
						// megapack state.
						ProgressCokies.progressGame.ActiveMegapacks = new List<bool>();
						ProgressCokies.progressGame.TimeCloseMegaPack = new List<DateTime>();
						ProgressCokies.progressGame.showWindowMegapack = new List<bool>();
						ProgressCokies.progressGame.buyMegaPacks = new List<bool>();

					}),
						new ButtonInfo ("Active megapack 3",
						() =>{
							
							// Pads each megapack list to at least three entries before the indexed
							// writes, so a shorter list cannot go out of range. The first three
							// packs are then set active, not bought and shown, closing one day
							// from now.
							for(int i=0;i<3;i++)
								{

								if(ProgressCokies.progressGame.ActiveMegapacks.Count <= i)
									ProgressCokies.progressGame.ActiveMegapacks.Add(true);

								if(ProgressCokies.progressGame.buyMegaPacks.Count <= i)
									ProgressCokies.progressGame.buyMegaPacks.Add(false);

								if(ProgressCokies.progressGame.TimeCloseMegaPack.Count <= i)
									ProgressCokies.progressGame.TimeCloseMegaPack.Add(DateTime.UtcNow.AddDays(1));
							
								if(ProgressCokies.progressGame.showWindowMegapack.Count <= i)
									ProgressCokies.progressGame.showWindowMegapack.Add(true);

								ProgressCokies.progressGame.ActiveMegapacks[i] = true;
								ProgressCokies.progressGame.buyMegaPacks[i] = false;
								ProgressCokies.progressGame.TimeCloseMegaPack[i]= DateTime.UtcNow.AddDays(1);
								ProgressCokies.progressGame.showWindowMegapack[i]  = true;
								}
							
						}),
					new ButtonInfo ("Ads",
				() =>{

					ShowAds();

				})
		});
		}
	}
	int lastcloseindex;
	/// <summary>
	/// Index of the next map point to hide; it only grows.
	/// </summary>
	int lastcloseindexPoint;
	/// <summary>
	/// Opens the ads window the same way Show opens the cheats window, keeping its id in adsWindow.
	/// </summary>
	void ShowAds()
	{
		if(modal.HasWindow(adsWindow))
		{
		modal.Show(adsWindow);
		}
		else
		{

		adsWindow = modal.Show("ADS", new ButtonInfo[]{
				new ButtonInfo ("ADMob Int",   ()=> {
							
							AdvertWrapper.instance.ShowAdMobInterstitial();
							
						}),
				new ButtonInfo ("ADMob Rew",   ()=> {
					
					AdvertWrapper.instance.ShowRewardAdMob();
					
				}),
					new ButtonInfo ("Unity Int",   ()=> {
							
					AdvertWrapper.instance.ShowInterstitial();
							
						}),
					new ButtonInfo ("Unity Rew",   ()=> {
					
					AdvertWrapper.instance.ShowRewardUnity();
					
				})
		});
		}
	}

	/// <summary>
	/// Id of the ads window; -1 until ShowAds builds it.
	/// </summary>
	public int adsWindow = -1;
}
