/*
 * Holds the player's whole saved progress as one serializable object. Its nested sections are
 * shop, levels, game progress, achievements, daily tasks and game missions, and each is reached
 * through a static property that goes through the shared instance. Initialize runs a full reset
 * when progressSet is false, then starts several subsystems and subscribes to the cloud-save
 * event. ResetProgress rebuilds every section to its starting state and then sets progressSet, so
 * it does not run again on later loads. Several nested classes read level, task, mission and
 * reward definitions from ConfigLoader, so that config must be loaded before any reset, refresh or
 * mission lookup runs.
 */
#pragma warning disable 0219
using System;
using System.Collections.Generic;
using static OpenAfterUpdate;
using Lorvizo.Progress;
using Lorvizo.Social;
using UnityEngine;

[Serializable]
public class ProgressCokies : ProgressBase<ProgressCokies>
{
    /// <summary>
    /// Raised from the handler that Initialize attaches to GameWrapper.OnAvailableSaveFound, after
    /// _hasCloud is set. A listener added after that moment misses the event but can still read
    /// HasCloud.
    /// </summary>
    public static Action OnCloudSaveAvailable;

    /// <summary>
    /// Each section is created by its field initializer, so a new instance has every section
    /// non-null before ResetProgress runs.
    /// </summary>
    [SerializeField] private Shop _shop = new Shop();
    [SerializeField] private Levels _levels = new Levels();
    [SerializeField] private ProgressGame _progress = new ProgressGame();
    [SerializeField] private Achievements _achivs = new Achievements();
    [SerializeField] private DailyTasks _allTasks = new DailyTasks();
    [SerializeField] private GameMission _gameMission = new GameMission();

    /// <summary>
    /// Static, so it is shared process-wide and is not part of the serialized progress. It only
    /// becomes true inside the cloud-save handler or through the HasCloud setter.
    /// </summary>
    private static bool _hasCloud;
    public static bool HasCloud { get { return _hasCloud; } set { _hasCloud = value; } } 
    /// <summary>
    /// The first-run branch depends on progressSet, which ResetProgress sets to true. The reset,
    /// the purchase restore and the cohort property therefore happen once per save.
    /// </summary>
    public override void Initialize()
    {
        if (!_progress.progressSet)
        {
            ResetProgress();
            // ResetProgress does not clear countBuys, so purchases are restored only when the save
            // has recorded no buys at all.
            if (progressGame.countBuys == 0)
                InAppManager.instance.RestorePurchases();
            // The current UTC date is formatted as yyyyMMdd and parsed into an eight-digit int,
            // equal to year times 10000 plus month times 100 plus day.
            GlobalGame.Instance.UpdateUserProperty("cohort_day", Int32.Parse(string.Format("{0:yyyyMMdd}", DateTime.UtcNow)), true);
        }
        OpensAfterUpdate.InitSaveAfterUpdate();
        DPPrices.Init();
        FBLeaderboard.Init();
        AdvertWrapper.instance.Init();

        // The lambda is not unsubscribed here. When the event fires, it sets the static flag first
        // and then relays to OnCloudSaveAvailable.
        GameWrapper.OnAvailableSaveFound += () =>
        {
            Debug.Log("Saved Data available");
            _hasCloud = true;

            if (OnCloudSaveAvailable != null)
                OnCloudSaveAvailable.Invoke();
        };
    }
    private void Start()
    {
    }
    /// <summary>
    /// Static, and it works only through the instance-backed accessors, so the shared instance must
    /// already exist. The order matters: containers are replaced first, then counters and flags are
    /// set, and then dependent subsystems are refreshed.
    /// </summary>
    public static void ResetProgress()
    {
        // Creates five empty pack slots. Pack(index) inside the loop fills each null slot with a
        // new PackItem on first access.
        levels._packs = new PackItem[5];
        // Five cars replace Shop's four-car default. Only the first is marked bought, further
        // down.
        shop.cars = new Shop.Car[]{new Shop.Car(),new Shop.Car(),new Shop.Car(),new Shop.Car(),new Shop.Car()};
        instance._allTasks = new DailyTasks();
        // SetMoney takes a delta, so passing the negative of the balance brings it to zero.
        // Because the value is not positive, no achievement or mission progress is recorded.
        shop.SetMoney(-shop.Money, "Reset Progress", "Home");
        shop.ResetPrem();
        for (int index = 0; index < levels._packs.Length; index++)
        {
            // Each pack's level array is sized from the matching entry of
            // LevelsConfig._listLocation, so that list needs at least five locations.
            levels.Pack(index)._levels = new PackItem.LevelsItem[ConfigLoader.LevelsConfig._listLocation[index]._level.Count];
            for (int i = 0; i < levels.Pack(index)._levels.Length; i++)
            {
                // Level(i) creates the LevelsItem, because the freshly allocated array holds only
                // nulls.
                PackItem.LevelsItem level = levels.Pack(index).Level(i);
                // Only the first level of the first pack starts activated. Every other level is
                // deactivated and closed.
                if (index == 0 && i == 0)
                    level.activatedLevel = true;
                else
                {
                    level.activatedLevel = false;
                    level.isOpen = false;
                }
                level.tookThePrize = false;
                level.winRewardSalon = false;
                level.WinsBluePrint = false;
                level.BoxBluePrint.BoxOne = false;
                level.BoxBluePrint.BoxTwo = false;
                level.BoxBluePrint.BoxThree = false;
                level.rewardBluePrint = 0;
                level.won = false;
                level.tasks = 0;
            }
        }
        // Removes the upgrade timers one at a time until the list is empty.
        while (shop.upgrades.Count > 0)
        {
            shop.upgrades.RemoveAt(0);
        }
        // Called before the fuel assignment below, which reads maxCapacity and addFuel from the
        // same GlobalGame instance.
        GlobalGame.Instance.UpdateMaxCapacity();
        // DateTime(1,1,1) marks an unset start date. A start date that is already set survives the
        // reset.
        if (progressGame.startDate == new DateTime(1, 1, 1))
            progressGame.startDate = DateTime.UtcNow;
        progressGame.IndexAlly = 0;
        progressGame.WatchFinishAnimation = false;
        progressGame.choosenCar = 0;
        progressGame.choosenNoBossCar = 0;
        // Going through the CountFuel setter calls UpdateTimer when the new value is lower than
        // the stored one. UpdateTimer is then also called explicitly on the next line.
        progressGame.CountFuel = (int)(GlobalGame.Instance.maxCapacity + GlobalGame.Instance.addFuel);
        GlobalGame.Instance.UpdateTimer();
        shop.bluePrint = 0;
        shop.bluePrintArmor = 0;
        progressGame.firsWindowFacebook = false;
        progressGame.secondWindowFacebook = false;
        progressGame.treeWindowsFacebook = false;
        progressGame.fourWindowsFacebook = false;
        progressGame.FirstConnectFacebook = false;
        progressGame.soundVolume = 0.5f;
        progressGame.musicVolume = 0.5f;
        progressGame.IndexAlly = 0;
        progressGame.lastMusicVolume = 0.5f;
        progressGame.lastSoundVolume = 0.5f;
        progressGame.lastid = 0;
        progressGame.lastResult = false;
        progressGame.CrossmenuPassed = false;
        progressGame.TutorialPassed = false;
        progressGame.TutorialSaloonMission = false;
        progressGame.TutorialSaloonReward = false;
        progressGame.TutorialMapStart = false;
        progressGame.showFirstGarage = false;
        progressGame.setFinishDialogues = false;
        progressGame.takeTutorialBoosters = false;
        progressGame.countBuyMegapack = 0;
        progressGame.buyMegaPacks = new List<bool>();
        progressGame.ActiveMegapacks =  new List<bool>();
        progressGame.TimeCloseMegaPack =  new List<DateTime>();
        progressGame.showTapMegapack = new List<bool>();
        progressGame.countKillBoss = 0;
        progressGame.doubleCoins = new DateTime(1, 1, 1);
        progressGame.showCollectCar = false;
        progressGame.InfinityFuel = false;
        progressGame.FinishTutorial = false;
        progressGame.usedRevives = 0;
        progressGame.TapTutorial = false;
        progressGame.lastRandomBox = -1;
        #region new code
        shop.bluePrintDamage = 0;
        shop.bluePrintFuel = 0;
        shop.bluePrintSpeed = 0;
        #endregion
        levels.Bosses = new bool[5];
        levels.activeLvl = 0;
        levels.activePack = 0;
        progressGame.controls = 1;
        // Car 0 is the owned starting car, matching choosenCar = 0 above.
        shop.cars[0].bought = true;
        // From now on, Initialize skips the first-run branch for this save.
        instance._progress.progressSet = true;
        // Clears levelTasks and activates only levels without prerequisites. It must run before
        // Daily.Refresh, because DailyTaskItem.Reset reads CountWonLevels from levelTasks, which
        // is 0 at this point.
        levels.OpenAllStartLevels();
        Daily.Refresh();
        FBLeaderboard.LogOut();
        // Refresh increments dayTask, daydailyreward and gameDays, so the following lines set them
        // back to zero.
        gamesMission.Refresh();
        gamesMission.dayTask = 0;
        gamesMission.daydailyreward = 0;
        gamesMission.claimedDayliReward = false;
        gamesMission.countOpenBox = 0;
        #region New COde
        gamesMission.FbDayMission = 0;
        gamesMission.dayMissionExactor = 0;
        gamesMission.gameDays = 0;
        #endregion
    }
    /// <summary>
    /// Every accessor below dereferences the shared instance on each call. The setters replace a
    /// whole section, and the getters return the live object, not a copy.
    /// </summary>
    public static GameMission gamesMission { get { return instance._gameMission; } }
    public static DailyTasks Daily {
        get { return instance._allTasks; }
    }
    public static Achievements achivs
    {
        get { return instance._achivs; }
        set { instance._achivs = value; }
    }
    public static Levels levels
    {
        get { return instance._levels; }
        set { instance._levels = value; }
    }

    public static ProgressGame progressGame
    {
        get { return instance._progress; }
        set { instance._progress = value; }
    }

    public static Shop shop
    {
        get { return instance._shop; }
        set { instance._shop = value; }
    }

    [Serializable]
    public class ProgressGame
    {
        //Progress Game
        public bool progressSet;
        /// <summary>
        /// Read by Initialize to decide whether to restore purchases. ResetProgress leaves it as it
        /// is.
        /// </summary>
        public int countBuys;

        //Save Game
        public DateTime startDate = new DateTime(1,1,1);
    

        public int usedRevives;
        public int choosenCar;
        public int choosenNoBossCar;
        public bool sorryShow;


        public int controls;
        /// <summary>
        /// Public backing field. Writing it directly skips the timer call made by the CountFuel
        /// setter.
        /// </summary>
        public int countFuel = 25;
        public int CountFuel { get { return countFuel;}
            set
            {
                // Only a decrease triggers UpdateTimer: going from 25 to 24 gives 1 > 0, while an
                // equal or higher value does not. The call happens before the new value is stored.
                if (countFuel - value > 0)
                    GlobalGame.Instance.UpdateTimer();
                countFuel = value;
            }        
        }
        public bool InfinityFuel;
        /// <summary>
        /// ResetProgress sets this to DateTime(1,1,1).
        /// </summary>
        public DateTime doubleCoins;
        public bool showTutorial = true;
    
        public int IndexAlly;
        public int lastid;
        public bool lastResult;
        public bool TutorialPassed;
        public bool CrossmenuPassed;
    
        public bool ShowUpgradeCar;
        public bool WatchFinishAnimation;
        public bool setFinishDialogues;
        public bool showFirstGarage;
        public bool showCollectCar;

        public bool rated;
        public bool hasCloudSave;

        public DateTime prevTimeDecrease;

        public bool firsWindowFacebook;
        public bool secondWindowFacebook;
        public bool treeWindowsFacebook;
        public bool fourWindowsFacebook;
        public bool FirstConnectFacebook;

        public bool takeTutorialBoosters;
        public bool TutorialSaloonMission;
        public bool TutorialSaloonReward;
        public bool TutorialMapStart;

        public float soundVolume = 0.5f;
        public float musicVolume = 0.5f;
        public float lastSoundVolume = 0.5f;
        public float lastMusicVolume = 0.5f;

        public int countBuyMegapack;
        public List<bool> buyMegaPacks = new List<bool>();
        /// <summary>
        /// Three slots, all false by default.
        /// </summary>
        public bool[] freeBoosters = new bool[3];
        
        public int countKillBoss;
        public List<bool> showTapMegapack = new List<bool>();
        public List<bool> showWindowMegapack = new List<bool>();
        public List<bool> ActiveMegapacks = new List<bool>();
        public List<DateTime> TimeCloseMegaPack = new List<DateTime>();
        #region new code
        public int countKills;
        public int score;
        public bool FinishTutorial;
        public WatchVideoSettings coinVideo = new WatchVideoSettings();
        public WatchVideoSettings premVideo = new WatchVideoSettings();
        public WatchVideoSettings fuelVideo = new WatchVideoSettings();
        // for Show rateUs 
        public bool ShowRateUs;
        public bool TapTutorial;
        /// <summary>
        /// -1 is the value ResetProgress also restores.
        /// </summary>
        public int lastRandomBox = -1;
        public bool showPoliticks;
        #endregion
        /// <summary>
        /// Compares the stored start date and the current UTC time as yyyyMMdd strings. When they
        /// differ, startDate moves to now and days_in_game grows by 1. A gap of several days
        /// therefore counts as one, and a start date at 23:59 followed by a call at 00:01 counts as
        /// a new day. It returns true in every case.
        /// </summary>
        public bool CheckInDays()
        {
            var oldDate = string.Format("{0:yyyyMMdd}", startDate);
            var newDate = string.Format("{0:yyyyMMdd}", DateTime.UtcNow);
            if (oldDate != newDate)
            {
                startDate = DateTime.UtcNow;
                GlobalGame.Instance.AddUserProperty("days_in_game",1);
                oldDate = newDate;
            }
            return true;
        }

        /// <summary>
        /// One instance each is kept for coin, premium and fuel videos. Each starts with two
        /// charges and a default first-watch time.
        /// </summary>
        [Serializable]
        public class WatchVideoSettings
        {
            public DateTime firstWatchVideo;
            public int charges = 2;
            
        }
    }

    [Serializable]
    public class Shop
    {
        /// <summary>
        /// Four default cars. ResetProgress replaces them with five.
        /// </summary>
        public Car[] cars = new Car[]{new Car(),new Car(),new Car(),new Car()};

        /// <summary>
        /// Changes made through SetMoney also update the coins_balance user property. Writing the
        /// field directly does not.
        /// </summary>
        [SerializeField]
        public int money;
        [SerializeField]
        public int premMoney { get; set; }
        public void ResetPrem() { premMoney = 0; }

        /// <summary>
        /// Adds a signed amount. A negative value counts as spending and logs Gold_Spend with the
        /// positive amount, so -50 logs 50. If isBuyPrem is set and lastPremBuy is non-empty, the
        /// same dictionary plus productId is also logged as Next_Buy_After_hardBuy, and the flag is
        /// cleared so only the first spend after a purchase is reported. The gold_balance property
        /// is updated for both gains and spends, and no lower bound is enforced.
        /// </summary>
        public void AddPremMoney(int value, string reason, string location = "")
        {
            premMoney += value;
            if (value < 0)
            {
                var eventDictionary2 = new Dictionary<string, object>();
                eventDictionary2.Add("purchase_type", reason);
                eventDictionary2.Add("purchase_value", -value);
                GlobalGame.Instance.LogEvent("Gold_Spend", eventDictionary2);
                if (!String.IsNullOrEmpty(lastPremBuy) && isBuyPrem)
                {
                    isBuyPrem = false;
                    eventDictionary2.Add("productId", lastPremBuy);
                    GlobalGame.Instance.LogEvent("Next_Buy_After_hardBuy", eventDictionary2);
                }
            }
            GlobalGame.Instance.UpdateUserProperty("gold_balance", premMoney, false);
        }
        public int Money
        {
            get { return money; }
        }
        /// <summary>
        /// value is a delta added to money. Only a positive delta feeds the Magnat achievement and
        /// the AssembleMoney mission, while zero or negative deltas only change the balance. The
        /// balance is updated after the achievement and mission updates.
        /// </summary>
        public void SetMoney(int value, string reason, string location)
        {
            if (value > 0)
            {
                achivs.Magnat.IncreaseValue(value);
                gamesMission.GetMission(SCRDailyMission.eTypeTask.AssembleMoney).MyValues += value;
            }
                
            money += value;
            GlobalGame.Instance.UpdateUserProperty("coins_balance", money, false);

        }
        #region add simple params defines
        public int bluePrint;
        public int bluePrintShow;
        public int bluePrintArmor;
        public int bluePrintDamage;
        public int bluePrintFuel;
        public int bluePrintSpeed;
        /// <summary>
        /// Read and cleared by AddPremMoney when it logs the first premium spend after a purchase.
        /// </summary>
        public string lastPremBuy;
        public bool isBuyPrem;
        #endregion
        /// <summary>
        /// Sums the four progress values over all cars. This gives the same total as adding each
        /// Car.CountUpgrades.
        /// </summary>
        public int CountUpgrades
        {
            get
            {
                int count = 0;
                for (int i = 0; i < cars.Length; i++)
                {
                    count+= cars[i].armorProgress;
                    count+= cars[i].damageProgress;
                    count+= cars[i].fuelProgress;
                    count+= cars[i].speedProgress;
                }
                return count;
            }
        }
        public List<TimersUpgrade> upgrades = new List<TimersUpgrade>();
        /// <summary>
        /// Returns true as soon as any timer is flagged ready or has run longer than its totalTime
        /// in seconds. For example, a timer started 90 seconds ago with totalTime 60 gives 90 &gt;
        /// 60. Exactly reaching totalTime is not enough, and an empty list returns false.
        /// </summary>
        public bool HasTimerReady()
        {
            var time = TimeSpan.Zero;
            var stopTime = 0f;
            for (int i = 0; i < upgrades.Count; i++)
            {
                time = DateTime.UtcNow - upgrades[i].timerStart;
                stopTime = (float)time.TotalSeconds;
                if (upgrades[i].ready || stopTime > upgrades[i].totalTime)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// One running upgrade timer. timerStart and totalTime (in seconds) are compared against
        /// UTC now in HasTimerReady.
        /// </summary>
        public class TimersUpgrade
        {
            public int car;
            public bool ready;
            public string key;
            public DateTime timerStart;
            public float totalTime;
        }
        [Serializable]
        public class Car
        {
            public bool bought;
            public bool building;
            public DateTime constructTime;

            public int armorProgress;
            public int speedProgress;
            public int damageProgress;
            public int fuelProgress;
            
            public bool isSpecialCar;
            public int showStars;
            public int showUpgrade;
            public DateTime timeNextPlay;
            
            public int bluePrint;
            public int bluePrintShow;
            public int showPrint;

            /// <summary>
            /// The per-car total used by CheckHasAvailable when it counts the upgrades still
            /// possible.
            /// </summary>
            public int CountUpgrades { get { return armorProgress + speedProgress + damageProgress + fuelProgress; } }

            /// <summary>
            /// Keys are matched case-sensitively. Any other key returns 0, which is the same result
            /// as a stat with no upgrades.
            /// </summary>
            public int UpgradeByKey(string key)
            {
                switch (key)
                {
                    case "Damage": return damageProgress; 
                    case "Fuel": return fuelProgress;
                    case "Speed": return speedProgress;
                    case "Armor": return armorProgress;
                }
                return 0;
            }

            /// <summary>
            /// The setter adds the change to bluePrintShow as well: going from 3 to 5 adds 2, and a
            /// decrease subtracts. Writing bluePrint directly leaves bluePrintShow unchanged.
            /// </summary>
            public int BluePrint
            {
                get { return bluePrint; }
                set
                {
                    var diff = value - bluePrint;
                    bluePrintShow += diff;
                    bluePrint = value;
                }
            }
        }
    }

    [Serializable]
    public class PackItem
    {
        [SerializeField] 
        public LevelsItem[] _levels = new LevelsItem[10];

        /// <summary>
        /// Uses activeLvl from the shared instance's Levels, not any index stored on this pack.
        /// </summary>
        public LevelsItem Level()
        {
            return Level(instance._levels.activeLvl);
        }
        /// <summary>
        /// Grows the array to i + 1 when i is past the end, copying the existing slots. For
        /// example, length 10 and i = 12 gives length 13, with slots 10 and 11 left null until
        /// requested. The requested slot is created if null, so the result is non-null for any
        /// non-negative i.
        /// </summary>
        public LevelsItem Level(int i)
        {
            if (i >= _levels.Length)
            {
                var temp = new LevelsItem[i + 1];
                Array.Copy(_levels, temp, _levels.Length);
                _levels = temp;
            }

            if (_levels[i] == null)
            {
                _levels[i] = new LevelsItem();
            }
            return _levels[i];
        }
        /// <summary>
        /// Returns the first index whose level is activated, or -1 if none is. The lambda
        /// dereferences each slot, so a null slot reached before a match throws
        /// NullReferenceException.
        /// </summary>
        public int FindActivated()
        {
            return Array.FindIndex(_levels, w => w.activatedLevel == true);
        }

        /// <summary>
        /// The XmlType attribute gives this class a distinct XML name, because Levels also nests a
        /// class called LevelsItem.
        /// </summary>
        [Serializable, System.Xml.Serialization.XmlType("PackLevelsItem")]
        public class LevelsItem
        {
            public bool won;

            public int rewardBluePrint;

            public bool WinsBluePrint;
            public RewardOnFinish.OpenBoxBluePrint BoxBluePrint = new RewardOnFinish.OpenBoxBluePrint();

            public byte tasks;
            public bool activatedLevel;
            public bool isOpen;
            public bool winRewardSalon;
            public bool tookThePrize;

            public float RecordTime;
            /// <summary>
            /// These records start at -1, while Levels.LevelsItem starts its records at 0.
            /// </summary>
            public int RecordKill = -1;
            public int RecordCombo = -1;
        }
    }

    [Serializable]
    public class DailyTasks
    {
        public DateTime beginDate;
        public bool claimedReward;
        /// <summary>
        /// Holds three indices into ConfigLoader.DailyRewards.rewards, which RefreshDailyReward
        /// overwrites.
        /// </summary>
        public int[] allRewards       = new int[3] { 0, 1, 2};
        public DailyTaskItem upgrades = new DailyTaskItem();
        public DailyTaskItem missionPassed = new DailyTaskItem();
        public DailyTaskItem chestsOpened = new DailyTaskItem();
        public DailyTaskItem launchedRockets = new DailyTaskItem();
        public DailyTaskItem fuelUsed = new DailyTaskItem();
        public DailyTaskItem motorcyclesKilled = new DailyTaskItem();
        public DailyTaskItem kamikadzeKilled = new DailyTaskItem();
        public DailyTaskItem dailyTasksAchieved = new DailyTaskItem();
        /// <summary>
        /// Builds a new array on every read, always in this fixed order. AllTasksClaimed reads it
        /// twice per iteration.
        /// </summary>
        public DailyTaskItem[] AllTasks
        { get
        {
            return new[]
            {
                upgrades,
                missionPassed,
                chestsOpened,
                launchedRockets,
                fuelUsed,
                motorcyclesKilled,
                kamikadzeKilled,
                dailyTasksAchieved
            };
            }       
        }

        /// <summary>
        /// Walks the configured tasks, skips hidden ones, and returns true for the first one whose
        /// count reaches needCount and is not yet claimed. For example, needCount 5 with count 5
        /// and claimed false returns true. CurrentCount must recognise every configured type,
        /// otherwise task is null.
        /// </summary>
        public bool HasClaimTask()
        {
            for (int i = 0; i < ConfigLoader.DailyTasks.tasks.Count; i++)
            {
                var task = CurrentCount(ConfigLoader.DailyTasks.tasks[i].type);
                if (!task.showed) continue;
                if (ConfigLoader.DailyTasks.tasks[i].needCount <= task.count && !task.claimed)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only shown tasks matter. When no task is shown, the result is true.
        /// </summary>
        public bool AllTasksClaimed()
        {
            for (var i = 0; i < AllTasks.Length; i++)
            {
                if (AllTasks[i].showed && !AllTasks[i].claimed)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Maps a task type to its counter through the static Daily accessor, which means the
        /// shared instance's tasks rather than necessarily this object. Types not listed return
        /// null.
        /// </summary>
        public DailyTaskItem CurrentCount(SCRDailyTasks.eTypeTask task)
        {
            switch (task)
            {
                case SCRDailyTasks.eTypeTask.ChestsOpened: return Daily.chestsOpened;
                case SCRDailyTasks.eTypeTask.DailyTasks: return Daily.dailyTasksAchieved;
                case SCRDailyTasks.eTypeTask.FuelUsed: return Daily.fuelUsed;
                case SCRDailyTasks.eTypeTask.KamikadzeKilled: return Daily.kamikadzeKilled;
                case SCRDailyTasks.eTypeTask.LaunchedRockets: return Daily.launchedRockets;
                case SCRDailyTasks.eTypeTask.MissionPassed: return Daily.missionPassed;
                case SCRDailyTasks.eTypeTask.MotorcycleKilled: return Daily.motorcyclesKilled;
                case SCRDailyTasks.eTypeTask.Upgrade: return Daily.upgrades;

            }
            return null;
        }
        /// <summary>
        /// beginDate is a local midnight set by Refresh, and it is compared with local Now. Days
        /// reaches 1 only once the next local day begins: 23:00 on the same day gives 0, and 00:00
        /// the next day gives 1.
        /// </summary>
        public void CheckDate()
        {
            if ((DateTime.Now - beginDate).Days >= 1)
            {
                Refresh();
            }
        }
        /// <summary>
        /// Each counter is reset from the config entry of its type. Every type must exist in
        /// ConfigLoader.DailyTasks.tasks, because Find yields null otherwise. After that, beginDate
        /// moves to today, a new reward set is drawn and the claimed flag is cleared.
        /// </summary>
        public void Refresh()
        {
            upgrades.Reset(ConfigLoader.DailyTasks.tasks.Find(w => w.type == SCRDailyTasks.eTypeTask.Upgrade));
            missionPassed.Reset(ConfigLoader.DailyTasks.tasks.Find(w => w.type == SCRDailyTasks.eTypeTask.MissionPassed));
            chestsOpened.Reset(ConfigLoader.DailyTasks.tasks.Find(w => w.type == SCRDailyTasks.eTypeTask.ChestsOpened));
            launchedRockets.Reset(ConfigLoader.DailyTasks.tasks.Find(w => w.type == SCRDailyTasks.eTypeTask.LaunchedRockets));
            fuelUsed.Reset(ConfigLoader.DailyTasks.tasks.Find(w => w.type == SCRDailyTasks.eTypeTask.FuelUsed));
            motorcyclesKilled.Reset(ConfigLoader.DailyTasks.tasks.Find(w => w.type == SCRDailyTasks.eTypeTask.MotorcycleKilled));
            kamikadzeKilled.Reset(ConfigLoader.DailyTasks.tasks.Find(w => w.type == SCRDailyTasks.eTypeTask.KamikadzeKilled));
            dailyTasksAchieved.Reset(ConfigLoader.DailyTasks.tasks.Find(w => w.type == SCRDailyTasks.eTypeTask.DailyTasks));
            beginDate = DateTime.Today;

            RefreshDailyReward();
            claimedReward = false;
        }
        /// <summary>
        /// Draws three distinct rewards without replacement from a copy of the config list, storing
        /// each one's position in the original array. With rewards A, B, C and D, drawing C stores
        /// 2 and removes C, so the next draw is from A, B and D. The config needs at least as many
        /// rewards as allRewards has slots.
        /// </summary>
        public void RefreshDailyReward()
        {
            var rewards = new List<SCRDailyRewards.RewardType>(ConfigLoader.DailyRewards.rewards);
            for (int i = 0; i < allRewards.Length; i++)
            {
                var r = rewards[(int)(UnityEngine.Random.value * rewards.Count)];
                allRewards[i] = Array.IndexOf(ConfigLoader.DailyRewards.rewards, r);
                rewards.Remove(r);
            }
        }
        [Serializable]
        public class DailyTaskItem
        {
            public int count;
            public bool claimed;
            public bool showed;
            public void Reset(TaskItem item)
            {
                // A task is shown when the won-level count is below closeTo (0 means no upper
                // limit) and above opensAfter (0 means no lower limit). For example, with
                // opensAfter 3 and closeTo 10, counts 4 to 9 show the task, while 3 and 10 do not.
                showed = ((ProgressCokies.levels.CountWonLevels < item.closeTo) || item.closeTo == 0) && ((ProgressCokies.levels.CountWonLevels > item.opensAfter) ||(item.opensAfter == 0));
                count = 0;
                claimed = false;
            }
        }
    }

    [Serializable]
    public class GameMission
    {
        /// <summary>
        /// Filled lazily by both GetMission overloads and emptied by Refresh.
        /// </summary>
        public List<GameMissionItem> AllGameMission = new List<GameMissionItem>();
        public DateTime beginDate;
        public bool claimed;
        public int dayTask;
        public int gameDays;
        #region AddNewDailyReward
        public bool claimedDayliReward;
        public int countOpenBox = 0;
        public int daydailyreward;
        public DateTime openNextBox;
        #endregion
        #region New Code
        public int FbDayMission;
        public int dayMissionExactor;
        public bool isUseExactor;
        public bool ExactorisInit;
        public int indexCoefExactor;
        #endregion
        /// <summary>
        /// Looks a mission up by index. A missing one is created with its type taken from
        /// ConfigLoader.DailyMission for that index, then stored.
        /// </summary>
        public GameMissionItem GetMission(int index)
        {
            var item = AllGameMission.Find(w => w.indexMission == index);
            if (item == null)
            {
                var newMission = new GameMissionItem();
                var mission = ConfigLoader.DailyMission.GetMission(index);
                newMission.indexMission = index;
                newMission.typeMission = mission.typeTask;
                item = newMission;
                AllGameMission.Add(newMission);
            }
            return item;
        }

        /// <summary>
        /// Looks a mission up by type, taking the first match. A missing one gets an index one
        /// above the highest existing index, or 0 when the list is empty: indices 0 and 3 give 4.
        /// </summary>
        public GameMissionItem GetMission(SCRDailyMission.eTypeTask type)
        {
            var item = AllGameMission.Find(w => w.typeMission == type);

            if (item == null)
            {
                var newMission = new GameMissionItem();
                var index = -1;
                for (int i = 0; i < AllGameMission.Count; i++)
                {
                    if (AllGameMission[i].indexMission > index)
                        index = AllGameMission[i].indexMission;
                }
                index++;
                newMission.indexMission = index;
                newMission.typeMission = type;
                item = newMission;
                AllGameMission.Add(newMission);
            }
            return item;
        }
        /// <summary>
        /// Fetches the Exactor item before clearing the list, so unconverted Exactor progress can
        /// be credited first. If the item did not exist, it is created with MyValues 0 and nothing
        /// is credited.
        /// </summary>
        public void Refresh()
        {
            dayTask++;
            countOpenBox = 0;
            var item = GetMission(SCRDailyMission.eTypeTask.Exactor);

            if (isUseExactor && ExactorisInit && !item.isComplete && item.MyValues != 0 )
            {
                var sizeExactors = ConfigLoader.UniqueMission.listMission.Count;

                // The mission is picked by dayMissionExactor modulo the list size: 7 missions and
                // a value of 9 select index 2. These fields are read through the shared instance's
                // gamesMission.
                var current = ConfigLoader.UniqueMission.listMission[ProgressCokies.gamesMission.dayMissionExactor % sizeExactors];
                // The value is credited to the blueprint counter named by the element.
                // BluePrintEngine goes to bluePrintSpeed, and unmatched names credit nothing.
                switch (current.needElements[ProgressCokies.gamesMission.indexCoefExactor].BluePrintNeed)
                {
                    case "BluePrintArmor":ProgressCokies.shop.bluePrintArmor += item.MyValues; break;
                    case "BluePrintFuel":ProgressCokies.shop.bluePrintFuel += item.MyValues; break;
                    case "BluePrintDamage":ProgressCokies.shop.bluePrintDamage += item.MyValues; break;
                    case "BluePrintEngine":ProgressCokies.shop.bluePrintSpeed += item.MyValues; break;
                }
            }
            AllGameMission.Clear();
            daydailyreward++;
            beginDate = DateTime.Today;
            claimedDayliReward = false;
            openNextBox = DateTime.UtcNow;

            claimed = false;
            isUseExactor = false;
            ExactorisInit = false;
            gameDays++;
            indexCoefExactor = 0;
            // dayTask wraps to 0 at the number of configured days: with 7 days, 6 becomes 7 and
            // then 0.
            if (dayTask >= ConfigLoader.WeekMission.days.Count)
                dayTask = 0;
            // Instead of wrapping to 0, the index falls back to three before the end. With 10
            // rewards, 9 becomes 10, which is set to 7, so the index then cycles through 7, 8 and
            // 9.
            if (daydailyreward >= ConfigLoader.DailyRewardNew.listRewards.Count)
                daydailyreward = ConfigLoader.DailyRewardNew.listRewards.Count - 3;


        }

        /// <summary>
        /// Checks whether enough work remains to complete a mission. For each box type, it counts
        /// levels that still have fewer wins than that box's threshold. For upgrades, it assumes 16
        /// per car: 5 cars with 30 upgrades leave 80 - 30 = 50 to compare with needCount. Any other
        /// type returns true.
        /// </summary>
        public bool CheckHasAvailable(SCRDailyMission.eTypeTask task, int needCount)
        {
            switch (task)
            {
                case SCRDailyMission.eTypeTask.BoxOpenGold:
                    return ProgressCokies.levels.levelTasks.FindAll(obj => obj.countWon < 3).Count >= needCount;
                case SCRDailyMission.eTypeTask.BoxOpenSilver:
                    return ProgressCokies.levels.levelTasks.FindAll(obj => obj.countWon < 2).Count >= needCount;
                case SCRDailyMission.eTypeTask.BoxOpenWood:
                    return ProgressCokies.levels.levelTasks.FindAll(obj => obj.countWon < 1).Count >= needCount;
                case SCRDailyMission.eTypeTask.Upgrade:
                    var cUpgrades = 0;
                    for (int i = 0; i < ProgressCokies.shop.cars.Length; i++)
                    {
                        cUpgrades += ProgressCokies.shop.cars[i].CountUpgrades;
                       
                    }
                    return  ProgressCokies.shop.cars.Length*16 - cUpgrades >= needCount;
            }
            return true;
        }

        /// <summary>
        /// True if today's week mission list has a mission that is not complete whose progress
        /// reaches the target at index CountComplited, skipping CompliteFBFriend and Exactor.
        /// GetMission creates missing entries as a side effect. needValue must have an entry at
        /// CountComplited.
        /// </summary>
        public bool HasCompliteGameMission
        {
            get
            {
                var item = ConfigLoader.WeekMission.days[ProgressCokies.gamesMission.dayTask];
                var subItem = item.missions;
                for (var i = 0; i < subItem.Count; i++)
                {
                    var currentSubItem = subItem[i];
                    var itemMission = GetMission(currentSubItem.typeTask);
                    if (!itemMission.isComplete
                        && (itemMission.MyValues >= currentSubItem.needValue[itemMission.CountComplited]) 
                        && (currentSubItem.typeTask != SCRDailyMission.eTypeTask.CompliteFBFriend) && (currentSubItem.typeTask != SCRDailyMission.eTypeTask.Exactor))
                        return true;
                }
                return false;

            }
        }

        /// <summary>
        /// Counts the completed missions among today's list, excluding CompliteFBFriend and
        /// Exactor. An empty filtered list yields true, since 0 equals 0.
        /// </summary>
        public bool AllMissionComplite
        {
            get
            {
                var item = ConfigLoader.WeekMission.days[ProgressCokies.gamesMission.dayTask];
                var subItem = item.missions.FindAll(w => w.typeTask != SCRDailyMission.eTypeTask.CompliteFBFriend && w.typeTask != SCRDailyMission.eTypeTask.Exactor);
                var cCompliteSubItems = 0;
                for (var i = 0; i < subItem.Count; i++)
                {
                    if (ProgressCokies.gamesMission.GetMission(subItem[i].typeTask).isComplete)
                        cCompliteSubItems++;
                }
                return cCompliteSubItems == subItem.Count;
            }
        }

        [Serializable]
        public class GameMissionItem
        {
            public int indexMission;
            public SCRDailyMission.eTypeTask typeMission;
            /// <summary>
            /// Used as the index into the config's needValue list when HasCompliteGameMission
            /// checks progress.
            /// </summary>
            public int CountComplited;
            public bool isComplete;
            public int MyValues;
        }
    }

    [Serializable]
    public class Levels
    {
        public PackItem[] _packs = new PackItem[5];
        /// <summary>
        /// Level records keyed by id and built from ConfigLoader.TaskRelations. They are separate
        /// from the per-pack arrays in _packs.
        /// </summary>
        public List<LevelsItem> levelTasks = new List<LevelsItem>();
        public int activePack;
        public int activeLvl;
        public bool[] Bosses = new bool[5];
        /// <summary>
        /// Uses activePack from the shared instance's Levels, not necessarily from this object.
        /// </summary>
        public PackItem Pack()
        {
            return Pack(instance._levels.activePack);
        }

        /// <summary>
        /// Grows and fills slots the same way PackItem.Level does. For any non-negative i, the
        /// result is non-null.
        /// </summary>
        public PackItem Pack(int i)
        {
            if (i >= _packs.Length)
            {
                var temp  = new PackItem[i + 1];
                Array.Copy(_packs,temp,_packs.Length);
                _packs = temp;
            }

            if (_packs[i] == null)  
            {
                _packs[i] = new PackItem();
            }
            return _packs[i];
        }

        /// <summary>
        /// Counts only levels that meet all five conditions: not activated, won, open, prize taken
        /// and salon reward won.
        /// </summary>
        public int CountWinsLevels
        {
            get
            {
                var count = 0;
                for (var i = 0; i < levelTasks.Count; i++)
                {
                   if(!levelTasks[i].activatedLevel && levelTasks[i].won && levelTasks[i].isOpen && levelTasks[i].tookThePrize && levelTasks[i].winRewardSalon)
                        count++;
                }
                return count;
            }
        }
        /// <summary>
        /// Counts levels with the won flag set, so repeated wins of one level count once.
        /// CountWonTotal sums those repeats.
        /// </summary>
        public int CountWonLevels
        {
            get
            {
                var count = 0;  //Has won
                for (var i = 0; i < levelTasks.Count; i++)
                {
                    count += levelTasks[i].won ? 1 : 0;
                }
                return count;
            }
        }
        /// <summary>
        /// Returns the highest map number among won levels, parsing indexMapNumber as an int and
        /// skipping values that do not parse. For example, "3", "12" and "x" give 12, and -1 means
        /// none.
        /// </summary>
        public int MaxWinLevel
        {
            get
            {
                var count = -1;
                for (var i = 0; i < levelTasks.Count; i++)
                {
                    int id;
                    if(levelTasks[i].won && int.TryParse(ConfigLoader.TaskRelations.Task(levelTasks[i].id).indexMapNumber, out id))
                    {
                        if (id > count) count = id;
                    }
                }
                return count;
            }
        }
        public int CountWonTotal
        {
            get
            {
                var count = 0;  //Has won
                for (var i = 0; i < levelTasks.Count; i++)
                {
                    count += levelTasks[i].countWon;
                }
                return count;
            }
        }
        public int CountLosesTotal
        {
            get
            {
                var count = 0;
                for (var i = 0; i < levelTasks.Count; i++)
                {
                    count += levelTasks[i].loses;
                }
                return count;
            }
        }
        /// <summary>
        /// Marks the active pack's level both activated and open, then saves straight away.
        /// </summary>
        public bool OpenLvl(int level)
        {
            var item = Pack().Level(level);
            if (item != null)
            {
                item.activatedLevel = true;
                item.isOpen = true;
                GameWrapper.SaveGameSave();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Reapplies unlocks for every level that is both activated and won, by removing its id
        /// from other levels' prerequisite lists.
        /// </summary>
        public void CheckAfterSave()
        {
            var levels = levelTasks.FindAll(w=> w.activatedLevel && w.won);
            for (int i = 0; i < levels.Count; i++)
            {
                CheckActivatedAfterWon(levels[i].id);
            }
        }
        /// <summary>
        /// Finds or creates the record for an id. A new record gets a copy of the config openBy
        /// list and is stored. If the id is missing from config, null is returned and nothing is
        /// added.
        /// </summary>
        public LevelsItem GetLevelByID (int id)
        {
            var item = levelTasks.Find(w=> w.id == id);
            if (item == null)
            {
                item = new LevelsItem(id);
                item.opensBy = new List<int>();
                var levelItem = Array.Find(ConfigLoader.TaskRelations.tasks, w => w.id == id);

                if (levelItem == null)
                    return null;

                item.opensBy.AddRange(levelItem.openBy);
                levelTasks.Add(item);
            }
            return item;
        }

        [Serializable]
        public class LevelsItem // Логика по открытию уровней
        {
            public int id;
            public bool won;
            public int countWon;
            public int loses;
            public int rewardBluePrint;

            public List<int> opensBy;
            public int openProgress;

            public bool WinsBluePrint;
            public RewardOnFinish.OpenBoxBluePrint BoxBluePrint = new RewardOnFinish.OpenBoxBluePrint();

            public byte tasks;
            public bool activatedLevel;
            public bool isOpen;
            public bool winRewardSalon;
            public bool tookThePrize;
            public float RecordTime;
            public int RecordKill;
            public int RecordCombo;
            public LevelsItem()
            {
            }
            public LevelsItem(int id)
            {
                this.id = id;
            }
        }

        /// <summary>
        /// Removes the won id from every configured level's prerequisites. A level is activated
        /// only when its list becomes empty during this call, so levels that never had
        /// prerequisites are not touched. With opensBy [4, 7], winning 4 leaves [7] and the level
        /// stays locked; winning 7 empties the list, activates the level and saves. Records are
        /// also created for all configured levels.
        /// </summary>
        public void CheckActivatedAfterWon(int id)
        {
            var tasks = ConfigLoader.TaskRelations.tasks;
            for (int i = 0; i < tasks.Length; i++)
            {
                var item = GetLevelByID(tasks[i].id);
                int oldLen = item.opensBy.Count;
                item.opensBy.RemoveAll(w=> w == id);
                if (item.opensBy.Count == 0 && oldLen != 0)
                {
                    item.activatedLevel = true;
                    GameWrapper.SaveGameSave();
                }
            }
        }
        /// <summary>
        /// Drops every level record, then recreates records only for levels with an empty openBy
        /// list, which are activated.
        /// </summary>
        internal void OpenAllStartLevels()
        {
            levelTasks.Clear();
            // open all levels which @openBy.Length == 0;
            var tasks = ConfigLoader.TaskRelations.tasks;
            for (int i = 0; i < tasks.Length; i++)
            {
                if (tasks[i].openBy.Length == 0)
                    GetLevelByID(tasks[i].id).activatedLevel = true;
            }

        }
        /// <summary>
        /// True if any record has isOpen set. With no records, it is false.
        /// </summary>
        public bool HasOpenedLevel
        {
            get
            {
                for (int i = 0; i < levelTasks.Count; i++)
                    if (levelTasks[i].isOpen)
                        return true;
                return false;
            }

        }
    }

    /// <summary>
    /// Each achievement carries its name from construction. Magnat is increased by Shop.SetMoney.
    /// </summary>
    [Serializable]
    public class Achievements
    {
        public AchievementItem Mech1 = new AchievementItem("JuniorMechanic");
        public AchievementItem Mech2 = new AchievementItem("TraineeMechanic");
        public AchievementItem Mech3 = new AchievementItem("SeniorMechanic");

        public AchievementItem RoadRoller = new AchievementItem("RoadRoller");

        public AchievementItem Rocket1 = new AchievementItem("Rocketeer");
        public AchievementItem Rocket2 = new AchievementItem("Hunter");

        public AchievementItem Champion = new AchievementItem("Champion");
        public AchievementItem Magnat = new AchievementItem("Magnat");

        public AchievementItem Defend1 = new AchievementItem("Defend1");
        public AchievementItem Defend2 = new AchievementItem("Defend2");
        public AchievementItem Defend3 = new AchievementItem("Defend3");

        public AchievementItem Boss1 = new AchievementItem("Strongman");
        public AchievementItem Boss2 = new AchievementItem("Fireman");
        public AchievementItem Boss3 = new AchievementItem("Unstoppable");
        public AchievementItem Boss4 = new AchievementItem("Decuman");
        public AchievementItem Boss5 = new AchievementItem("Juggernaut");

        [Serializable]
        public class AchievementItem
        {
            public string name;

            public int currentCount;
            public bool activated;

            #region maybe load from file
            /// <summary>
            /// Private and not assigned anywhere in the code shown. CheckComplete compares
            /// currentCount against it.
            /// </summary>
            private float _needCount;
            #endregion
            /// <summary>
            /// Parameterless constructor available to serializers. The name stays null until it is
            /// set.
            /// </summary>
            public AchievementItem() { }
            public AchievementItem(string name)
            {
                this.name = name;
              
            }

            /// <summary>
            /// Adds to the running count, reports the item to GameWrapper, and then runs the local
            /// completion check. Once activated is set, it is never cleared here.
            /// </summary>
            public void IncreaseValue(int count)
            {
                currentCount += count;
                GameWrapper.CheckAchievementForCompletion(this);
                CheckComplete();
            }
            void CheckComplete()
            {
                if (currentCount >= _needCount)
                {
                    activated = true;
                }
            }
        }
    }
}
