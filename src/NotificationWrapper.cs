/*
 * Schedules local notifications from saved game progress. When the app loses focus,
 * OnApplicationFocus cancels every pending notification and then reschedules each kind (fuel,
 * bosses, chests, upgrades, builds and offers) from the current state. When it regains focus, it
 * cancels them all again. Every kind has its own fixed ID. The component lives on a lazily created
 * singleton object that survives scene loads, so it must be created through Instance or Init
 * before focus changes reach it.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using System;
using MeBlueLocalNotification;

/// <summary>
/// Wrapper class for local notifications
/// </summary>
public class NotificationWrapper : MonoBehaviour {
	/// <summary>
	/// These IDs go to LocalNotification, so CancelNotificationByID can remove one kind of
	/// notification on its own.
	/// </summary>
	public const int IDFUELTANK = 0;
	public const int IDUPGRADECOMPLETE = 1;
	public const int IDOPENFIRSTCHEST = 2;
	public const int IDOPENNEXTCHEST = 3;
	public const int IDBOSSISNEAR = 4;
    public const int IDREADYTOBUILD = 5;
    public const int IDPEOPLESPECIALOFFER = 6;
    public const int IDTIMESPECIAL = 7;
    public const int IDBOSSCARCOMPLETE = 8;
    public const int IDTIMESPECIALMINUT = 9;
    public const int IDIDPEOPLESPECIALOFFEROTHER = 10;
    public const int IDBOSSACTIVE = 11;
    Texture texture;

    public const string TITLENAME = "Dead Paradise";
	#region Singleton

	private static NotificationWrapper _instance;

	/// <summary>
	/// The first access creates a hidden GameObject carrying this component and marks it
	/// DontDestroyOnLoad, so focus callbacks keep arriving after scene changes.
	/// </summary>
	public static NotificationWrapper Instance{
		get{
			if(_instance == null){
				GameObject go = new GameObject("__Notification manager");
				_instance = go.AddComponent<NotificationWrapper>();
				DontDestroyOnLoad(_instance);
			}
			return _instance;
		}

    }

	/// <summary>
	/// Calls Instance only to force the singleton into existence.
	/// </summary>
	public static NotificationWrapper Init(){
				
		return Instance;
	}

    #endregion

    void SetNotificationForFuel(int time){

        ScheduleNotification(IDFUELTANK, SmartLocalization.MANLocalizationManager.Instance.GetWord("Fuel refilled. Let`s go!"), time);
    }

    void CancelFuelNotification()
    {
        CancelNotificationByID(IDFUELTANK);
    }

    /// <summary>
    /// Rate is startValue / (AddDate*60). The reminder fires 77/rate minutes before
    /// TimeCloseMegaPack[0]. For example, startValue 600 and AddDate 10 give a rate of 1, so it
    /// fires 77 minutes before close. Index 0 is read with no count check, so both progress lists
    /// must hold an entry. Nothing is scheduled if that moment has passed.
    /// </summary>
    void SetNotificationMegapacks()
    {
        if (ProgressCokies.progressGame.ActiveMegapacks[0]) 
        {
            SCRShopMagazine.PuschasesType magaPack = ConfigLoader.NewShop.values.Find(w=>w.typeBuy == SCRShopMagazine.eTypePurchases.MegaPack);
            float TimeForDay = magaPack.values[0].AddDate;
            float coinPerSecond = magaPack.values[0].startValue / (TimeForDay * 60);
            DateTime dt = ProgressCokies.progressGame.TimeCloseMegaPack[0];

            dt = dt.AddMinutes(-77 / coinPerSecond);
            if (dt.Ticks > (DateTime.UtcNow.Ticks)) 
            {
                string word = SmartLocalization.MANLocalizationManager.Instance.GetWord("Have time to buy. It remains only * pcs.");
                word = word.Replace("*","100");
                ScheduleNotification(IDPEOPLESPECIALOFFER, word, (int)(dt - DateTime.UtcNow).TotalSeconds);
            }
        }
    }

    /// <summary>
    /// Works the same way with 380 in place of 77, the count "500" in the text and its own ID, so
    /// both reminders can be pending at once.
    /// </summary>
    public void SetNotificationMegapacks500()
    {
        if (ProgressCokies.progressGame.ActiveMegapacks[0]) 
        {
            SCRShopMagazine.PuschasesType magaPack = ConfigLoader.NewShop.values.Find(w=>w.typeBuy == SCRShopMagazine.eTypePurchases.MegaPack);
            float TimeForDay = magaPack.values[0].AddDate;
            float coinPerSecond = magaPack.values[0].startValue / (TimeForDay * 60);
            DateTime dt = ProgressCokies.progressGame.TimeCloseMegaPack[0];

            dt = dt.AddMinutes(-380 / coinPerSecond);
            if (dt.Ticks > (DateTime.UtcNow.Ticks)) 
            {
                string word = SmartLocalization.MANLocalizationManager.Instance.GetWord("Have time to buy. It remains only * pcs.");
                word = word.Replace("*","500");
                ScheduleNotification(IDIDPEOPLESPECIALOFFEROTHER, word, (int)(dt - DateTime.UtcNow).TotalSeconds);
            }
        }
    }

    /// <summary>
    /// Fires one hour before TimeCloseMegaPack[1], and only if that moment is still ahead.
    /// </summary>
    void SetNotificationTimeMegapacks()
    {
        if (ProgressCokies.progressGame.ActiveMegapacks.Count == 0 ||
            ProgressCokies.progressGame.TimeCloseMegaPack.Count == 0) {
            return;
        }

        if (ProgressCokies.progressGame.ActiveMegapacks[1]) 
        {
            DateTime dt = ProgressCokies.progressGame.TimeCloseMegaPack[1];
            dt = dt.AddHours(-1);
            if (dt.Ticks > (DateTime.UtcNow.Ticks)) 
            {
                string word = SmartLocalization.MANLocalizationManager.Instance.GetWord("Temporary offer, remained * min.");
                word = word.Replace("*","60");
                ScheduleNotification(IDTIMESPECIAL, word, (int)(dt - DateTime.UtcNow).TotalSeconds);
            }
        }
    }

    /// <summary>
    /// Fires five minutes before TimeCloseMegaPack[1] under its own ID, so it can be pending
    /// alongside the one-hour reminder.
    /// </summary>
    public void SetNotificationTimeMegapacksMinut()
    {
        if (ProgressCokies.progressGame.ActiveMegapacks.Count == 0 ||
            ProgressCokies.progressGame.TimeCloseMegaPack.Count == 0) {
            return;
        }
        
        if (ProgressCokies.progressGame.ActiveMegapacks[1]) 
        {
            DateTime dt = ProgressCokies.progressGame.TimeCloseMegaPack[1];
            dt = dt.AddMinutes(-5);
            if (dt.Ticks > (DateTime.UtcNow.Ticks)) 
            {
                string word = SmartLocalization.MANLocalizationManager.Instance.GetWord("Temporary offer, remained * min.");
                word = word.Replace("*","5");
                ScheduleNotification(IDTIMESPECIALMINUT, word, (int)(dt - DateTime.UtcNow).TotalSeconds);
            }
        }
    }

    /// <summary>
    /// Finds the earliest future finish time among upgrades that are not ready. The first candidate
    /// is taken at once and later ones replace it only when earlier. For example, finishes at +300s
    /// and +120s give a notification in about 120 seconds.
    /// </summary>
    public void SetNotificationUpgrade(){
		List<ProgressCokies.Shop.TimersUpgrade> timers = ProgressCokies.shop.upgrades;
		if(timers.Count == 0){
			return;
		}
		
		bool activeNotification = false;
		DateTime dtMin = new DateTime();
		
		for(int i = 0; i < timers.Count; i++) {
			ProgressCokies.Shop.TimersUpgrade timer = timers[i];
			
			DateTime finishTime = timer.timerStart.AddSeconds(timer.totalTime);
			if(timer.ready == false){
				if(finishTime.Ticks > DateTime.UtcNow.Ticks){
					if(activeNotification == false || timer.ready == false && finishTime.Ticks < dtMin.Ticks){
						dtMin = finishTime;
						activeNotification = true;
					}
				}
			}
		}
		
		if(activeNotification == true ){
			SetNotificationUpgrade((int)(dtMin - DateTime.UtcNow).TotalSeconds);
		}
	}

    /// <summary>
    /// Finds the earliest future constructTime among cars being built. A timevalue of 0 means none
    /// has been found yet. Seconds are rounded up so the notification does not fire before
    /// construction ends.
    /// </summary>
    void SetNotificationReadyToBuild()
    {
        ProgressCokies.Shop.Car[] cars = ProgressCokies.shop.cars;
        long timevalue = 0;
        DateTime nextBox = new DateTime();
        foreach (var item in cars) {
            if(item.building == true)
            {
                if(item.constructTime.Ticks > DateTime.UtcNow.Ticks)
                {
                    if(item.constructTime.Ticks < timevalue || timevalue == 0)
                    {
                        timevalue = item.constructTime.Ticks;
                        nextBox = item.constructTime;
                    }
                }
            }
        }

        if(timevalue != 0)
        {
            int needSecond = (int)Mathf.Ceil((float)(nextBox - DateTime.UtcNow).TotalSeconds);
            ScheduleNotification(IDREADYTOBUILD, SmartLocalization.MANLocalizationManager.Instance.GetWord("Your car is ready to build. Let's go!!!") , needSecond);
        }
    }

    void SetNotificationUpgrade(int time){

		ScheduleNotification(IDUPGRADECOMPLETE, SmartLocalization.MANLocalizationManager.Instance.GetWord("Car upgrade is done. Time for battle!") , time);
	}

	void SetNotificationOpenFirstChest(int time){

        ScheduleNotification(IDOPENFIRSTCHEST, SmartLocalization.MANLocalizationManager.Instance.GetWord("Open your chest, before it disappears!") , time);
	}

    void SetNotificationCarBossComplete(int time){

        string txt;
        // Random.Range(0,2) on ints returns 0 or 1, so each text is picked about half the time.
        if(UnityEngine.Random.Range(0,2) != 0)
            txt = SmartLocalization.MANLocalizationManager.Instance.GetWord("Your car is ready to build. Let's go!!!");
        else
            txt = SmartLocalization.MANLocalizationManager.Instance.GetWord("Let’s try out your upgraded car!");
        
        ScheduleNotification(IDBOSSCARCOMPLETE, txt , time);
    }

    /// <summary>
    /// Nothing is scheduled when the chest time falls on a different UTC calendar day from now. For
    /// example, 23:50 plus 1200 seconds is skipped.
    /// </summary>
    void SetNotificationOpenNextChest(int time)
    {
        DateTime nowTime = DateTime.UtcNow;
        DateTime finishTime = nowTime.AddSeconds(time);
        if(finishTime.Day != DateTime.UtcNow.Day)
            return;
        ScheduleNotification(IDOPENNEXTCHEST, SmartLocalization.MANLocalizationManager.Instance.GetWord("Open your chest, before it disappears!") , time);
    }

    /// <summary>
    /// Uses local time and targets 10:00 two days after today. For example, at 15:00 on Monday it
    /// fires Wednesday at 10:00, 43 hours later.
    /// </summary>
    public void BossIsNear(){
		DateTime boss = DateTime.Today.AddDays(2).AddHours(10);
		ScheduleNotification(IDBOSSISNEAR, SmartLocalization.MANLocalizationManager.Instance.GetWord("The boss is near! Time to finish him!") , (int)(boss - DateTime.Now).TotalSeconds);
	}

    /// <summary>
    /// Schedules a reminder two hours out if any KillBoss task's level is activated but not won and
    /// its prizes are not taken.
    /// </summary>
    public void BossActive(){
        var tasks = Array.FindAll<SCRTasksRelations.TaskItem>(ConfigLoader.TaskRelations.tasks, w=>w.task == MANTaskManager.eTypeTask.KillBoss);
        ProgressCokies.Levels.LevelsItem item = null;
        bool nextBoss = false;
        for (int i = 0; i < tasks.Length; i++) 
        {
            item =ProgressCokies.levels.GetLevelByID(tasks[i].id);
            if(item.activatedLevel && !item.won && !item.tookThePrize && !item.winRewardSalon){
                nextBoss = true;
            }
        }
            
        if(nextBoss)
        {
            DateTime boss = DateTime.UtcNow.AddHours(2);
            ScheduleNotification(IDBOSSACTIVE, SmartLocalization.MANLocalizationManager.Instance.GetWord("The boss is near! Time to finish him!") , (int)(boss - DateTime.UtcNow).TotalSeconds);
        }
    }

    /// <summary>
    /// Seconds until the tank is full are TimeLeft for the next unit plus Cooldown for each unit
    /// after it. For example, max 5 and count 2 give 3 missing units, so TimeLeft 100 and Cooldown
    /// 300 give 100 + 2*300 = 700.
    /// </summary>
    public void FuelNotification()
    {
        if (ProgressCokies.progressGame.countFuel >= (int)GlobalGame.Instance.maxCapacity)
            return;
        int maxFuel = (int)GlobalGame.Instance.maxCapacity - ProgressCokies.progressGame.countFuel;
        int second = (int)(GlobalGame.Instance.TimeLeft + ((maxFuel - 1) * GlobalGame.Instance.Cooldown));
        SetNotificationForFuel(second);
    }

    /// <summary>
    /// Picks the bought special car whose timeNextPlay is the soonest future time. IDmin is its
    /// index in shop.cars, which GetNeedFuel expects. It schedules only if the fuel estimated at
    /// that moment, current plus rounded seconds/Cooldown, is enough for that car.
    /// </summary>
    public void BossCarNotification()
    {
        var cars = Array.FindAll<ProgressCokies.Shop.Car>(ProgressCokies.shop.cars, w=> w.isSpecialCar == true && w.bought == true && w.timeNextPlay > DateTime.UtcNow);
        if(cars.Length > 0)
        {
            int IDmin = Array.FindIndex<ProgressCokies.Shop.Car>(ProgressCokies.shop.cars, w=> w == cars[0] );
            DateTime dtmin = cars[0].timeNextPlay;
            for (int i = 0; i < cars.Length; i++) 
            {

                if(cars[i].timeNextPlay < dtmin)
                {
                    dtmin = cars[i].timeNextPlay;
                    IDmin = Array.FindIndex<ProgressCokies.Shop.Car>(ProgressCokies.shop.cars, w=> w == cars[i] );
                }
            }

            int fuel = DPGameConfig.GetNeedFuel(IDmin);
            TimeSpan time = (dtmin - DateTime.UtcNow);

            int curfuel = ProgressCokies.progressGame.CountFuel + Mathf.RoundToInt( ((float)time.TotalSeconds) / GlobalGame.Instance.Cooldown);
            if(curfuel >= fuel)
            {
                SetNotificationCarBossComplete((int)(time.TotalSeconds));
            }
        }
    }

    /// <summary>
    /// Every notification goes through here with the fixed title, the delay converted from seconds
    /// to a TimeSpan.
    /// </summary>
    void ScheduleNotification(int id, string text, int time)
    {
        LocalNotification.SendNotification(id, TimeSpan.FromSeconds(time), TITLENAME, text, Color.gray, true, true, true, string.Empty, null, "default");
    }

    /// <summary>
    /// Reuses IDREADYTOBUILD, so a test replaces any pending build notification.
    /// </summary>
    public void TestNotification(float time){

        ScheduleNotification(IDREADYTOBUILD, string.Format("is time test {0}", time), (int)time);
    }

    public void CancelNotificationByID(int id)
    {
        LocalNotification.CancelNotification(id);
    }

    /// <summary>
    /// Cancelling first keeps a notification that no longer applies from lingering. Regaining focus
    /// clears everything, so none fire while the game is open.
    /// </summary>
    void OnApplicationFocus(bool focus){

		if (!focus) {
            CancelAllNotifications ();
			FuelNotification ();
			BossIsNear ();
			BossActive ();
			SetNotificationOpenFirstChest ();
			SetNotificationUpgrade ();
			SetNotificationOpenNextBox ();
            SetNotificationReadyToBuild();
            BossCarNotification();
            SetNotificationMegapacks();
			SetNotificationMegapacks500();
			SetNotificationTimeMegapacks();
			SetNotificationTimeMegapacksMinut();
		}else
			CancelAllNotifications();
	}

	public void CancelAllNotifications(){
		LocalNotification.CancelAllNotification ();
	}

	/// <summary>
	/// Before the first box is opened and before 10:00 local, it fires today at 10:00. Otherwise it
	/// fires tomorrow at 10:00.
	/// </summary>
	void SetNotificationOpenFirstChest()
	{
		if(ProgressCokies.gamesMission.countOpenBox == 0 && DateTime.Now.Hour < 10)
			SetNotificationOpenFirstChest((int)(DateTime.Today.AddHours(10) - DateTime.Now).TotalSeconds);
		else
			SetNotificationOpenFirstChest((int)(DateTime.Today.AddDays(1).AddHours(10) - DateTime.Now).TotalSeconds);
	}

	/// <summary>
	/// Runs only after one or two boxes have been opened. If the next box is already available, the
	/// reminder comes in 600 seconds. Otherwise it comes at openNextBox.
	/// </summary>
	void SetNotificationOpenNextBox()
	{
		DateTime nextBox = ProgressCokies.gamesMission.openNextBox;
		
		if(ProgressCokies.gamesMission.countOpenBox != 0 && ProgressCokies.gamesMission.countOpenBox < 3){
			if(nextBox.Ticks < DateTime.UtcNow.Ticks){
				SetNotificationOpenNextChest(600);
			}else{
				
				SetNotificationOpenNextChest((int)(nextBox - DateTime.UtcNow).TotalSeconds);
			}
			
		}
	}

	void Start () {
		
	}
}
