/*
 * Drives the game's ad layer end to end from a fresh boot in each test: rewarded-video requests
 * with their per-type caps and reset times, the menu video window that pays gold or coins, and the
 * interstitial shown after a finished race. Every test starts with Launch, which boots through
 * GlobalGame.Init with the advert window prefab ready. Restart saves the prefs, resets the player
 * loop and boots again, so caps and times are read back from storage. Time rules are tested by
 * rewriting stored timestamps or the wrapper's private last-ad time, not by waiting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Video = AdvertWrapper.eRewardVideoType;

// Rewarded videos, free coins, gold or fuel for a video, interstitials after a race.
public class AdsTests : Scene
{
    /// <summary>
    /// Two reward-type videos pay their callbacks with true, and the third finds the cap used and
    /// gets the no-video callback. The chest type is counted apart and still pays. The stored
    /// counters follow: reward ends at 0 after two paid, and chest at 3 after one.
    /// </summary>
    [Fact]
    public void RewardVideoPaysItsOwnRequestUntilTheCapThenTakesTheNoVideoPath()
    {
        Launch();
        var log = new List<string>();
        foreach (string name in new[] { "a", "b", "c" })
            Request(Video.Reward, name, log);
        Request(Video.Chest, "d", log);

        Assert.Equal(new[] { "a True", "b True", "c none", "d True" }, log);
        Assert.Equal(0, PlayerPrefs.GetInt("deadParadiseRewardAdRew"));
        Assert.Equal(3, PlayerPrefs.GetInt("deadParadiseRewardAdChest"));
        // Using the reward cap stores its reset time as text about an hour ahead; the 58 to 60
        // minute window leaves room for the time the test itself takes.
        TimeSpan reset = DateTime.Parse(PlayerPrefs.GetString("deadParadiseNextResetReward")) - DateTime.UtcNow;
        Assert.InRange(reset.TotalMinutes, 58, 60);
    }

    // The AdColony fallback: its rewarded zone's grant pays the request and counts against its cap, as Unity Ads' does.
    [Fact]
    public void AdColonyRewardPaysTheRequestAndLowersTheCap()
    {
        Launch();
        // The zone list is shared state, so the finally block clears it even when an assertion
        // fails.
        AdColony.Ads.RewardedZones.Add("YOUR_REWARD_ZONE_ID");
        try
        {
            PlayerLoop.RunFrames(1);
            var log = new List<string>();
            Request(Video.Chest, "chest", log);
            // The second grant goes back to the same pending chest callback, which is why the log
            // holds "chest True" twice and the chest counter stands at 2 after two paid videos.
            AdvertWrapper.instance.ShowRewardAdMob();
            PlayerLoop.RunFrames(1);
            Assert.Equal(new[] { "chest True", "chest True" }, log);
            Assert.Equal(2, PlayerPrefs.GetInt("deadParadiseRewardAdChest"));
        }
        finally
        {
            AdColony.Ads.RewardedZones.Clear();
        }
    }

    [Fact]
    public void UsedCapsComeBackWhenTheirResetTimeOrANewDayComes()
    {
        Launch();
        var log = new List<string>();
        // Four rounds are enough to use up the reward, chest and revive caps, while SkipBoss is
        // never requested and stays available.
        for (int i = 0; i < 4; i++)
        {
            Request(Video.Reward, "reward", log);
            Request(Video.Chest, "chest", log);
            Request(Video.Revive, "revive", log);
        }
        // The reboot checks that the used caps survive a save and a fresh start, not only the
        // in-memory state.
        Restart();
        Assert.False(AdvertWrapper.instance.CheckRewardVideo(Video.Reward));
        Assert.False(AdvertWrapper.instance.CheckRewardVideo(Video.Chest));
        Assert.False(AdvertWrapper.instance.CheckRewardVideo(Video.Revive));
        Assert.True(AdvertWrapper.instance.CheckRewardVideo(Video.SkipBoss));

        // Moving the reward reset time and the last revive video into the past frees those two
        // types; the chest cap waits for a new calendar day instead, so it stays used.
        PlayerPrefs.SetString("deadParadiseNextResetReward", DateTime.UtcNow.AddMinutes(-1).ToString());
        PlayerPrefs.SetString("deadParadiseReviveLastVideo", DateTime.UtcNow.AddHours(-1).ToString());
        Restart();
        Assert.True(AdvertWrapper.instance.CheckRewardVideo(Video.Reward));
        Assert.True(AdvertWrapper.instance.CheckRewardVideo(Video.Revive));
        Assert.False(AdvertWrapper.instance.CheckRewardVideo(Video.Chest));

        // The chest cap is keyed to a day stamp in yyyyMMdd, and stamping it yesterday counts as a
        // new day on the next boot.
        PlayerPrefs.SetString("deadParadiseRewardAdDate", DateTime.UtcNow.AddDays(-1).ToString("yyyyMMdd"));
        Restart();
        Assert.True(AdvertWrapper.instance.CheckRewardVideo(Video.Chest));
    }

    [Fact]
    public void MenuVideoGivesGoldOrCoinsAndLowersTheCapUntilNoVideoIsLeft()
    {
        Launch();
        Make<GUIUpperPanel>(items: 3).gameObject.SetActive(true);
        // The menu is disabled before its object is activated, so its own per-frame code stays
        // still while the window is driven and its video marker can be checked afterwards.
        LogicCrossMenu menu = Make<LogicCrossMenu>(items: 3);
        menu.enabled = false;
        menu.gameObject.SetActive(true);
        GUIRewardVideoWindow window = Make<GUIRewardVideoWindow>(items: 3);
        // Balances are read before the first video so the payouts can be checked as differences:
        // gold +2, coins +100 and fuel unchanged.
        int gold = ProgressCokies.shop.premMoney, coins = ProgressCokies.shop.money, fuel = ProgressCokies.progressGame.CountFuel;

        // Each Show, choice and take is one paid video; after gold and coins both charges stand at
        // 1 and the menu's video marker is off.
        window.Show(null);
        PlayerLoop.RunFrames(1);
        window.selectButtonGold.onClick.Invoke();
        Assert.True(window.takeReward.activeSelf);
        window.takeButton.onClick.Invoke();
        window.Show(null);
        window.selectButtonCoins.onClick.Invoke();
        window.takeButton.onClick.Invoke();

        Assert.False(window.gameObject.activeSelf);
        Assert.Equal(gold + 2, ProgressCokies.shop.premMoney);
        Assert.Equal(coins + 100, ProgressCokies.shop.money);
        Assert.Equal(1, ProgressCokies.progressGame.premVideo.charges);
        Assert.Equal(1, ProgressCokies.progressGame.coinVideo.charges);
        Assert.False(menu.PointObjectAdvertising.activeSelf);

        // A third video finds none left: the window shows its no-video panel, hides the take panel
        // and pays no fuel.
        window.Show(null);
        window.selectButtonFuel.onClick.Invoke();
        Assert.True(window.noVideo.activeSelf);
        Assert.False(window.takeReward.activeSelf);
        Assert.Equal(fuel, ProgressCokies.progressGame.CountFuel);
    }

    [Fact]
    public void FirstInterstitialAfterAWonRaceShowsTheSorryWindowWithAShopLink()
    {
        Launch();
        // Five wins are needed for an interstitial here (the next test shows that four are not
        // enough), and the last ad is moved six minutes back for the spacing rule.
        WinLevels(5);
        LogicHUDController hud = RaceHud();
        SixMinutesPass();
        Finish<RewardWinBox>(hud);

        // The first interstitial is the sorry window, counted once in the prefs, and the finish
        // exit button is shown under it.
        GUIAdvertWindow shown = UnityEngine.Object.FindObjectOfType<GUIAdvertWindow>();
        Assert.True(shown.sorryGuys.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("deadParadiseInterstitialShow"));
        Assert.True(hud.HUD.ExitFinich.gameObject.activeInHierarchy);

        // The shop link loads CrossMenu with the premium panel requested, and five frames cover
        // the scene load. OpenInAwake is static, so it is put back to None for the tests that
        // follow.
        shown.GoToShopBtn.onClick.Invoke();
        PlayerLoop.RunFrames(5);
        Assert.Equal("CrossMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(GUIShopPanel.eTypePanel.Premium, GUIUpperPanel.OpenInAwake);
        GUIUpperPanel.OpenInAwake = GUIShopPanel.eTypePanel.None;
    }

    [Fact]
    public void InterstitialsSkipNewPlayersAndPayersAndComeAtMostEverySixMinutes()
    {
        Launch();
        LogicHUDController hud = RaceHud();
        WinLevels(4);
        SixMinutesPass();
        // With four wins and six minutes gone, the finish shows nothing and the interstitial count
        // key is never written.
        Finish<RewardOnFinish>(hud);
        Assert.False(PlayerPrefs.HasKey("deadParadiseInterstitialShow"));

        WinLevels(1);
        // A fifth win lets one through, and a second request right after fails on the six-minute
        // spacing. Once the window is closed and the last ad is moved back, it passes again with
        // no window, since the sorry window comes only with the first.
        Assert.True(AdvertWrapper.instance.RequestInterstitialAd());
        Assert.False(AdvertWrapper.instance.RequestInterstitialAd());
        UnityEngine.Object.FindObjectOfType<GUIAdvertWindow>().closeBtn.onClick.Invoke();
        SixMinutesPass();
        Assert.True(AdvertWrapper.instance.RequestInterstitialAd());
        Assert.Null(UnityEngine.Object.FindObjectOfType<GUIAdvertWindow>());

        // With all wins cleared and one purchase saved, the player counts as a payer: after a
        // reboot and five wins the request is refused.
        foreach (ProgressCokies.Levels.LevelsItem level in ProgressCokies.levels.levelTasks) level.won = false;
        ProgressCokies.progressGame.countBuys = 1;
        ProgressCokies.Save();
        Restart();
        WinLevels(5);
        SixMinutesPass();
        Assert.False(AdvertWrapper.instance.RequestInterstitialAd());
    }

    static void Request(Video type, string name, List<string> log)
    {
        // Logs the name with the bool the paid callback receives, or "none" when the no-video
        // callback runs instead, so the log's order is the order in which the callbacks fired.
        AdvertWrapper.instance.SendRequestRewardVideoEvent(type, ok => log.Add(name + " " + ok), () => log.Add(name + " none"), name);
    }

    // The boot as GlobalGame.Init runs it, with the "sorry guys" prefab that AdvertWrapper loads.
    static void Launch()
    {
        GameObject prefab = Resources.Load<GameObject>("Logic/LoadSorryGuys");
        Fill(prefab.AddComponent<GUIAdvertWindow>(), prefab.transform, items: 3);
        GlobalGame.Init();
    }

    static void Restart()
    {
        // Saving before the loop reset keeps the prefs written during the test for the next boot
        // to read.
        PlayerPrefs.Save();
        PlayerLoop.Reset();
        Launch();
    }

    // Wins the next shipped missions not won yet, in the map's order (the tutorial aside).
    static void WinLevels(int count)
    {
        // Goes through the tasks in config order, passing over id 0. A level already won neither
        // counts nor changes, so WinLevels(1) after WinLevels(4) wins the fifth one.
        foreach (SCRTasksRelations.TaskItem task in ConfigLoader.TaskRelations.tasks)
        {
            ProgressCokies.Levels.LevelsItem level = ProgressCokies.levels.GetLevelByID(task.id);
            if (count > 0 && task.id > 0 && !level.won)
            {
                level.isOpen = level.won = true;
                count--;
            }
        }
    }

    // The clock is the machine's: the last ad is moved back instead of waiting.
    static void SixMinutesPass()
    {
        // Sets the wrapper's private last-ad time six minutes back, which the interstitial tests
        // take as enough spacing for the next one.
        Set(AdvertWrapper.instance, "loadedAdvertisement", DateTime.UtcNow.AddMinutes(-6));
    }

    static LogicHUDController RaceHud()
    {
        // The HUD is disabled before activation so its frames do nothing. Exit and reset buttons
        // are added by hand, the exit one under a hidden FinishButtons parent that the finish is
        // expected to show.
        LogicHUDController hud = Make<LogicHUDController>(items: 3);
        hud.enabled = false;
        hud.gameObject.SetActive(true);
        hud.HUD.ExitFinich = Child(Child(hud.transform, "FinishButtons").transform, "Exit").AddComponent<Button>();
        hud.HUD.ResetFinich = Child(hud.transform, "Reset").AddComponent<Button>();
        hud.HUD.ExitFinich.transform.parent.gameObject.SetActive(false);
        return hud;
    }

    // Runs the window's private Deactivate on the HUD, as the end of its reward animation does.
    static void Finish<T>(LogicHUDController hud) where T : Component
    {
        // GetMethod gives null when T has no non-public instance Deactivate, and Invoke then
        // throws. Otherwise the returned enumerator runs as a coroutine on the HUD, and one frame
        // lets it proceed.
        var deactivate = typeof(T).GetMethod("Deactivate", BindingFlags.NonPublic | BindingFlags.Instance);
        hud.StartCoroutine((IEnumerator)deactivate.Invoke(Make<T>(items: 3), null));
        PlayerLoop.RunFrames(1);
    }
}
