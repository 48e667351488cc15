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

    static T Get<T>(object target, string field)
    {
        return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
    }

    static Button[] Buttons(int n)
    {
        Button[] b = new Button[n];
        for (int i = 0; i < n; i++) b[i] = Add<Button>("Button" + i);
        return b;
    }

    // The CrossMenu scene's menu logic and upper bar (the bar's shop panel is not in these scenes).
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
        GameObject bar = Go("UpperPanel");
        bar.SetActive(false);
        GUIUpperPanel upper = Wire(bar.AddComponent<GUIUpperPanel>());
        GameObject shop = Go("Shop", bar.transform);
        shop.SetActive(false);
        upper._newShopPanel = shop.AddComponent<GUIShopMagazine>();
        bar.SetActive(true);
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

    // Opens the chest from the menu window and takes the card of the box tapped.
    static void TakeBox(GUITimerOpenNextBox box, string button, int card)
    {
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

        TakeBox(box, "openBox", 1);
        Assert.Equal(1, m.countOpenBox);
        Assert.Equal(money + 100, ProgressCokies.shop.Money);
        Assert.InRange((m.openNextBox - DateTime.UtcNow).TotalMinutes, 119, 120);

        // The silver box early for gold: 2 h left at 1 gold per 7.5 minutes.
        ProgressCokies.shop.AddPremMoney(20, "test");
        m.openNextBox = m.openNextBox.AddSeconds(-1);
        box.Init(() => { });
        PlayerLoop.RunFrames(1);
        Assert.Equal("16", Get<Text>(box, "PriceOpenBox").text);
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
        Get<Button>(box, "skipReward").onClick.Invoke();
        Assert.Equal(next.AddMinutes(-30), m.openNextBox);
        box.OnClose();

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
        Assert.False(Get<GUIDailyRewards>(box, "rewards").gameObject.activeSelf);
        Assert.Equal(3, m.countOpenBox);
    }

    static GUIDailyTaskWindow TaskWindow()
    {
        GameObject root = Go("DailyTasks");
        root.SetActive(false);
        GUIDailyTaskWindow w = root.AddComponent<GUIDailyTaskWindow>();
        w.closeBtn = Add<Button>("Close");
        w.closeBtnTab = Add<Button>("CloseTab");
        w.timeText = Add<Text>("Time");
        GUIDailyTaskItem p = Add<GUIDailyTaskItem>("Item", Go("List", root.transform).transform);
        p.Description = Add<Text>("Description", p.transform);
        p.Claim = Add<Button>("Claim", p.transform);
        p.ProgressBar = Add<Image>("Bar", Go("BarBack", p.transform).transform);
        p.ProgressText = Add<Text>("Progress", p.transform);
        p.RewardText = Add<Text>("Reward", p.transform);
        p.CompletedText = Go("Completed", p.transform);
        p.coinIco = Go("Coin", p.transform);
        p.goldIco = Go("Gold", p.transform);
        p.fuelIco = Go("Fuel", p.transform);
        w.prototype = p;
        root.SetActive(true);
        PlayerLoop.RunFrames(2);
        return w;
    }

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

        upgrades.Claim.onClick.Invoke();
        Assert.Equal(money + 100, ProgressCokies.shop.Money);
        Assert.True(daily.upgrades.claimed);
        Assert.Equal(1, daily.dailyTasksAchieved.count);
        Assert.False(upgrades.Claim.gameObject.activeSelf);
        Assert.True(upgrades.CompletedText.activeSelf);
        Assert.False(daily.HasClaimTask());

        // The day changed since the tasks began: all start again.
        daily.beginDate = DateTime.Today.AddDays(-1);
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
        Menu();
        GameObject root = Go("WeekTasks");
        root.SetActive(false);
        GUIWeekGameTasks w = root.AddComponent<GUIWeekGameTasks>();
        w.timeText = Add<Text>("Time");
        w.containerObject = Add<RectTransform>("List", root.transform);
        GUIGameMissionItem p = Add<GUIGameMissionItem>("Item", w.containerObject);
        p.CompletedText = Go("Completed", p.transform);
        p.Description = Add<Text>("Description", p.transform);
        p.Claim = Add<Button>("Claim", p.transform);
        p.ProgressBar = Add<Image>("Bar", Go("BarBack", p.transform).transform);
        p.ProgressText = Add<Text>("Progress", p.transform);
        p.RewardText = Add<Text>("Reward", p.transform);
        p.coinIco = p.goldIco = p.fuelIco = p.bparIco = p.bpdmIco = p.bpenIco = p.bpflIco = p.bpc4Ico = Go("Ico", p.transform);
        w.prototype = p;
        w.valueTxt = Add<Text>("Value");
        w.pbrComplete = Add<Image>("CompleteBar");
        w.ClaimeBtn = Add<Button>("ClaimAll");
        w.TextIsComplete = Go("Done");
        w.pbrParent = Go("BarParent");
        Set(w, "objGlow", Go("Glow"));
        w.canvasAlpha = Add<CanvasGroup>("Alpha");
        w.CarIsComplete = Go("CarDone");
        w.ParentCar = Go("Car");
        GUIWeekGameReward reward = Add<GUIWeekGameReward>("Reward");
        Set(reward, "_animationReward", Add<Animator>("RewardAnim"));
        Set(reward, "value", Add<Text>("RewardValue"));
        reward.gameObject.SetActive(false);
        w.rewardWindows = reward;
        root.SetActive(true);
        PlayerLoop.RunFrames(1);
        return w;
    }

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
        m.GetMission(SCRDailyMission.eTypeTask.MissionPassed).MyValues = 3;
        // Two kamikadze rammed in a race; one that blows itself up counts nothing.
        foreach (ACTDamageObject.eTypeDamage death in new[] { ACTDamageObject.eTypeDamage.Ram, ACTDamageObject.eTypeDamage.DestroyByHimself, ACTDamageObject.eTypeDamage.Ram })
        {
            GameObject car = Go("Kamikadze");
            car.SetActive(false);
            CONEnemyVehicleKamikadze enemy = car.AddComponent<CONEnemyVehicleKamikadze>();
            enemy.deathGenerators = new GenerationEventInPool[0];
            enemy.Dead(death);
        }
        Assert.Equal(2, ProgressCokies.Daily.kamikadzeKilled.count);
        int money = ProgressCokies.shop.Money;
        GUIWeekGameTasks w = WeekWindow();
        Assert.True(m.HasCompliteGameMission);
        Assert.False(w.ClaimeBtn.interactable);

        MissionItem(w, SCRDailyMission.eTypeTask.MissionPassed).Claim.onClick.Invoke();
        Assert.Equal(money + 100, ProgressCokies.shop.Money);
        Assert.True(m.GetMission(SCRDailyMission.eTypeTask.MissionPassed).isComplete);
        Assert.Equal(1, m.GetMission(SCRDailyMission.eTypeTask.Complete).MyValues);
        Assert.Equal("1/2", w.valueTxt.text);

        // Two kamikadze kills pay the first stage; the second needs five.
        GUIGameMissionItem kamikadze = MissionItem(w, SCRDailyMission.eTypeTask.KamikadzeKilled);
        kamikadze.Claim.onClick.Invoke();
        ProgressCokies.GameMission.GameMissionItem k = m.GetMission(SCRDailyMission.eTypeTask.KamikadzeKilled);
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
        w.ClaimeBtn.onClick.Invoke();
        Assert.Equal(10, ProgressCokies.shop.cars[4].BluePrint);
        Assert.True(m.AllMissionComplite);
        Assert.Equal(4, GUIGarageModel.LoadToCar);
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
        Assert.Equal(0, m.dayTask);
        Assert.Equal(0, m.daydailyreward);
    }

    // Each empty serialized engine reference (also inside the component's structs) gets an object of its own, as the scene holds one.
    static T Wire<T>(T c) where T : Component
    {
        Fill(c, c.transform);
        return c;
    }

    static void Fill(object target, Transform parent)
    {
        foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            Type t = f.FieldType;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
                continue;
            if (t.IsValueType && t.Assembly == typeof(SaloonMan).Assembly && !t.IsEnum)
            {
                object v = f.GetValue(target);
                Fill(v, parent);
                f.SetValue(target, v);
            }
            else if (f.GetValue(target) == null && (t == typeof(GameObject) || t.Assembly == typeof(GameObject).Assembly && typeof(Component).IsAssignableFrom(t)))
            {
                GameObject go = Go(f.Name, parent);
                f.SetValue(target, t == typeof(GameObject) ? go : t == typeof(Transform) ? go.transform : (object)go.AddComponent(t));
            }
        }
    }

    // A task giver with its new-task mark, reward mark and tutorial hand.
    static void Giver(Transform row, GameObject go)
    {
        go.transform.SetParent(row);
        foreach (Type t in new[] { typeof(RectTransform), typeof(Button), typeof(Image), typeof(CanvasGroup) }) go.AddComponent(t);
        for (int i = 0; i < 3; i++) Go("Mark" + i, go.transform);
    }

    // The CrossMenu scene on the saloon, under the upper bar: two mission givers and the Exactor, last in their row.
    static SaloonMan Saloon()
    {
        Menu();
        GameObject go = Go("Saloon");
        go.SetActive(false);
        SaloonMan s = Wire(go.AddComponent<SaloonMan>());
        Set(s, "fbcomplete", Wire(Add<FBSaloonComplete>("Prints", go.transform)));
        s.transformLayout = s.parentGO.gameObject.AddComponent<GUITransformLayout>();
        for (int i = 0; i < 2; i++) Giver(s.parentGO, Go("Giver" + i));
        Giver(s.parentGO, s.TaskGiver);
        for (int i = 0; i < 2; i++)
        {
            Add<Text>("Line" + i, s.dialogPack);
            Add<RawImage>("Icon", Go("Prize" + i, Get<GameObject>(s, "PrizeZone").transform).transform);
            Add<Text>("Count" + i, Get<GameObject>(s, "TextReward").transform);
        }
        Set(s, "_missionText", Add<SmartLocalization.Editor.LocalizedText>("MissionText", go.transform));
        s.accept.gameObject.AddComponent<CanvasGroup>();
        s.dialogWindow.SetActive(false);
        go.SetActive(true);
        PlayerLoop.RunFrames(2);
        return s;
    }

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
        m.gameDays = 1;
        foreach (int id in new[] { 1, 2 }) ProgressCokies.levels.GetLevelByID(id).isOpen = true;
        // Level 1's armour box is taken: fuel (its second kind) is asked for.
        ProgressCokies.levels.GetLevelByID(1).rewardBluePrint = 2;
        SaloonMan saloon = Saloon();
        Assert.True(m.ExactorisInit);
        Assert.Equal(1, m.indexCoefExactor);
        Assert.True(saloon.TaskGiver.activeSelf);
        Assert.True(saloon.TaskGiver.transform.GetChild(0).gameObject.activeSelf);

        TapExactor(saloon);
        Assert.Equal("Bring me the blueprints.<color=#00000000></color>", saloon.dialogPack.GetChild(0).GetComponent<Text>().text);
        Assert.Equal("+500", Get<GameObject>(saloon, "TextReward").transform.GetChild(0).GetComponent<Text>().text);
        saloon.accept.onClick.Invoke();
        Assert.True(m.isUseExactor);
        Assert.Equal("0/1", Get<FBSaloonComplete>(saloon, "fbcomplete").need.text);
        int money = ProgressCokies.shop.Money;

        // Handing in before the blueprint is there pays nothing and shows the map for it.
        saloon.accept.onClick.Invoke();
        PlayerLoop.RunFrames(100);
        Assert.Equal("BluePrintFuel", MissionLoadMultiTasks.findBl);
        Assert.False(saloon.gameObject.activeSelf);
        Assert.Equal(money, ProgressCokies.shop.Money);
        MissionLoadMultiTasks.findBl = string.Empty;

        // Fuel blueprints from mission 6's boxes go to the quest, the one past its need to the player; armour ones to the player.
        MANBaseManager.taskId = 6;
        try
        {
            GameObject finish = Go("FinishWindow");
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
        saloon.accept.onClick.Invoke();
        Assert.True(exactor.isComplete);
        Assert.Equal(1, m.dayMissionExactor);
        Assert.Equal(money + 500, ProgressCokies.shop.Money);
        Assert.Equal(10, ProgressCokies.shop.premMoney);
        Assert.False(saloon.TaskGiver.activeSelf);
    }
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
        Assert.Equal(0, m.indexCoefExactor);
        TapExactor(saloon);
        saloon.accept.onClick.Invoke();
        m.GetMission(SCRDailyMission.eTypeTask.Exactor).MyValues = 1;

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
        m.gameDays = 0;
        Reopen(saloon);
        Assert.False(m.ExactorisInit);
        Assert.False(saloon.TaskGiver.activeSelf);
    }
}
