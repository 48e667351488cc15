/*
 * Drives the menu's shop through its buttons as a player would, then checks what ProgressCokies
 * holds after each step: gold packs bought for money through Store.Instance, gold spent on coins,
 * fuel and blueprints, the daily best offer, megapacks unlocked by won levels, and fuel spent by
 * missions. Each test builds its own UI, through OpenShop or by hand for the legacy panel, on top
 * of Scene's fresh loop and save folder. Store.Instance is switched to PaidStore only inside a
 * test that needs a purchase to succeed, and Dispose puts an UnpaidStore back before Scene's
 * cleanup runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// Gold for real money, spending gold, best offer, megapacks, fuel.
public class ShopTests : Scene, IDisposable
{
    // A store that pays: only tests put it in Store.Instance.
    class PaidStore : Store
    {
        /// <summary>
        /// Ids handed back by Restore; empty unless a test sets them, as the first-run restore test
        /// does.
        /// </summary>
        public string[] restored = new string[0];
        /// <summary>
        /// Every id passed to Purchase, in call order, so a test can check which product a button
        /// asked for.
        /// </summary>
        public List<string> bought = new List<string>();
        /// <summary>
        /// Pays at once: the result callback runs inside Purchase, so the grant can be seen right
        /// after onClick.Invoke, with no frames run.
        /// </summary>
        public override void Purchase(string productId, Action<string, bool> onResult) { bought.Add(productId); onResult(productId, true); }
        public override void Restore(Action<string[]> onRestored) { onRestored(restored); }
        /// <summary>
        /// One price string for every product.
        /// </summary>
        public override string GetPrice(string productId) { return "0.99"; }
    }

    GUIUpperPanel upper;
    GUIShopMagazine shop;
    /// <summary>
    /// The cards under the shop layout, without the first, which is the prototype card that
    /// OpenShop put there. The tests keep using this list after switching tabs, so it depends on
    /// the shop refilling these same card objects.
    /// </summary>
    List<GUISlotMagazine> slots;

    /// <summary>
    /// InAppManager starts each test with no retrieve handler.
    /// </summary>
    public ShopTests() { InAppManager.OnRetrieve = null; }

    /// <summary>
    /// new hides Scene.Dispose, and because this class lists IDisposable again, xUnit's call
    /// through the interface lands here, then chains to the base.
    /// </summary>
    public new void Dispose()
    {
        // Store.Instance is not a delegate, so Scene's reset leaves it alone; without this line a
        // PaidStore would carry into the next test and purchases that should be refused would
        // succeed.
        Store.Instance = new UnpaidStore();
        base.Dispose();
    }

    // The menu's top bar and shop, as the CrossMenu scene holds them, opened on the given tab.
    void OpenShop(SCRShopMagazine.eTypePurchases tab)
    {
        // Everything built below reads ProgressCokies, so the game is initialised first.
        GlobalGame.Init();
        // A player who reaches the menu's shop has played the first mission.
        ProgressCokies.progressGame.lastid = 1;
        // The canvas stays inactive while the tree is built, so no component wakes up against
        // references that are not yet set.
        GameObject canvas = new GameObject("Canvas");
        canvas.SetActive(false);
        upper = canvas.AddComponent<GUIUpperPanel>();
        // Depth 0 makes the bar's GameObjects and engine widgets but no game components (those are
        // linked from above or left empty); each array gets four entries.
        Fill(upper, canvas.transform, depth: 0, items: 4);
        upper.specialOffer = Make<GUISpecialOfferWindow>(canvas.transform, "SpecialOffer", depth: 0, items: 4, active: true);

        // The shop's own game references are set by hand below, since depth 0 leaves them empty.
        shop = upper._newShopPanel = Make<GUIShopMagazine>(canvas.transform, "Shop", depth: 0, items: 4, active: true);
        // Kept off through the canvas activation and switched on after it, so the shop is enabled
        // only once the top bar is running and every tab button and card is in place.
        shop.gameObject.SetActive(false);
        // One tab button per purchase type except BestOffer, added in enum order. The tests index
        // typeButton by (int)type, which matches only for types that come before BestOffer in the
        // enum.
        foreach (SCRShopMagazine.eTypePurchases type in Enum.GetValues(typeof(SCRShopMagazine.eTypePurchases)))
            if (type != SCRShopMagazine.eTypePurchases.BestOffer)
            {
                var button = new GUIShopMagazine.ShopTypeButton { typePanel = type };
                // ShopTypeButton is a plain class, so Fill gives its widgets frames under the
                // shop.
                Fill(button, shop.transform, depth: 0, items: 4);
                shop.typeButton.Add(button);
            }
        // ShopLayout is a GameObject, which Fill makes at any depth.
        Transform layout = shop.ShopLayout.transform;
        // Set writes the prototype field by reflection. The card is the layout's first child,
        // which is why slots skips one entry.
        Set(shop, "prototype", Make<GUISlotMagazine>(layout, "Card", depth: 0, items: 4, active: true));
        shop.BestOfferWindow = Make<GUISlotMagazine>(shop.transform, "BestOffer", depth: 0, items: 4, active: true);
        shop.MegaPack = Make<GUIShopMegapack>(shop.transform, "MegaPacks", depth: 0, items: 4, active: true);
        // Three megapack cards, indexed 0 to 2 in the megapack test.
        shop.MegaPack.megapacks = Enumerable.Range(0, 3).Select(i => Make<GUISlotMegapack>(shop.MegaPack.transform, "MegaPack", depth: 0, items: 4, active: true)).ToList();

        canvas.SetActive(true);
        shop.gameObject.SetActive(true);
        // Clicking the tab, as the player would, fills the layout with that tab's cards, so slots
        // is read only after this.
        shop.typeButton[(int)tab].btnType.onClick.Invoke();
        // true also finds cards that are inactive.
        slots = layout.GetComponentsInChildren<GUISlotMagazine>(true).Skip(1).ToList();
    }

    /// <summary>
    /// Runs the engine loop n frames, letting coroutines, timers and scene loads move on.
    /// </summary>
    void Frames(int n) { PlayerLoop.RunFrames(n); }

    [Fact]
    public void GoldPackIsGrantedOnlyWhenTheStorePays()
    {
        // With the unpaid store, buying the second gold pack ends in OnPurchaseCancel with its
        // product id and grants no gold.
        OpenShop(SCRShopMagazine.eTypePurchases.Prem);
        string cancelled = null;
        InAppManager.OnPurchaseCancel = (id, reason) => cancelled = id;
        slots[1].buyProduct.onClick.Invoke();
        Assert.Equal("Premium2", cancelled);
        Assert.Equal(0, ProgressCokies.shop.premMoney);

        // PaidStore pays at once, so 150 gold and the payer flag are set within the click.
        var store = new PaidStore();
        Store.Instance = store;
        slots[1].buyProduct.onClick.Invoke();
        Assert.Equal(new[] { "Premium2" }, store.bought);
        Assert.Equal(150, ProgressCokies.shop.premMoney);
        Assert.True(ProgressCokies.shop.isBuyPrem);
        InAppManager.OnPurchaseCancel = null;
        // The player now counts as a payer (no interstitials, no disable-ads mark), and the next gold spent is reported after the pack.
        Assert.Equal(1, ProgressCokies.progressGame.countBuys);
        // Spend 10, then give it back, so the balance is 150 again before the save.
        ProgressCokies.shop.AddPremMoney(-10, "Skip timer");
        Assert.Contains("logEvent Next_Buy_After_hardBuy purchase_type=Skip timer, purchase_value=10, productId=Premium2", Amplitude.Calls);
        ProgressCokies.shop.AddPremMoney(10, "test");

        // Save, reset the loop and initialise again: the 150 gold must survive the save and a
        // fresh Init.
        ProgressCokies.Save();
        PlayerLoop.Reset();
        GlobalGame.Init();
        Assert.Equal(150, ProgressCokies.shop.premMoney);
    }

    // Startup's restore switch knows the gold packs by their full store ids: read them from its source.
    static string[] RestoredGoldPackIds()
    {
        // Walks up from the test binaries until a folder holds src/Startup.cs. If none does, dir
        // becomes null above the root and Path.Combine throws, which fails the test.
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "src", "Startup.cs")))
            dir = Path.GetDirectoryName(dir);
        string source = File.ReadAllText(Path.Combine(dir, "src", "Startup.cs"));
        // Captures the quoted label of each case ending in "goldpack" and one digit, in source
        // order.
        return Regex.Matches(source, "case \"([^\"]*goldpack[0-9])\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
    }

    [Fact]
    public void FirstRunRestoreGrantsRestoredGoldPacks()
    {
        string[] ids = RestoredGoldPackIds();
        Assert.Equal(4, ids.Length);
        // The third pack, plus an id the switch does not know, which must add nothing.
        Store.Instance = new PaidStore { restored = new[] { ids[2], "unknown.product" } };
        Boot boot = Boot.Build();
        GameObject restoreButton = new GameObject("Restore", typeof(GUIRestorePurchasesButton));
        Frames(1);
        // The restore button has hidden itself one frame after the scene starts.
        Assert.False(restoreButton.activeSelf);
        boot.ok.onClick.Invoke();
        // No gold 30 frames after OK, but 350 after 70: the restore is granted later than the
        // boot's first frames. countBuys 1 shows that the unknown id counted for nothing.
        Frames(30);
        Assert.Equal(0, ProgressCokies.shop.premMoney);
        Frames(40);
        Assert.Equal(350, ProgressCokies.shop.premMoney);
        Assert.Equal(1, ProgressCokies.progressGame.countBuys);
    }

    /// <summary>
    /// A tab counts as shown when its ArrowClick marker is active; this is how the tests see the
    /// shop switch to another tab.
    /// </summary>
    bool TabShown(SCRShopMagazine.eTypePurchases tab) { return shop.typeButton[(int)tab].ArrowClick.activeSelf; }

    [Fact]
    public void GoldBuysCoinsFuelAndBlueprintsOrSendsToTheGoldTab()
    {
        OpenShop(SCRShopMagazine.eTypePurchases.Coins);
        // Coins card 1 costs 25 gold for 3000 coins: 40 − 25 = 15.
        ProgressCokies.shop.AddPremMoney(40, "test");
        slots[1].buyProduct.onClick.Invoke();
        Assert.Equal(15, ProgressCokies.shop.premMoney);
        Assert.Equal(3000, ProgressCokies.shop.money);

        shop.typeButton[(int)SCRShopMagazine.eTypePurchases.Fuel].btnType.onClick.Invoke();
        // Fuel card 1 costs 5 gold, 15 → 10, and brings the tank to 30.
        slots[1].buyProduct.onClick.Invoke();
        Assert.Equal(10, ProgressCokies.shop.premMoney);
        Assert.Equal(30, ProgressCokies.progressGame.CountFuel);

        shop.typeButton[(int)SCRShopMagazine.eTypePurchases.BluePrint].btnType.onClick.Invoke();
        // Blueprint card 2 costs the last 10 gold for five speed blueprints.
        slots[2].buyProduct.onClick.Invoke();
        Assert.Equal(0, ProgressCokies.shop.premMoney);
        Assert.Equal(5, ProgressCokies.shop.bluePrintSpeed);

        shop.typeButton[(int)SCRShopMagazine.eTypePurchases.CarsBluePrints].btnType.onClick.Invoke();
        // With 0 gold, the car blueprint card sends the player to the gold tab and grants nothing.
        // Card i sells blueprints for cars[i + 1], as card 2 and cars[3] show below.
        slots[0].buyProduct.onClick.Invoke();
        Assert.True(TabShown(SCRShopMagazine.eTypePurchases.Prem));
        Assert.Equal(0, ProgressCokies.shop.cars[1].BluePrint);

        ProgressCokies.shop.AddPremMoney(50, "test");
        // Car 3 is set to 35 blueprints, so the buy that costs 40 of the 50 gold brings it to 40.
        // That sets the collect-car tutorial and, 60 frames later, the garage scene is loaded.
        ProgressCokies.shop.cars[3].BluePrint = 35;
        shop.typeButton[(int)SCRShopMagazine.eTypePurchases.CarsBluePrints].btnType.onClick.Invoke();
        slots[2].buyProduct.onClick.Invoke();
        Assert.Equal(10, ProgressCokies.shop.premMoney);
        Assert.Equal(40, ProgressCokies.shop.cars[3].BluePrint);
        Assert.Equal(GUIDataTutorial.eTypeTurorial.collectCar, GUIGarageModel.ShowTutorial);
        Assert.True(ProgressCokies.progressGame.showCollectCar);
        Frames(60);
        Assert.Equal("GarageScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void BestOfferOfTheDayIsPaidInGoldOrThroughTheStore()
    {
        OpenShop(SCRShopMagazine.eTypePurchases.Fuel);
        // Today's best offer costs 4 gold, 12 → 8.
        ProgressCokies.shop.AddPremMoney(12, "test");
        shop.BestOfferWindow.buyProduct.onClick.Invoke();
        Assert.Equal(8, ProgressCokies.shop.premMoney);
        Assert.Equal(35, ProgressCokies.progressGame.CountFuel);

        // Another game day selects another offer; clicking the tab again refreshes the window,
        // which then asks 9 gold. With only 8, the click sends the player to the gold tab.
        ProgressCokies.gamesMission.gameDays = 1;
        shop.typeButton[(int)SCRShopMagazine.eTypePurchases.Fuel].btnType.onClick.Invoke();
        Assert.Equal("9", shop.BestOfferWindow.priceText.text);
        shop.BestOfferWindow.buyProduct.onClick.Invoke();
        Assert.True(TabShown(SCRShopMagazine.eTypePurchases.Prem));
        Assert.Equal(8, ProgressCokies.shop.premMoney);

        // After that switch the same button goes through Store.Instance: the unpaid store grants
        // nothing, and PaidStore adds 1000 gold.
        shop.BestOfferWindow.buyProduct.onClick.Invoke();
        Assert.Equal(8, ProgressCokies.shop.premMoney);
        Store.Instance = new PaidStore();
        shop.BestOfferWindow.buyProduct.onClick.Invoke();
        Assert.Equal(1008, ProgressCokies.shop.premMoney);
    }

    [Fact]
    public void MegapacksOpenByLevelRunTheirTimersAndSellOnce()
    {
        GlobalGame.Init();
        // No megapack is open before any level is won; winning level 1 opens packs 0 and 1.
        Assert.Empty(ConfigLoader.ShowMegapacksLevels.GetShowMegapack(0));
        ProgressCokies.levels.GetLevelByID(1).won = true;
        OpenShop(SCRShopMagazine.eTypePurchases.Coins);
        Assert.Equal(new[] { 0, 1 }, ConfigLoader.ShowMegapacksLevels.GetShowMegapack(1));
        // By the time GetShowMegapack(1) returns, pack 1 closes about 24 hours from now.
        Assert.InRange((ProgressCokies.progressGame.TimeCloseMegaPack[1] - DateTime.UtcNow).TotalHours, 23.9, 24);

        // The cross-menu shows the special offer, whose private shop button opens the shop's
        // megapacks after the frames have run.
        upper.ChangeTypePanel(GUIUpperPanel.eTypePanel.Crossmenu);
        Assert.True(upper.specialOffer.gameObject.activeSelf);
        Frames(1);
        Get<Button>(upper.specialOffer, "shop").onClick.Invoke();
        Frames(60);
        Assert.True(shop.MegaPack.Active);
        // Pack 1 is selected with its countdown under 24 hours, and pack 2 stays hidden until
        // level 2 is won.
        Assert.True(shop.MegaPack.megapacks[1].SelectedmegaPack.activeSelf);
        Assert.StartsWith("23:59:", shop.MegaPack.megapacks[1].TimeRemains.text);
        Assert.False(shop.MegaPack.megapacks[2].gameObject.activeSelf);
        Assert.InRange(shop.MegaPack.megapacks[0].value, 490, 499);

        // The unpaid store sells nothing; once PaidStore pays, the pack grants infinite fuel and
        // ten blueprints for cars[4], counts one megapack purchase and hides its card, so it sells
        // only once.
        shop.MegaPack.megapacks[0].BuyPrem.onClick.Invoke();
        Assert.False(ProgressCokies.progressGame.InfinityFuel);
        Store.Instance = new PaidStore();
        shop.MegaPack.megapacks[0].BuyPrem.onClick.Invoke();
        Frames(1);
        Assert.True(ProgressCokies.progressGame.InfinityFuel);
        Assert.Equal(10, ProgressCokies.shop.cars[4].BluePrint);
        Assert.Equal(1, ProgressCokies.progressGame.countBuyMegapack);
        Assert.False(shop.MegaPack.megapacks[0].gameObject.activeSelf);

        // Winning level 2 after pack 1 has run out opens packs 0 and 2; pack 2's close time lies
        // more than 999 years ahead.
        ProgressCokies.levels.GetLevelByID(2).won = true;
        ProgressCokies.progressGame.TimeCloseMegaPack[1] = DateTime.UtcNow.AddSeconds(-1);
        Assert.Equal(new[] { 0, 2 }, ConfigLoader.ShowMegapacksLevels.GetShowMegapack(2));
        Assert.True(ProgressCokies.progressGame.TimeCloseMegaPack[2] > DateTime.UtcNow.AddYears(999));
        // Store.Instance is still the PaidStore from above, so pack 2 sells: three days of double
        // coins and ten armor blueprints.
        shop.MegaPack.megapacks[2].BuyPrem.onClick.Invoke();
        Assert.InRange((ProgressCokies.progressGame.doubleCoins - DateTime.UtcNow).TotalDays, 2.99, 3);
        Assert.Equal(10, ProgressCokies.shop.bluePrintArmor);
    }

    [Fact]
    public void MissionsSpendFuelWhichRefillsOverTime()
    {
        OpenShop(SCRShopMagazine.eTypePurchases.Coins);
        // With 3 units, mission 1 is refused: the tank is untouched and the shop moves to the fuel
        // tab, whose first card reads "3/25" (current over capacity).
        ProgressCokies.progressGame.CountFuel = 3;
        Assert.False(MANLevelBuilder.LoadLevel(1));
        Frames(60);
        Assert.Equal(3, ProgressCokies.progressGame.CountFuel);
        Assert.True(TabShown(SCRShopMagazine.eTypePurchases.Fuel));
        Assert.Equal("3/25", slots[0].valueText.text);

        // A full tank pays 5 units for mission 1, 25 → 20, and loads its scene, with TimeLeft
        // between 299 and 300.
        ProgressCokies.progressGame.CountFuel = 25;
        Assert.True(MANLevelBuilder.LoadLevel(1));
        Frames(60);
        Assert.Equal(20, ProgressCokies.progressGame.CountFuel);
        Assert.Equal("Lvl_01_01", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.InRange(GlobalGame.Instance.TimeLeft, 299, 300);

        // The theft-auto mission 7 costs its fixed price; restarting the escort mission 4 costs nothing.
        Assert.True(MANLevelBuilder.LoadLevel(7));
        // Mission 7 takes 10 units, 20 → 10.
        Frames(60);
        Assert.Equal(10, ProgressCokies.progressGame.CountFuel);

        Assert.True(MANLevelBuilder.Restart(4));
        Frames(60);
        Assert.Equal(10, ProgressCokies.progressGame.CountFuel);
        // With InfinityFuel set, mission 2 takes nothing either.
        ProgressCokies.progressGame.InfinityFuel = true;
        Assert.True(MANLevelBuilder.LoadLevel(2));
        Frames(60);
        Assert.Equal(10, ProgressCokies.progressGame.CountFuel);

        // Only whole cooldowns refill: 2.5 cooldowns since the last decrease add 2 units on the
        // next frame, 10 → 12.
        ProgressCokies.progressGame.prevTimeDecrease = DateTime.UtcNow.AddSeconds(-2.5 * GlobalGame.Instance.Cooldown);
        Frames(1);
        Assert.Equal(12, ProgressCokies.progressGame.CountFuel);
        // A day without play refills the tank only up to its capacity of 25.
        ProgressCokies.progressGame.prevTimeDecrease = DateTime.UtcNow.AddDays(-1);
        Frames(1);
        Assert.Equal(25, ProgressCokies.progressGame.CountFuel);
    }

    [Fact]
    public void LegacyShopPanelSellsGoldPacksAndSpendsGold()
    {
        GlobalGame.Init();
        ProgressCokies.progressGame.lastid = 1;
        GameObject root = new GameObject("ShopPanel");
        root.SetActive(false);
        // The panel's Animator is added by hand, before the panel itself.
        root.AddComponent<Animator>();
        var panel = root.AddComponent<GUIShopPanel>();
        Fill(panel, root.transform, depth: 0, items: 4);
        // Four increment/decrement button groups; their widgets are filled one by one because Fill
        // would leave the array's plain entries empty.
        panel.decs = Enumerable.Range(0, 4).Select(i => new GUIShopPanel.ButtonsIncDec()).ToArray();
        foreach (GUIShopPanel.ButtonsIncDec dec in panel.decs)
            Fill(dec, root.transform, depth: 0, items: 4);
        panel.succesfullWindow = Make<GUIPurchaseSuccesful>(root.transform, "Success", depth: 0, items: 4, active: true);
        panel.cancelWindow = Make<GUINotificationWindow>(root.transform, "Cancel", depth: 0, items: 4, active: true);
        // Both windows were made active once so their components started, then hidden, so the
        // asserts can see them being shown.
        panel.succesfullWindow.gameObject.SetActive(false);
        panel.cancelWindow.gameObject.SetActive(false);
        bool noMoney = false;
        // Records that the fuel buy below reported a lack of money.
        panel.noMoney = () => noMoney = true;
        root.SetActive(true);
        Frames(1);

        // The unpaid store opens the cancel window and grants no gold.
        panel.prems.buyButton[1].onClick.Invoke();
        Assert.True(panel.cancelWindow.gameObject.activeSelf);
        Assert.Equal(0, ProgressCokies.shop.premMoney);
        Store.Instance = new PaidStore();
        // With PaidStore, the second pack adds 150 gold, and the success window shows that pack's
        // image and "+150".
        panel.prems.buyButton[1].onClick.Invoke();
        Assert.Equal(150, ProgressCokies.shop.premMoney);
        Assert.True(panel.succesfullWindow.PremiumPack[1].activeSelf);
        Assert.Equal("+150", panel.succesfullWindow.textIncrease.text);

        // Plus on group 2 raises the blueprint amount so that its price reads 100. Buying it
        // leaves 50 gold and two speed blueprints.
        panel.decs[2].plus.onClick.Invoke();
        Assert.Equal("100", panel.blueprints.priceCount[2].text);
        panel.blueprints.buyButton[2].onClick.Invoke();
        Assert.Equal(50, ProgressCokies.shop.premMoney);
        Assert.Equal(2, ProgressCokies.shop.bluePrintSpeed);
        // The third coins button takes the last 50 gold for 7000 coins.
        panel.coins.buyButton[2].onClick.Invoke();
        Assert.Equal(0, ProgressCokies.shop.premMoney);
        Assert.Equal(7000, ProgressCokies.shop.money);
        // With 0 gold the first fuel button calls noMoney, and the tank stays full at 25.
        panel.fuel.buyButton[0].onClick.Invoke();
        Assert.True(noMoney);
        Assert.Equal(25, ProgressCokies.progressGame.CountFuel);
    }
}
