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

// J52 Facebook, J53 Google Play Games, J54 cloud save, J55 local notifications, J56 analytics.
public class SocialTests : Scene
{
    // Builds a scene object with T on it; every empty object or component field the scene would link gets one of its own.
    static T Build<T>(Action<T> setup = null) where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        T c = go.AddComponent<T>();
        foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField))) || f.GetValue(c) != null)
                continue;
            GameObject child = new GameObject(f.Name);
            child.transform.SetParent(go.transform);
            if (f.FieldType == typeof(GameObject))
                f.SetValue(c, child.AddComponent<CanvasGroup>().gameObject);
            else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
                f.SetValue(c, child.AddComponent(f.FieldType));
        }
        if (setup != null)
            setup(c);
        go.SetActive(true);
        return c;
    }

    static GameObject Linked(Component c, string field)
    {
        object v = c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(c);
        return v is GameObject ? (GameObject)v : ((Component)v).gameObject;
    }

    static void SignedOutOfFacebook()
    {
        if (FBLeaderboard.IsUserLoggedIn)
            FBLeaderboard.LogOut();
    }

    [Fact]
    public void SettingsButtonLogsIntoFacebookAndOut()
    {
        GlobalGame.Init();
        SignedOutOfFacebook();
        SettingCrossMenu settings = Build<SettingCrossMenu>();
        PlayerLoop.RunFrames(1);
        Assert.True(Linked(settings, "SingIn").activeSelf);

        settings.FaceBookLogout.onClick.Invoke();
        PlayerLoop.RunFrames(1);
        Assert.True(FBLeaderboard.IsUserLoggedIn);
        Assert.Equal("Local Player", FBLeaderboard.CurrentUser.username);
        Assert.False(Linked(settings, "SingIn").activeSelf);
        Assert.True(Linked(settings, "Logout").activeSelf);

        settings.FaceBookLogout.onClick.Invoke();
        Assert.False(FBLeaderboard.IsUserLoggedIn);
        Assert.Null(FBLeaderboard.CurrentUser);
        Assert.True(Linked(settings, "SingIn").activeSelf);
        Assert.False(Linked(settings, "Logout").activeSelf);
    }

    [Fact]
    public void FirstFacebookConnectOnTheSplashIsRewardedOnce()
    {
        Boot boot = Boot.Build();
        PlayerLoop.RunFrames(1);
        boot.ok.onClick.Invoke();
        PlayerLoop.RunFrames(2);
        SignedOutOfFacebook();
        GUISplashScreenTap splash = UnityEngine.Object.FindObjectOfType<GUISplashScreenTap>();
        int money = ProgressCokies.shop.money, gold = ProgressCokies.shop.premMoney, fuel = ProgressCokies.progressGame.CountFuel;

        splash.fbButton.onClick.Invoke();
        PlayerLoop.RunFrames(1);
        Assert.Equal(money + 500, ProgressCokies.shop.money);
        Assert.Equal(gold + 10, ProgressCokies.shop.premMoney);
        Assert.Equal(fuel + 5, ProgressCokies.progressGame.CountFuel);
        Assert.True(splash.fbScreen.gameObject.activeSelf);
        Assert.False(splash.fbButton.gameObject.activeSelf);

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
        FBLeaderboard.LogIn();
        PlayerLoop.RunFrames(1);
        FBLeaderboard.users.Add(new FBLeaderboard.User { username = "Ann", score = Helpers.EncodeScore(new[] { 3, 1, 2, 3, 4, 1 }) });
        FBLeaderboard.BotUser.Add(new FBLeaderboard.User { username = "Bot", score = Helpers.EncodeScore(new[] { 5, 0, 4, 4, 4, 4 }) });
        try
        {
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
            FBLeaderboard.BotUser.Clear();
            FBLeaderboard.LogOut();
        }
    }

    [Fact]
    public void PhotoShareLogsInFirstThenPosts()
    {
        GlobalGame.Init();
        SignedOutOfFacebook();
        int posts = SPFacebook.Instance.Posts.Count;
        GUIPhotoWindow photo = Build<GUIPhotoWindow>();
        PlayerLoop.RunFrames(1);
        photo.content.text = "my car";
        photo.goSucces.SetActive(false);

        photo.shareButton.onClick.Invoke();
        PlayerLoop.RunFrames(1);
        Assert.True(FBLeaderboard.IsUserLoggedIn);
        Assert.Equal("my car", SPFacebook.Instance.Posts.Last());
        Assert.True(photo.goSucces.activeSelf);
        Assert.False(photo.gameObject.activeSelf);
        Assert.Equal(posts + 1, SPFacebook.Instance.Posts.Count);
        FBLeaderboard.LogOut();
    }

    static double Achieved(string id)
    {
        double percent = 0;
        Social.LoadAchievements(all => percent = all.Where(a => a.id == id).Select(a => a.percentCompleted).FirstOrDefault());
        return percent;
    }

    static long Score(string board)
    {
        long score = -1;
        Social.LoadScores(board, scores => score = scores.Select(s => s.value).DefaultIfEmpty(-1).First());
        return score;
    }

    [Fact]
    public void GooglePlayButtonSignsOutAndInAndOnlyASignedInPlayerReports()
    {
        GlobalGame.Init();
        GameWrapper.Connect();
        GooglePlayButton button = Build<GooglePlayButton>(b => b.gameObject.AddComponent<Button>());
        PlayerLoop.RunFrames(1);
        Assert.True(Linked(button, "logoutGo").activeSelf);

        button.GetComponent<Button>().onClick.Invoke();
        Assert.False(GameWrapper.isLoggedIn);
        Assert.Equal(0, PlayerPrefs.GetInt("GP_CONNENTED"));
        Assert.True(Linked(button, "loginGo").activeSelf);
        ProgressCokies.achivs.Mech1.IncreaseValue(5);
        GameWrapper.LeaderboardKillsSubmit(7);
        Assert.NotEqual(100.0, Achieved(GameWrapper.ACH_JUNIORMECH));
        Assert.NotEqual(7, Score(GameWrapper.LEADERBOARD_KILLS));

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
        Assert.Throws<Exception>(() => new ProgressCokies.Achievements.AchievementItem("Nobody").IncreaseValue(1));
    }
}
