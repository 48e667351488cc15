using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// J23 daily chest, J24 daily tasks, J25 week missions, J26 the exactor quest.
public class DailyTests : Scene
{
    static T Add<T>(string name, Transform parent = null) where T : Component
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent);
        return go.AddComponent<T>();
    }

    static GameObject Go(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent);
        return go;
    }

    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    static Button[] Buttons(int n)
    {
        Button[] b = new Button[n];
        for (int i = 0; i < n; i++) b[i] = Add<Button>("Button" + i);
        return b;
    }

    static void Menu()
    {
        GameObject go = Go("LogicCrossMenu");
        go.SetActive(false);
        LogicCrossMenu menu = go.AddComponent<LogicCrossMenu>();
        menu.enabled = false;
        go.SetActive(true);
        menu.PointObjectAdvertising = Go("Video");
        menu.PointObjectWeek = Go("Week");
        menu.PointObjectBox = Go("Box");
        menu.boxRenderer = Add<MeshRenderer>("Chest");
    }

    // The menu chest window as the CrossMenu scene holds it, with the three-card reward window.
    static GUITimerOpenNextBox Chest()
    {
        Menu();
        GUIDailyRewards rewards = Add<GUIDailyRewards>("DailyRewards");
        rewards.materialsBox = new SkinnedMeshRenderer[0];
        rewards.takeAward = Add<Button>("Take");
        rewards.takeAwardTint = Add<Button>("TakeTint");
        rewards.boxReward = Buttons(3);
        rewards.AninChest = Add<Animator>("Chest");
        rewards.AnimCardMix = Add<Animator>("Mix");
        rewards.AnimTakereward = Add<Animator>("TakeReward");
        rewards.CardObj = Go("Card");
        rewards.ItemObj = Go("Item");
        for (int i = 0; i < 3; i++) Add<Text>("Item" + i, rewards.ItemObj.transform);
        rewards.Rewards = new GameObject[7];
        for (int i = 0; i < 7; i++) rewards.Rewards[i] = Go("Reward" + i);
        rewards.contents = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            rewards.contents[i] = Go("Content" + i);
            for (int j = 0; j < 11; j++) Add<Text>("C" + j, rewards.contents[i].transform);
        }
        rewards.gameObject.SetActive(false);

        GUITimerOpenNextBox box = Add<GUITimerOpenNextBox>("BoxWindow");
        box.timer = Add<Text>("Timer");
        Set(box, "PriceOpenBox", Add<Text>("Price"));
        Set(box, "timeSkip", 30f);
        Set(box, "btnClose", Add<Button>("Close"));
        Button skip = Add<Button>("Skip");
        Add<Text>("SkipText", skip.transform);
        Set(box, "skipReward", skip);
        Set(box, "openBox", Add<Button>("Open"));
        Set(box, "buyBoxBtn", Add<Button>("Buy"));
        Set(box, "localizedSkip", Add<SmartLocalization.Editor.LocalizedText>("SkipKey"));
        Set(box, "rewards", rewards);
        Set(box, "openChest", Add<Animator>("OpenChest"));
        GameObject panel = Go("Panel", box.transform);
        panel.SetActive(false);
        Set(box, "_gameObject", panel);
        Set(box, "connectFail", Go("ConnectFail"));
        GameObject[] marks = new GameObject[3];
        for (int i = 0; i < 3; i++) marks[i] = Go("Mark", Add<CanvasGroup>("Slot" + i).transform);
        Set(box, "animationOpenBox", marks);
        Set(box, "animatorSkipTime", Add<Animator>("SkipTime"));
        PlayerLoop.RunFrames(1);
        return box;
    }

    static Button Btn(GUITimerOpenNextBox box, string name)
    {
        return (Button)typeof(GUITimerOpenNextBox).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
    }

    // Opens the chest from the menu window and takes the card of the box tapped.
    static void TakeBox(GUITimerOpenNextBox box, string button, int card)
    {
        box.Init(() => { });
        PlayerLoop.RunFrames(2);
        Btn(box, button).onClick.Invoke();
        PlayerLoop.RunFrames(5);
        GUIDailyRewards rewards = (GUIDailyRewards)typeof(GUITimerOpenNextBox).GetField("rewards", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
        rewards.boxReward[card].onClick.Invoke();
        PlayerLoop.RunFrames(5);
        rewards.takeAward.onClick.Invoke();
        PlayerLoop.RunFrames(2);
    }

    [Fact]
    public void DailyChestGivesThreeBoxesWithTimersAndSkips()
    {
        GlobalGame.Init();
        GUITimerOpenNextBox box = Chest();
        ProgressCokies.GameMission m = ProgressCokies.gamesMission;
        int money = ProgressCokies.shop.Money;

        TakeBox(box, "openBox", 1);
        Assert.Equal(1, m.countOpenBox);
        Assert.Equal(money + 100, ProgressCokies.shop.Money);
        Assert.InRange((m.openNextBox - DateTime.UtcNow).TotalMinutes, 119, 120);

        // The silver box early for gold: 2 h left at 1 gold per 7.5 minutes.
        ProgressCokies.shop.AddPremMoney(20, "test");
        box.Init(() => { });
        PlayerLoop.RunFrames(1);
        Assert.Equal("16", ((Text)typeof(GUITimerOpenNextBox).GetField("PriceOpenBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box)).text);
        Assert.StartsWith("01:59:", box.timer.text);
        box.OnClose();
        int fuel = ProgressCokies.progressGame.CountFuel;
        TakeBox(box, "buyBoxBtn", 0);
        Assert.Equal(4, ProgressCokies.shop.premMoney);
        Assert.Equal(fuel + 5, ProgressCokies.progressGame.CountFuel);
        Assert.InRange((m.openNextBox - DateTime.UtcNow).TotalMinutes, 179, 180);

        // A video takes timeSkip (30) minutes off the wait.
        box.Init(() => { });
        PlayerLoop.RunFrames(1);
        DateTime next = m.openNextBox;
        Btn(box, "skipReward").onClick.Invoke();
        Assert.Equal(next.AddMinutes(-30), m.openNextBox);
        box.OnClose();

        m.openNextBox = DateTime.UtcNow.AddSeconds(-1);
        TakeBox(box, "openBox", 2);
        Assert.Equal(3, m.countOpenBox);
        Assert.True(m.claimedDayliReward);
        Assert.Equal(9, ProgressCokies.shop.premMoney);

        // The day's three boxes are taken: the chest gives nothing more.
        TakeBox(box, "openBox", 0);
        Assert.Equal(3, m.countOpenBox);
        Assert.Equal(9, ProgressCokies.shop.premMoney);
    }
}
