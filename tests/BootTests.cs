/*
 * Boots the game through Boot.Build and the splash tap, or through GlobalGame.Init, and checks
 * what a start decides from saved progress: the first scene to load, the defaults for a new player
 * and the repairs made to an older save. Tests that need a second start save progress and reset
 * the player loop between the two boots, so the second boot reads the saved data.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Boot and splash tap, save migration at the start, version label.
public class BootTests : Scene
{
    [Fact]
    public void NewPlayerIsSentToTheTutorialWithSavedProgress()
    {
        // A first start goes to the tutorial level and writes the progress under the
        // ProgressCokies key, with the first car owned and 25 fuel.
        Assert.Equal("Lvl_01_00", Boot.Build().TapThrough());
        Assert.True(PlayerPrefs.HasKey(nameof(ProgressCokies)));
        Assert.True(ProgressCokies.progressGame.showPoliticks);
        Assert.True(ProgressCokies.shop.cars[0].bought);
        Assert.Equal(25, ProgressCokies.progressGame.CountFuel);
    }

    [Fact]
    public void PlayerWhoPassedTheTutorialGoesToCrossMenu()
    {
        Boot.Build().TapThrough();
        ProgressCokies.progressGame.TutorialPassed = true;
        ProgressCokies.Save();
        PlayerLoop.Reset();

        Assert.Equal("CrossMenu", Boot.Build().TapThrough());
        Assert.True(ProgressCokies.progressGame.TutorialPassed);
    }

    [Fact]
    public void StartReLinksALevelWhoseOpenerWasWonBeforeTheUpdate()
    {
        // Level 1 is marked won while level 2 is still not activated, and the next start is
        // expected to activate level 2 from that save.
        GlobalGame.Init();
        ProgressCokies.Levels.LevelsItem opener = ProgressCokies.levels.GetLevelByID(1);
        opener.isOpen = opener.won = true;
        Assert.False(ProgressCokies.levels.GetLevelByID(2).activatedLevel);
        ProgressCokies.Save();
        PlayerLoop.Reset();

        GlobalGame.Init();
        Assert.True(ProgressCokies.levels.GetLevelByID(2).activatedLevel);
    }

    // A saved mission that the config no longer holds is logged by its saved id, and the rest of the start runs.
    [Fact]
    public void StartLogsASavedMissionTheConfigLacksAndCarriesOn()
    {
        GlobalGame.Init();
        ProgressCokies.levels.levelTasks.Add(new ProgressCokies.Levels.LevelsItem { id = 999 });
        ProgressCokies.Save();
        PlayerLoop.Reset();
        var log = new System.Collections.Generic.List<string>();
        // The handler is added after the save and reset, so the messages it collects come from the
        // second start.
        Application.logMessageReceived += (message, type) => log.Add(message);

        GlobalGame.Init();
        Assert.Contains(log, m => m.StartsWith("formation save 999 link error"));
        Assert.True(AdvertWrapper.instance.CheckRewardVideo(AdvertWrapper.eRewardVideoType.Reward));
        Assert.NotNull(DPPrices.GetCarUpgrade(1, 1, "rocket"));
    }

    [Fact]
    public void VersionLabelShowsTheBundleVersion()
    {
        GameObject label = new GameObject("Version", typeof(SetBundleVersion));
        PlayerLoop.RunFrames(1);
        Assert.Equal("Version 1.0(1.0)", label.GetComponent<Text>().text);
    }
}
