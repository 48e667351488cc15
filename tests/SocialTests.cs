/*
 * Checks the game's links to Facebook, Google Play Games, cloud save, local notifications and
 * Amplitude analytics. Each test drives scene objects and static wrappers as the game would, then
 * reads back what was recorded. Build and Linked are small helpers over Scene's Make and Get,
 * while Achieved, Score and Delay read what Social and LocalNotification hold. Facebook login
 * state lives in FBLeaderboard statics, so tests that need a signed-out player sign out first, and
 * tests that add bots or cloud handlers remove them again in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GooglePlayGames;
using Lorvizo.Social;
using MeBlueLocalNotification;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Facebook, Google Play Games, cloud save, local notifications, analytics.
public class SocialTests : Scene
{
    // A scene object with T on it, set up and activated.
    static T Build<T>(Action<T> setup = null) where T : Component
    {
        // Make leaves the object inactive, so setup changes it before any of its components
        // starts; activation comes last.
        T c = Make<T>();
        if (setup != null)
            setup(c);
        c.gameObject.SetActive(true);
        return c;
    }

    static GameObject Linked(Component c, string field)
    {
        // The field may hold a GameObject or a component, and either way its GameObject is
        // returned. An empty field throws NullReferenceException.
        object v = Get<object>(c, field);
        return v is GameObject ? (GameObject)v : ((Component)v).gameObject;
    }

    static void SignedOutOfFacebook()
    {
        // Logs out only when FBLeaderboard reports a logged-in user.
        if (FBLeaderboard.IsUserLoggedIn)
            FBLeaderboard.LogOut();
    }

    [Fact]
    public void SettingsButtonLogsIntoFacebookAndOut()
    {
        GlobalGame.Init();
        SignedOutOfFacebook();
        // The settings panels hold the canvas groups that the menu fades.
        SettingCrossMenu settings = Build<SettingCrossMenu>(s =>
        {
            // The panels get their CanvasGroups in setup, before the menu is activated.
            foreach (GameObject panel in new[] { s.LanguagePanel, s.ControlsPanel, s.CreditsPanel, s.AudioPanel, s.TutorialPanel, s.ProgressResetPanel })
                panel.AddComponent<CanvasGroup>();
        });
        PlayerLoop.RunFrames(1);
        // One frame after starting, a signed-out player sees SingIn.
        Assert.True(Linked(settings, "SingIn").activeSelf);

        // FaceBookLogout toggles the login. From signed out, it logs in as "Local Player" within a
        // frame and swaps SingIn for Logout.
        settings.FaceBookLogout.onClick.Invoke();
        PlayerLoop.RunFrames(1);
        Assert.True(FBLeaderboard.IsUserLoggedIn);
        Assert.Equal("Local Player", FBLeaderboard.CurrentUser.username);
        Assert.False(Linked(settings, "SingIn").activeSelf);
        Assert.True(Linked(settings, "Logout").activeSelf);

        // The second click logs out at once, with no frame run, and clears CurrentUser.
        settings.FaceBookLogout.onClick.Invoke();
        Assert.False(FBLeaderboard.IsUserLoggedIn);
        Assert.Null(FBLeaderboard.CurrentUser);
        Assert.True(Linked(settings, "SingIn").activeSelf);
        Assert.False(Linked(settings, "Logout").activeSelf);
    }

    [Fact]
    public void FirstFacebookConnectOnTheSplashIsRewardedOnce()
    {
        // Boot, OK and two frames reach the splash screen; the balances are recorded only then,
        // after signing out.
        Boot boot = Boot.Build();
        PlayerLoop.RunFrames(1);
        boot.ok.onClick.Invoke();
        PlayerLoop.RunFrames(2);
        SignedOutOfFacebook();
        GUISplashScreenTap splash = UnityEngine.Object.FindObjectOfType<GUISplashScreenTap>();
        int money = ProgressCokies.shop.money, gold = ProgressCokies.shop.premMoney, fuel = ProgressCokies.progressGame.CountFuel;

        // The first connect grants 500 coins, 10 gold and 5 fuel, shows fbScreen and hides the
        // button.
        splash.fbButton.onClick.Invoke();
        PlayerLoop.RunFrames(1);
        Assert.Equal(money + 500, ProgressCokies.shop.money);
        Assert.Equal(gold + 10, ProgressCokies.shop.premMoney);
        Assert.Equal(fuel + 5, ProgressCokies.progressGame.CountFuel);
        Assert.True(splash.fbScreen.gameObject.activeSelf);
        Assert.False(splash.fbButton.gameObject.activeSelf);

        // Connecting again after a logout logs in, but an extra frame later there is still no
        // second reward.
        FBLeaderboard.LogOut();
        splash.fbButton.onClick.Invoke();
        PlayerLoop.RunFrames(1);
        Assert.True(FBLeaderboard.IsUserLoggedIn);
        PlayerLoop.RunFrames(1);
        Assert.Equal(money + 500, ProgressCokies.shop.money);
        Assert.Equal(gold + 10, ProgressCokies.shop.premMoney);
    }

    [Fact]
    public void FriendsListShowsOtherPlayersAndBotsButNotThePlayer()
    {
        GlobalGame.Init();
        SignedOutOfFacebook();
        // Logging in before the rows are added; the player's own entry must not show among them.
        FBLeaderboard.LogIn();
        PlayerLoop.RunFrames(1);
        // Ann is another player and Bot is a bot, with scores chosen so that the damage, fuel and
        // car shown differ between the two rows.
        FBLeaderboard.users.Add(new FBLeaderboard.User { username = "Ann", score = Helpers.EncodeScore(new[] { 3, 1, 2, 3, 4, 1 }) });
        FBLeaderboard.BotUser.Add(new FBLeaderboard.User { username = "Bot", score = Helpers.EncodeScore(new[] { 5, 0, 4, 4, 4, 4 }) });
        try
        {
            // The prototype row carries two car markers as its children and sits under the list;
            // after Init it is hidden and the rows show Ann, then the bot.
            GUIFriendObject prototype = Build<GUIFriendObject>(o => o.cars = new[] { new GameObject("car0"), new GameObject("car1") });
            foreach (GameObject car in prototype.cars)
                car.transform.SetParent(prototype.transform);
            GUIFriendList list = Build<GUIFriendList>(l => l.prototype = prototype);
            prototype.transform.SetParent(list.transform);
            list.Init();

            GUIFriendObject[] shown = list.FriendToArray;
            Assert.Equal(new[] { "Ann", "Bot" }, shown.Select(o => o.playerName.text).ToArray());
            Assert.Equal("2", shown[0].damageText.text);
            Assert.True(shown[0].cars[1].activeSelf);
            Assert.False(shown[0].cars[0].activeSelf);
            Assert.Equal("4", shown[1].fuelText.text);
            Assert.True(shown[1].cars[0].activeSelf);
            Assert.False(prototype.gameObject.activeSelf);
        }
        finally
        {
            // The bot list and the login are static, so they are reset even when an assert fails.
            FBLeaderboard.BotUser.Clear();
            FBLeaderboard.LogOut();
        }
    }

    static double Achieved(string id)
    {
        double percent = 0;
        // Relies on LoadAchievements calling back before it returns; an unknown id gives 0.
        Social.LoadAchievements(all => percent = all.Where(a => a.id == id).Select(a => a.percentCompleted).FirstOrDefault());
        return percent;
    }

    static long Score(string board)
    {
        long score = -1;
        // Relies on LoadScores calling back before it returns; an empty board gives -1.
        Social.LoadScores(board, scores => score = scores.Select(s => s.value).DefaultIfEmpty(-1).First());
        return score;
    }

    [Fact]
    public void GooglePlayButtonSignsOutAndInAndOnlyASignedInPlayerReports()
    {
        GlobalGame.Init();
        // Connect signs in, so after a frame the button shows logoutGo.
        GameWrapper.Connect();
        GooglePlayButton button = Build<GooglePlayButton>(b => b.gameObject.AddComponent<Button>());
        PlayerLoop.RunFrames(1);
        Assert.True(Linked(button, "logoutGo").activeSelf);

        // A click while signed in signs out, stores 0 under GP_CONNENTED and shows loginGo.
        button.GetComponent<Button>().onClick.Invoke();
        Assert.False(GameWrapper.isLoggedIn);
        Assert.Equal(0, PlayerPrefs.GetInt("GP_CONNENTED"));
        Assert.True(Linked(button, "loginGo").activeSelf);
        // Progress made while signed out reaches neither the achievement nor the kills board.
        double achieved = Achieved(GameWrapper.ACH_JUNIORMECH);
        long kills = Score(GameWrapper.LEADERBOARD_KILLS);
        ProgressCokies.achivs.Mech1.IncreaseValue(5);
        GameWrapper.LeaderboardKillsSubmit(8);
        Assert.Equal(achieved, Achieved(GameWrapper.ACH_JUNIORMECH));
        Assert.Equal(kills, Score(GameWrapper.LEADERBOARD_KILLS));

        // A second click signs in again and stores 1. The next increase then completes the
        // achievement, and each board holds what was sent after sign-in: 7 kills, not the 8 sent
        // while signed out.
        button.GetComponent<Button>().onClick.Invoke();
        Assert.True(GameWrapper.isLoggedIn);
        Assert.Equal(1, PlayerPrefs.GetInt("GP_CONNENTED"));
        Assert.True(Linked(button, "logoutGo").activeSelf);
        ProgressCokies.achivs.Mech1.IncreaseValue(1);
        GameWrapper.LeaderboardKillsSubmit(7);
        GameWrapper.LeaderboardHighscoreSubmit(1200);
        Assert.Equal(100.0, Achieved(GameWrapper.ACH_JUNIORMECH));
        Assert.Equal(7, Score(GameWrapper.LEADERBOARD_KILLS));
        Assert.Equal(1200, Score(GameWrapper.LEADERBOARD_HIGHSCORE));
        // An achievement item with a name the game does not know throws when increased.
        Assert.Throws<Exception>(() => new ProgressCokies.Achievements.AchievementItem("Nobody").IncreaseValue(1));
    }

    [Fact]
    public void CloudSaveWithMoreWonLevelsIsOfferedAndReplacesTheLocalProgress()
    {
        GlobalGame.Init();
        GameWrapper.Connect();
        Assert.False(ProgressCokies.HasCloud);
        ProgressCokies.levels.GetLevelByID(1).won = true;
        ProgressCokies.progressGame.lastid = 1;
        ProgressCokies.shop.AddPremMoney(25, "test");
        // With level 1 won and 25 gold, the cloud save is written to SavedGames/dp in the test's
        // save folder as a CloudProgress document.
        GameWrapper.SaveGameSave();
        string cloud = Path.Combine(saveDir, "SavedGames", "dp");
        Assert.Contains("<CloudProgress", File.ReadAllText(cloud));

        // The local progress is rolled back below the cloud, and the cloud window is hidden and
        // waits on OnCloudSaveAvailable.
        ProgressCokies.levels.GetLevelByID(1).won = false;
        ProgressCokies.shop.AddPremMoney(-25, "test");
        GUICloudSave window = Build<GUICloudSave>();
        PlayerLoop.RunFrames(1);
        window.gameObject.SetActive(false);
        ProgressCokies.OnCloudSaveAvailable += window.Show;
        try
        {
            // Reconnecting finds a cloud with more won levels and shows window1 with the cloud's
            // 25 gold and level.
            GameWrapper.Connect();
            Assert.True(ProgressCokies.HasCloud);
            Assert.True(window.gameObject.activeSelf && window.window1.activeSelf);
            Assert.Equal("25", window.coinsNumber.text);
            Assert.Equal("Lvl 1", window.levelNumber.text);

            // While the offer is open, a save does not overwrite the cloud file.
            string offered = File.ReadAllText(cloud);
            ProgressCokies.levels.GetLevelByID(2).won = true;
            GameWrapper.SaveGameSave();
            Assert.Equal(offered, File.ReadAllText(cloud));

            // Yes opens the confirmation in window2; No goes back to window1 and applies nothing.
            window.btnYes.onClick.Invoke();
            Assert.True(window.window2.activeSelf);
            window.btnNo.onClick.Invoke();
            Assert.True(window.window1.activeSelf);
            Assert.Equal(0, ProgressCokies.shop.premMoney);

            // Yes, then yes again, replaces the local progress with the cloud's. The loop waits up
            // to 200 frames for CrossMenu to load, then runs 30 more.
            window.btnYes.onClick.Invoke();
            window.btnYes.onClick.Invoke();
            Assert.Equal(25, ProgressCokies.shop.premMoney);
            Assert.True(ProgressCokies.levels.GetLevelByID(1).won);
            for (int i = 0; i < 200 && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "CrossMenu"; i++)
                PlayerLoop.RunFrames(1);
            PlayerLoop.RunFrames(30);
            Assert.Equal("CrossMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }
        finally
        {
            // The handler is removed, and HasCloud, which Scene does not reset, is cleared by
            // hand.
            ProgressCokies.OnCloudSaveAvailable -= window.Show;
            ProgressCokies.HasCloud = false;
        }
    }

    static double Delay(int id)
    {
        // Single throws when no notification, or more than one, has the id.
        return LocalNotification.Scheduled.Single(n => n.id == id).delay.TotalSeconds;
    }

    [Fact]
    public void LeavingTheAppSchedulesTheTimersAndComingBackCancelsThem()
    {
        GlobalGame.Init();
        NotificationWrapper notifications = NotificationWrapper.Init();
        // Three units of fuel, a two-hour upgrade just started, a chest due an hour ago and level
        // 1 won, so a megapack window is active.
        ProgressCokies.progressGame.countFuel = 3;
        ProgressCokies.progressGame.prevTimeDecrease = DateTime.UtcNow.AddSeconds(-30);
        ProgressCokies.shop.upgrades.Add(new ProgressCokies.Shop.TimersUpgrade { timerStart = DateTime.UtcNow, totalTime = 7200 });
        ProgressCokies.gamesMission.countOpenBox = 1;
        ProgressCokies.gamesMission.openNextBox = DateTime.UtcNow.AddHours(-1);
        ProgressCokies.levels.GetLevelByID(1).won = true;
        Assert.True(ConfigLoader.ShowMegapacksLevels.GetActiveWindow());

        // SendMessage calls OnApplicationFocus on the spot; losing focus schedules the notices.
        notifications.SendMessage("OnApplicationFocus", false);
        // Seconds until the tank is full from 3 units: TimeLeft to reach 4, then one cooldown per
        // unit, so with capacity 25 that is TimeLeft plus 21 cooldowns.
        float fuel = GlobalGame.Instance.TimeLeft + (GlobalGame.Instance.maxCapacity - 4) * GlobalGame.Instance.Cooldown;
        Assert.InRange(Delay(NotificationWrapper.IDFUELTANK), fuel - 2, fuel + 1);
        Assert.InRange(Delay(NotificationWrapper.IDUPGRADECOMPLETE), 7190, 7200);
        Assert.Equal(600, Delay(NotificationWrapper.IDOPENNEXTCHEST));
        // The boss notice fires at 10:00 local time, two days after today.
        Assert.InRange(Delay(NotificationWrapper.IDBOSSISNEAR), (DateTime.Today.AddDays(2).AddHours(10) - DateTime.Now).TotalSeconds - 2, (DateTime.Today.AddDays(2).AddHours(10) - DateTime.Now).TotalSeconds + 1);
        Assert.Equal("Dead Paradise", LocalNotification.Scheduled[0].title);
        Assert.InRange(Delay(NotificationWrapper.IDPEOPLESPECIALOFFER), 146180, 146190);
        Assert.InRange(Delay(NotificationWrapper.IDIDPEOPLESPECIALOFFEROTHER), 41465, 41475);
        Assert.InRange(Delay(NotificationWrapper.IDTIMESPECIAL), 82790, 82800);
        Assert.Equal("Hurry! Only 500 left.", LocalNotification.Scheduled.Single(n => n.id == NotificationWrapper.IDIDPEOPLESPECIALOFFEROTHER).message);
        Assert.Equal("Offer ends in 5 min.", LocalNotification.Scheduled.Single(n => n.id == NotificationWrapper.IDTIMESPECIALMINUT).message);

        // Coming back cancels every scheduled notice.
        notifications.SendMessage("OnApplicationFocus", true);
        Assert.Empty(LocalNotification.Scheduled);
    }

    [Fact]
    public void NotificationsSkipAFullTankAndFinishedTimers()
    {
        GlobalGame.Init();
        // A full tank schedules no refill notice, and no next-chest notice is scheduled here
        // either.
        ProgressCokies.progressGame.countFuel = (int)GlobalGame.Instance.maxCapacity;
        // The first upgrade ended two hours ago, so only the soonest running one, 900 seconds,
        // gets the single upgrade notice.
        ProgressCokies.shop.upgrades.Add(new ProgressCokies.Shop.TimersUpgrade { timerStart = DateTime.UtcNow.AddHours(-3), totalTime = 3600 });
        ProgressCokies.shop.upgrades.Add(new ProgressCokies.Shop.TimersUpgrade { timerStart = DateTime.UtcNow, totalTime = 900 });
        ProgressCokies.shop.upgrades.Add(new ProgressCokies.Shop.TimersUpgrade { timerStart = DateTime.UtcNow, totalTime = 1800 });

        NotificationWrapper.Init().SendMessage("OnApplicationFocus", false);
        Assert.DoesNotContain(LocalNotification.Scheduled, n => n.id == NotificationWrapper.IDFUELTANK || n.id == NotificationWrapper.IDOPENNEXTCHEST);
        Assert.InRange(Delay(NotificationWrapper.IDUPGRADECOMPLETE), 890, 900);
        // The first-chest notice fires at the next 10:00 local time: today if it is still before
        // ten, else tomorrow.
        DateTime tenOClock = DateTime.Today.AddDays(DateTime.Now.Hour < 10 ? 0 : 1).AddHours(10);
        Assert.InRange(Delay(NotificationWrapper.IDOPENFIRSTCHEST), (tenOClock - DateTime.Now).TotalSeconds - 2, (tenOClock - DateTime.Now).TotalSeconds + 1);
        // Clears the schedule so the next check sees only the new notices.
        LocalNotification.CancelAllNotification();

        // A tank short of full, with more than ten units in it, still gets its refill notice.
        ProgressCokies.progressGame.countFuel = 11;
        NotificationWrapper.Init().SendMessage("OnApplicationFocus", false);
        Assert.Contains(LocalNotification.Scheduled, n => n.id == NotificationWrapper.IDFUELTANK);
        LocalNotification.CancelAllNotification();
    }

    [Fact]
    public void AnalyticsGetTheEventsAndUserPropertiesWithTheirValues()
    {
        // Calls is cleared first, so the first two entries are the session setting and init.
        Amplitude.Calls.Clear();
        Boot boot = Boot.Build();
        PlayerLoop.RunFrames(1);
        boot.ok.onClick.Invoke();
        Assert.Equal(new[] { "trackSessionEvents True", "init YOUR_AMPLITUDE_API_KEY" }, Amplitude.Calls.Take(2).ToArray());
        // The cohort day is the UTC date.
        Assert.Contains("setUserProperties cohort_day=" + DateTime.UtcNow.ToString("yyyyMMdd"), Amplitude.Calls);

        int gold = ProgressCokies.shop.premMoney;
        // Spending gold logs Gold_Spend, then sends the new balance as the last call.
        ProgressCokies.shop.AddPremMoney(-5, "Skip timer");
        Assert.Equal("logEvent Gold_Spend purchase_type=Skip timer, purchase_value=5", Amplitude.Calls[Amplitude.Calls.Count - 2]);
        Assert.Equal("setUserProperties gold_balance=" + (gold - 5), Amplitude.Calls.Last());

        ProgressCokies.progressGame.countFuel = 0;
        // Without fuel the level scene is refused, and Not_Enough_Fuel is logged.
        Assert.False(MANGameManager.LoadLevelScene("Lvl_01_01"));
        Assert.Equal("logEvent Not_Enough_Fuel", Amplitude.Calls.Last());

        // Each check after a start date one day back adds 1 to days_in_game.
        ProgressCokies.progressGame.startDate = DateTime.UtcNow.AddDays(-1);
        ProgressCokies.progressGame.CheckInDays();
        ProgressCokies.progressGame.startDate = DateTime.UtcNow.AddDays(-1);
        ProgressCokies.progressGame.CheckInDays();
        // Each new day is added to the total the service holds for the player, not set from a count that a restart loses.
        Assert.Equal(new[] { "addUserProperty days_in_game=1", "addUserProperty days_in_game=1" }, Amplitude.Calls.Where(c => c.Contains("days_in_game")));
    }
}
