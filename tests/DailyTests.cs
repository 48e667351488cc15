/*
 * Builds CrossMenu windows by hand (menu logic, chest window, daily tasks, week missions and the
 * saloon) and drives them with button clicks and player-loop frames against the saved progress in
 * ProgressCokies. Every test boots with GlobalGame.Init, builds the window it needs, then taps and
 * advances frames. The builders set public fields directly and private ones through Set, and keep
 * objects inactive while wiring where start-up code must see the fields. Day changes are tested by
 * moving a stored begin date back one day and running a frame, and static fields left set by the
 * game are put back at the end of a test.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Daily chest, daily tasks, week missions, the exactor quest.
public class DailyTests : Scene
{
    /// <summary>
    /// Makes n buttons named Button0 upward; in the chest window, index i is the card that
    /// TakeBox's card argument taps.
    /// </summary>
    static Button[] Buttons(int n)
    {
        Button[] b = new Button[n];
        for (int i = 0; i < n; i++) b[i] = Child<Button>(null, "Button" + i);
        return b;
    }

    // The CrossMenu scene's menu logic and upper bar (the bar's shop panel is not in these scenes).
    static void Menu()
    {
        GameObject go = Child(null, "LogicCrossMenu");
        // The object stays inactive until the component is added and disabled, so on activation
        // its Awake runs but its Start and Update do not; the marker objects are set only
        // afterwards.
        go.SetActive(false);
        LogicCrossMenu menu = go.AddComponent<LogicCrossMenu>();
        menu.enabled = false;
        go.SetActive(true);
        menu.PointObjectAdvertising = Child(null, "Video");
        menu.PointObjectWeek = Child(null, "Week");
        menu.PointObjectBox = Child(null, "Box");
        menu.boxRenderer = Child<MeshRenderer>(null, "Chest");
        GameObject bar = Child(null, "UpperPanel");
        // The bar is wired while inactive so its start-up code sees the filled fields and the shop
        // panel, whose own object is left inactive.
        bar.SetActive(false);
        GUIUpperPanel upper = bar.AddComponent<GUIUpperPanel>();
        Fill(upper, bar.transform, 0);
        GameObject shop = Child(bar.transform, "Shop");
        shop.SetActive(false);
        upper._newShopPanel = shop.AddComponent<GUIShopMagazine>();
        bar.SetActive(true);
    }

    // The menu chest window as the CrossMenu scene holds it, with the three-card reward window.
    static GUITimerOpenNextBox Chest()
    {
        Menu();
        GUIDailyRewards rewards = Child<GUIDailyRewards>(null, "DailyRewards");
        rewards.materialsBox = new SkinnedMeshRenderer[0];
        rewards.takeAward = Child<Button>(null, "Take");
        rewards.takeAwardTint = Child<Button>(null, "TakeTint");
        // Three card buttons, matching the three cards (index 0 to 2) that TakeBox chooses from.
        rewards.boxReward = Buttons(3);
        rewards.AninChest = Child<Animator>(null, "Chest");
        rewards.AnimCardMix = Child<Animator>(null, "Mix");
        rewards.AnimTakereward = Child<Animator>(null, "TakeReward");
        rewards.CardObj = Child(null, "Card");
        rewards.ItemObj = Child(null, "Item");
        for (int i = 0; i < 3; i++) Child<Text>(rewards.ItemObj.transform, "Item" + i);
        rewards.Rewards = new GameObject[7];
        for (int i = 0; i < 7; i++) rewards.Rewards[i] = Child(null, "Reward" + i);
        rewards.contents = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            rewards.contents[i] = Child(null, "Content" + i);
            for (int j = 0; j < 11; j++) Child<Text>(rewards.contents[i].transform, "C" + j);
        }
        // Left inactive so the test can tell whether opening the chest brought it up; the last
        // step of the chest test checks that it stays hidden once no box is left.
        rewards.gameObject.SetActive(false);

        GUITimerOpenNextBox box = Child<GUITimerOpenNextBox>(null, "BoxWindow");
        box.timer = Child<Text>(null, "Timer");
        Set(box, "PriceOpenBox", Child<Text>(null, "Price"));
        // timeSkip is the minutes a skip video takes off the wait, which the chest test asserts as
        // 30.
        Set(box, "timeSkip", 30f);
        Set(box, "btnClose", Child<Button>(null, "Close"));
        Button skip = Child<Button>(null, "Skip");
        Child<Text>(skip.transform, "SkipText");
        Set(box, "skipReward", skip);
        Set(box, "openBox", Child<Button>(null, "Open"));
        Set(box, "buyBoxBtn", Child<Button>(null, "Buy"));
        Set(box, "localizedSkip", Child<SmartLocalization.Editor.LocalizedText>(null, "SkipKey"));
        Set(box, "rewards", rewards);
        Set(box, "openChest", Child<Animator>(null, "OpenChest"));
        GameObject panel = Child(box.transform, "Panel");
        panel.SetActive(false);
        Set(box, "_gameObject", panel);
        Set(box, "connectFail", Child(null, "ConnectFail"));
        GameObject[] marks = new GameObject[3];
        for (int i = 0; i < 3; i++) marks[i] = Child(Child<CanvasGroup>(null, "Slot" + i).transform, "Mark");
        Set(box, "animationOpenBox", marks);
        Set(box, "animatorSkipTime", Child<Animator>(null, "SkipTime"));
        // One frame lets the window's start-up code run before a test calls Init.
        PlayerLoop.RunFrames(1);
        return box;
    }

    // Opens the chest from the menu window and takes the card of the box tapped.
    static void TakeBox(GUITimerOpenNextBox box, string button, int card)
    {
        // Init opens the window, the chosen button (openBox or buyBoxBtn) starts the opening, the
        // card tap picks the reward and takeAward pays it. The frame counts give each step time to
        // run before the next tap.
        box.Init(() => { });
        PlayerLoop.RunFrames(2);
        Get<Button>(box, button).onClick.Invoke();
        PlayerLoop.RunFrames(5);
        GUIDailyRewards rewards = Get<GUIDailyRewards>(box, "rewards");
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

        // The first box opens free: card 1 pays 100 coins and the next box waits two hours.
        TakeBox(box, "openBox", 1);
        Assert.Equal(1, m.countOpenBox);
        Assert.Equal(money + 100, ProgressCokies.shop.Money);
        Assert.InRange((m.openNextBox - DateTime.UtcNow).TotalMinutes, 119, 120);

        // The silver box early for gold: 2 h left at 1 gold per 7.5 minutes. The window opens again though the game hid
        // its skip button, and the skip text under it, when the first box's timer had run out.
        ProgressCokies.shop.AddPremMoney(20, "test");
        // Taking one second off leaves just under two hours, so the timer reads 01:59 and the
        // price is expected to be 16, about 120 / 7.5.
        m.openNextBox = m.openNextBox.AddSeconds(-1);
        box.Init(() => { });
        PlayerLoop.RunFrames(1);
        Assert.Equal("16", Get<Text>(box, "PriceOpenBox").text);
        Assert.StartsWith("01:59:", box.timer.text);
        // OnClose shuts the window so TakeBox can open it again through Init.
        box.OnClose();
        int fuel = ProgressCokies.progressGame.CountFuel;
        TakeBox(box, "buyBoxBtn", 0);
        // Gold is 20 - 16 = 4 after the purchase, card 0 pays 5 fuel and the third box waits three
        // hours.
        Assert.Equal(4, ProgressCokies.shop.premMoney);
        Assert.Equal(fuel + 5, ProgressCokies.progressGame.CountFuel);
        Assert.InRange((m.openNextBox - DateTime.UtcNow).TotalMinutes, 179, 180);

        // A video takes timeSkip (30) minutes off the wait.
        box.Init(() => { });
        PlayerLoop.RunFrames(1);
        DateTime next = m.openNextBox;
        Get<Button>(box, "skipReward").onClick.Invoke();
        Assert.Equal(next.AddMinutes(-30), m.openNextBox);
        box.OnClose();

        // Putting the timer in the past lets the third box open free: card 2 pays 5 gold (4 to 9)
        // and the day's reward counts as claimed.
        m.openNextBox = DateTime.UtcNow.AddSeconds(-1);
        TakeBox(box, "openBox", 2);
        Assert.Equal(3, m.countOpenBox);
        Assert.True(m.claimedDayliReward);
        Assert.Equal(9, ProgressCokies.shop.premMoney);

        // The day's three boxes are taken: the chest gives nothing more.
        box.Init(() => { });
        PlayerLoop.RunFrames(1);
        Get<Button>(box, "openBox").onClick.Invoke();
        PlayerLoop.RunFrames(5);
        // With no box left the reward window never comes up, and the count stays at 3.
        Assert.False(Get<GUIDailyRewards>(box, "rewards").gameObject.activeSelf);
        Assert.Equal(3, m.countOpenBox);
    }

    static GUIDailyTaskWindow TaskWindow()
    {
        // The root is inactive while wired so the window starts with its prototype row already in
        // place under List; the two frames let the window set up its rows.
        GameObject root = Child(null, "DailyTasks");
        root.SetActive(false);
        GUIDailyTaskWindow w = root.AddComponent<GUIDailyTaskWindow>();
        w.closeBtn = Child<Button>(null, "Close");
        w.closeBtnTab = Child<Button>(null, "CloseTab");
        w.timeText = Child<Text>(null, "Time");
        GUIDailyTaskItem p = Child<GUIDailyTaskItem>(Child(root.transform, "List").transform, "Item");
        p.Description = Child<Text>(p.transform, "Description");
        p.Claim = Child<Button>(p.transform, "Claim");
        p.ProgressBar = Child<Image>(Child(p.transform, "BarBack").transform, "Bar");
        p.ProgressText = Child<Text>(p.transform, "Progress");
        p.RewardText = Child<Text>(p.transform, "Reward");
        p.CompletedText = Child(p.transform, "Completed");
        p.coinIco = Child(p.transform, "Coin");
        p.goldIco = Child(p.transform, "Gold");
        p.fuelIco = Child(p.transform, "Fuel");
        w.prototype = p;
        root.SetActive(true);
        PlayerLoop.RunFrames(2);
        return w;
    }

    /// <summary>
    /// Returns the row bound to this task object, or null when the window shows no row for it,
    /// which is how a hidden task is asserted.
    /// </summary>
    static GUIDailyTaskItem TaskItem(GUIDailyTaskWindow w, ProgressCokies.DailyTasks.DailyTaskItem task)
    {
        foreach (GUIDailyTaskItem item in w.GetComponentsInChildren<GUIDailyTaskItem>())
            if (item.dailyItem == task) return item;
        return null;
    }

    [Fact]
    public void DailyTaskIsClaimedOnceAndAllRefreshOnANewDay()
    {
        GlobalGame.Init();
        ProgressCokies.DailyTasks daily = ProgressCokies.Daily;
        // Upgrades reach 3 of 3 and missions 1 of 3, so only the upgrade row is claimable.
        daily.upgrades.count = 3;
        daily.missionPassed.count = 1;
        daily.kamikadzeKilled.count = 3;
        int money = ProgressCokies.shop.Money;
        GUIDailyTaskWindow w = TaskWindow();

        GUIDailyTaskItem upgrades = TaskItem(w, daily.upgrades);
        GUIDailyTaskItem missions = TaskItem(w, daily.missionPassed);
        Assert.True(daily.HasClaimTask());
        Assert.True(upgrades.Claim.gameObject.activeSelf);
        Assert.False(missions.Claim.gameObject.activeSelf);
        Assert.Equal("1/3", missions.ProgressText.text);
        Assert.Equal("Upgrade your car 3 times", upgrades.Description.text);
        // Kamikadze kills count only once more than two levels are won.
        Assert.Null(TaskItem(w, daily.kamikadzeKilled));

        // Claiming pays 100 coins once, counts one achieved task and turns the row to its
        // completed state, after which nothing is left to claim.
        upgrades.Claim.onClick.Invoke();
        Assert.Equal(money + 100, ProgressCokies.shop.Money);
        Assert.True(daily.upgrades.claimed);
        Assert.Equal(1, daily.dailyTasksAchieved.count);
        Assert.False(upgrades.Claim.gameObject.activeSelf);
        Assert.True(upgrades.CompletedText.activeSelf);
        Assert.False(daily.HasClaimTask());

        // The day changed since the tasks began: all start again.
        daily.beginDate = DateTime.Today.AddDays(-1);
        // One frame is enough for the window to see the older begin date, move it to today and
        // clear every count and claim.
        PlayerLoop.RunFrames(1);
        Assert.Equal(DateTime.Today, daily.beginDate);
        Assert.False(daily.upgrades.claimed);
        Assert.Equal(0, daily.upgrades.count);
        Assert.Equal(0, daily.missionPassed.count);
        Assert.True(upgrades.ProgressText.gameObject.activeSelf);
        Assert.Equal("0/3", upgrades.ProgressText.text);
    }

    static GUIWeekGameTasks WeekWindow()
    {
        // Built like the daily window on top of Menu; all eight icon fields point at one shared
        // Ico child.
        Menu();
        GameObject root = Child(null, "WeekTasks");
        root.SetActive(false);
        GUIWeekGameTasks w = root.AddComponent<GUIWeekGameTasks>();
        w.timeText = Child<Text>(null, "Time");
        w.containerObject = Child<RectTransform>(root.transform, "List");
        GUIGameMissionItem p = Child<GUIGameMissionItem>(w.containerObject, "Item");
        p.CompletedText = Child(p.transform, "Completed");
        p.Description = Child<Text>(p.transform, "Description");
        p.Claim = Child<Button>(p.transform, "Claim");
        p.ProgressBar = Child<Image>(Child(p.transform, "BarBack").transform, "Bar");
        p.ProgressText = Child<Text>(p.transform, "Progress");
        p.RewardText = Child<Text>(p.transform, "Reward");
        p.coinIco = p.goldIco = p.fuelIco = p.bparIco = p.bpdmIco = p.bpenIco = p.bpflIco = p.bpc4Ico = Child(p.transform, "Ico");
        w.prototype = p;
        w.valueTxt = Child<Text>(null, "Value");
        w.pbrComplete = Child<Image>(null, "CompleteBar");
        w.ClaimeBtn = Child<Button>(null, "ClaimAll");
        w.TextIsComplete = Child(null, "Done");
        w.pbrParent = Child(null, "BarParent");
        Set(w, "objGlow", Child(null, "Glow"));
        w.canvasAlpha = Child<CanvasGroup>(null, "Alpha");
        w.CarIsComplete = Child(null, "CarDone");
        w.ParentCar = Child(null, "Car");
        // The reward popup starts hidden and is set as the window's rewardWindows.
        GUIWeekGameReward reward = Child<GUIWeekGameReward>(null, "Reward");
        Set(reward, "_animationReward", Child<Animator>(null, "RewardAnim"));
        Set(reward, "value", Child<Text>(null, "RewardValue"));
        reward.gameObject.SetActive(false);
        w.rewardWindows = reward;
        root.SetActive(true);
        PlayerLoop.RunFrames(1);
        return w;
    }

    /// <summary>
    /// Returns the row whose saved mission has this type, or null when the day's list holds no such
    /// mission.
    /// </summary>
    static GUIGameMissionItem MissionItem(GUIWeekGameTasks w, SCRDailyMission.eTypeTask type)
    {
        foreach (GUIGameMissionItem item in w.GetComponentsInChildren<GUIGameMissionItem>())
            if (item.missionSave.typeMission == type) return item;
        return null;
    }

    [Fact]
    public void WeekMissionsPayByStageAndTheCompleteAllRewardOnce()
    {
        GlobalGame.Init();
        ProgressCokies.GameMission m = ProgressCokies.gamesMission;
        // Three missions passed meet that mission's goal before the window opens.
        m.GetMission(SCRDailyMission.eTypeTask.MissionPassed).MyValues = 3;
        // Two kamikadze rammed in a race; one that blows itself up counts nothing.
        foreach (ACTDamageObject.eTypeDamage death in new[] { ACTDamageObject.eTypeDamage.Ram, ACTDamageObject.eTypeDamage.DestroyByHimself, ACTDamageObject.eTypeDamage.Ram })
        {
            GameObject car = Child(null, "Kamikadze");
            car.SetActive(false);
            CONEnemyVehicleKamikadze enemy = car.AddComponent<CONEnemyVehicleKamikadze>();
            enemy.deathGenerators = new GenerationEventInPool[0];
            enemy.Dead(death);
        }
        // The two rams count and the self-destruct does not, so the daily counter reads 2.
        Assert.Equal(2, ProgressCokies.Daily.kamikadzeKilled.count);
        int money = ProgressCokies.shop.Money;
        GUIWeekGameTasks w = WeekWindow();
        // A claimable mission exists, but ClaimAll stays off until all missions are complete.
        Assert.True(m.HasCompliteGameMission);
        Assert.False(w.ClaimeBtn.interactable);

        // Claiming MissionPassed pays 100 coins and adds one to the Complete mission, shown as 1
        // of 2.
        MissionItem(w, SCRDailyMission.eTypeTask.MissionPassed).Claim.onClick.Invoke();
        Assert.Equal(money + 100, ProgressCokies.shop.Money);
        Assert.True(m.GetMission(SCRDailyMission.eTypeTask.MissionPassed).isComplete);
        Assert.Equal(1, m.GetMission(SCRDailyMission.eTypeTask.Complete).MyValues);
        Assert.Equal("1/2", w.valueTxt.text);

        // Two kamikadze kills pay the first stage; the second needs five.
        GUIGameMissionItem kamikadze = MissionItem(w, SCRDailyMission.eTypeTask.KamikadzeKilled);
        kamikadze.Claim.onClick.Invoke();
        ProgressCokies.GameMission.GameMissionItem k = m.GetMission(SCRDailyMission.eTypeTask.KamikadzeKilled);
        // Stage one pays 5 gold (0 to 5). With the value raised to 5, stage two pays 10 more (to
        // 15) and completes the mission, and a third tap pays nothing.
        Assert.Equal(5, ProgressCokies.shop.premMoney);
        Assert.Equal(1, k.CountComplited);
        Assert.False(k.isComplete);
        k.MyValues = 5;
        kamikadze.Claim.onClick.Invoke();
        Assert.Equal(15, ProgressCokies.shop.premMoney);
        Assert.True(k.isComplete);
        kamikadze.Claim.onClick.Invoke();
        Assert.Equal(15, ProgressCokies.shop.premMoney);
        Assert.True(w.ClaimeBtn.interactable);

        // All done: blueprints of car 4, shown in the garage.
        w.ClaimeBtn.onClick.Invoke();
        // The second tap shows that the all-complete reward is paid once: car 4 holds 10
        // blueprints, not 20, and the garage is set to show car 4.
        w.ClaimeBtn.onClick.Invoke();
        Assert.Equal(10, ProgressCokies.shop.cars[4].BluePrint);
        Assert.True(m.AllMissionComplite);
        Assert.Equal(4, GUIGarageModel.LoadToCar);
        // LoadToCar is static, so it is put back to 0 for later tests.
        GUIGarageModel.LoadToCar = 0;
    }

    [Fact]
    public void NewDayBringsTheNextDaysMissionsAndFreshChests()
    {
        GlobalGame.Init();
        ProgressCokies.GameMission m = ProgressCokies.gamesMission;
        m.countOpenBox = 3;
        m.claimedDayliReward = true;
        m.GetMission(SCRDailyMission.eTypeTask.MissionPassed).MyValues = 3;
        GUIWeekGameTasks w = WeekWindow();

        // Moving beginDate back a day and running one frame rolls the day: both day counters go up
        // by one, the chest count and claim clear, and mission values restart.
        m.beginDate = DateTime.Today.AddDays(-1);
        PlayerLoop.RunFrames(1);
        Assert.Equal(1, m.dayTask);
        Assert.Equal(1, m.daydailyreward);
        Assert.Equal(0, m.countOpenBox);
        Assert.False(m.claimedDayliReward);
        Assert.Equal(0, m.GetMission(SCRDailyMission.eTypeTask.MissionPassed).MyValues);
        // Fifty gold chests cannot be had from the open levels: the day's config swaps in enemy kills.
        Assert.Equal("Kill 50 enemies", MissionItem(w, SCRDailyMission.eTypeTask.KillEnemis).Description.text);
        Assert.Null(MissionItem(w, SCRDailyMission.eTypeTask.BoxOpenGold));

        // The week and the chest days start again.
        m.dayTask = 6;
        m.daydailyreward = 2;
        m.beginDate = DateTime.Today.AddDays(-1);
        PlayerLoop.RunFrames(1);
        // From day 6 the week counter goes to 0, and the chest day counter goes from 2 to 0.
        Assert.Equal(0, m.dayTask);
        Assert.Equal(0, m.daydailyreward);
    }

    // A task giver with its new-task mark, reward mark and tutorial hand.
    static void Giver(Transform row, GameObject go)
    {
        go.transform.SetParent(row);
        foreach (Type t in new[] { typeof(RectTransform), typeof(Button), typeof(Image), typeof(CanvasGroup) }) go.AddComponent(t);
        // The three children Mark0, Mark1 and Mark2 come in that order; the saloon tests read
        // child 0 as the new-task mark and child 1 as the reward mark.
        for (int i = 0; i < 3; i++) Child(go.transform, "Mark" + i);
    }

    // The CrossMenu scene on the saloon, under the upper bar: two mission givers and the Exactor, last in their row.
    static SaloonMan Saloon()
    {
        Menu();
        GameObject go = Child(null, "Saloon");
        // Wired while inactive: Fill populates the saloon and its prints window, and the layout
        // goes on parentGO before the givers are added.
        go.SetActive(false);
        SaloonMan s = go.AddComponent<SaloonMan>();
        Fill(s, go.transform, 0);
        FBSaloonComplete prints = Child<FBSaloonComplete>(go.transform, "Prints");
        Fill(prints, prints.transform, 0);
        Set(s, "fbcomplete", prints);
        s.transformLayout = s.parentGO.gameObject.AddComponent<GUITransformLayout>();
        for (int i = 0; i < 2; i++) Giver(s.parentGO, Child(null, "Giver" + i));
        // The Exactor's TaskGiver is added after the two plain givers, so it is last in the row.
        Giver(s.parentGO, s.TaskGiver);
        // Two dialog lines, two prize icons and two reward counts; the tests read the first of
        // each.
        for (int i = 0; i < 2; i++)
        {
            Child<Text>(s.dialogPack, "Line" + i);
            Child<RawImage>(Child(Get<GameObject>(s, "PrizeZone").transform, "Prize" + i).transform, "Icon");
            Child<Text>(Get<GameObject>(s, "TextReward").transform, "Count" + i);
        }
        Set(s, "_missionText", Child<SmartLocalization.Editor.LocalizedText>(go.transform, "MissionText"));
        s.accept.gameObject.AddComponent<CanvasGroup>();
        s.dialogWindow.SetActive(false);
        go.SetActive(true);
        // Two frames after activation let the saloon decide whether the Exactor comes, which the
        // tests assert right away.
        PlayerLoop.RunFrames(2);
        return s;
    }

    /// <summary>
    /// Taps the Exactor, waits, taps skipText and waits again; each twenty-frame wait gives the
    /// dialog time to show before the test reads it.
    /// </summary>
    static void TapExactor(SaloonMan s)
    {
        s.TaskGiver.GetComponent<Button>().onClick.Invoke();
        PlayerLoop.RunFrames(20);
        s.skipText.onClick.Invoke();
        PlayerLoop.RunFrames(20);
    }

    // The Exactor comes to the saloon for the first blueprint type that the open levels' boxes still hold.
    [Fact]
    public void ExactorQuestFromTheSaloonCollectsBlueprintsFromWinBoxesThenPays()
    {
        GlobalGame.Init();
        ProgressCokies.GameMission m = ProgressCokies.gamesMission;
        ProgressCokies.GameMission.GameMissionItem exactor = m.GetMission(SCRDailyMission.eTypeTask.Exactor);
        // gameDays 1 passes the first-day rule (the next test shows that day 0 gets no Exactor),
        // and levels 1 and 2 are the open levels whose boxes are looked at.
        m.gameDays = 1;
        foreach (int id in new[] { 1, 2 }) ProgressCokies.levels.GetLevelByID(id).isOpen = true;
        // Level 1's armour box is taken: fuel (its second kind) is asked for.
        ProgressCokies.levels.GetLevelByID(1).rewardBluePrint = 2;
        SaloonMan saloon = Saloon();
        // The Exactor is set up with kind index 1, and its giver shows the new-task mark.
        Assert.True(m.ExactorisInit);
        Assert.Equal(1, m.indexCoefExactor);
        Assert.True(saloon.TaskGiver.activeSelf);
        Assert.True(saloon.TaskGiver.transform.GetChild(0).gameObject.activeSelf);

        TapExactor(saloon);
        Assert.Equal("Bring me the blueprints.<color=#00000000></color>", saloon.dialogPack.GetChild(0).GetComponent<Text>().text);
        Assert.Equal("+500", Get<GameObject>(saloon, "TextReward").transform.GetChild(0).GetComponent<Text>().text);
        // The first accept takes the quest, and the prints window shows 0 of 1 collected.
        saloon.accept.onClick.Invoke();
        Assert.True(m.isUseExactor);
        Assert.Equal("0/1", Get<FBSaloonComplete>(saloon, "fbcomplete").need.text);
        int money = ProgressCokies.shop.Money;

        // Handing in before the blueprint is there pays nothing and shows the map for it.
        saloon.accept.onClick.Invoke();
        // A hundred frames let the saloon close and the map request go out. findBl is static and
        // names the blueprint to look for, so it is cleared afterwards.
        PlayerLoop.RunFrames(100);
        Assert.Equal("BluePrintFuel", MissionLoadMultiTasks.findBl);
        Assert.False(saloon.gameObject.activeSelf);
        Assert.Equal(money, ProgressCokies.shop.Money);
        MissionLoadMultiTasks.findBl = string.Empty;

        // Fuel blueprints from mission 6's boxes go to the quest, the one past its need to the player; armour ones to the player.
        MANBaseManager.taskId = 6;
        // taskId is static and is reset in finally, so a failed assertion cannot leave mission 6
        // set for other tests.
        try
        {
            GameObject finish = Child(null, "FinishWindow");
            finish.SetActive(false);
            RewardWinBox box = finish.AddComponent<RewardWinBox>();
            box.GetRewardFromBox();
            Assert.Equal(0, exactor.MyValues);
            Assert.Equal(2, ProgressCokies.shop.bluePrintArmor);
            box.GetRewardFromBox();
            Assert.Equal(1, exactor.MyValues);
            Assert.Equal(1, ProgressCokies.shop.bluePrintFuel);
        }
        finally { MANBaseManager.taskId = -1; }

        // Back in the saloon the Exactor waits with the reward mark and pays.
        saloon.gameObject.SetActive(true);
        PlayerLoop.RunFrames(2);
        Assert.True(saloon.TaskGiver.transform.GetChild(1).gameObject.activeSelf);
        TapExactor(saloon);
        Assert.Equal("Here is your pay.<color=#00000000></color>", saloon.dialogPack.GetChild(0).GetComponent<Text>().text);
        Assert.True(saloon.RewardTxt.gameObject.activeSelf);
        Assert.Equal("1/1", Get<FBSaloonComplete>(saloon, "fbcomplete").need.text);
        // Accepting again hands in: the quest completes, the day's Exactor count becomes 1, 500
        // coins and 10 gold are paid, and the giver leaves.
        saloon.accept.onClick.Invoke();
        Assert.True(exactor.isComplete);
        Assert.Equal(1, m.dayMissionExactor);
        Assert.Equal(money + 500, ProgressCokies.shop.Money);
        Assert.Equal(10, ProgressCokies.shop.premMoney);
        Assert.False(saloon.TaskGiver.activeSelf);
    }
    /// <summary>
    /// Deactivates and reactivates the saloon so its enable-time check runs again, then gives it
    /// two frames.
    /// </summary>
    static void Reopen(SaloonMan s)
    {
        s.gameObject.SetActive(false);
        s.gameObject.SetActive(true);
        PlayerLoop.RunFrames(2);
    }

    [Fact]
    public void ExactorReturnsUnfinishedBlueprintsOnTheNextDayAndComesOnlyFromDayTwoForBlueprintsLeft()
    {
        GlobalGame.Init();
        ProgressCokies.GameMission m = ProgressCokies.gamesMission;
        m.gameDays = 1;
        foreach (int id in new[] { 1, 2 }) ProgressCokies.levels.GetLevelByID(id).isOpen = true;
        SaloonMan saloon = Saloon();
        // With no box taken, the first kind (armour) is asked for, which is index 0.
        Assert.Equal(0, m.indexCoefExactor);
        TapExactor(saloon);
        saloon.accept.onClick.Invoke();
        // One blueprint counts as collected, but it is not handed in before the day ends.
        m.GetMission(SCRDailyMission.eTypeTask.Exactor).MyValues = 1;

        // Refresh ends the day: the collected armour print goes back to the player, and the quest
        // is dropped and its value reset to 0.
        m.Refresh();
        Assert.Equal(1, ProgressCokies.shop.bluePrintArmor);
        Assert.False(m.isUseExactor);
        Assert.False(m.ExactorisInit);
        Assert.Equal(0, m.GetMission(SCRDailyMission.eTypeTask.Exactor).MyValues);

        // No open level's boxes hold a blueprint still, or it is the first day: no Exactor.
        foreach (int id in new[] { 1, 2 }) ProgressCokies.levels.GetLevelByID(id).rewardBluePrint = 3;
        Reopen(saloon);
        Assert.False(m.ExactorisInit);
        Assert.False(saloon.TaskGiver.activeSelf);
        foreach (int id in new[] { 1, 2 }) ProgressCokies.levels.GetLevelByID(id).rewardBluePrint = 0;
        // Blueprints are left, but gameDays is 0, so there is still no Exactor.
        m.gameDays = 0;
        Reopen(saloon);
        Assert.False(m.ExactorisInit);
        Assert.False(saloon.TaskGiver.activeSelf);
    }
}
