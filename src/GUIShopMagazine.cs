/*
 * Runs an in-game shop panel. Awake clones a card prototype into five product slots, wires the
 * category tabs, the card buy buttons and the megapack buy buttons, then opens the first tab.
 * Selecting a tab (SetTypePanel) puts that category's product list from ConfigLoader.NewShop into
 * ActiveBuyWindow and the day's best offer into ActiveBestOfferWindow. ClickHadler, BuyBestOffer
 * and the megapack listeners read those two fields. They either charge premium currency or start
 * an in-app purchase, then grant rewards through BuyInAppProduct or BuyInAppProductPrem. The grant
 * methods write to ProgressCokies, queue top-bar animations and sum car blueprint grants, which
 * OnDisable logs to analytics and then clears.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using SmartLocalization;
using System;
using Lorvizo.Analytics;

public class GUIShopMagazine : MonoBehaviour
{
    /// <summary>
    /// Passed to IsCarOpen after a megapack grant. IsCarOpen looks at car index+1, so this checks
    /// the car at index 4.
    /// </summary>
    private const int IndexGunTrack = 3;
    /// <summary>
    /// Invoked when premium currency is short and no GUIUpperPanel exists to switch to the premium
    /// tab.
    /// </summary>
    public Action noMoney;
    /// <summary>
    /// Raised after every reward grant, by both BuyInAppProduct and BuyInAppProductPrem.
    /// </summary>
    public Action OnBuyProduct;
    /// <summary>
    /// Category tabs, where list position is the tab index used by SetTypePanel. SetPanel casts an
    /// eTypePurchases value straight to that index, so the list order has to follow the enum order.
    /// </summary>
    public List<ShopTypeButton> typeButton = new List<ShopTypeButton>();
    public GUIShopMegapack MegaPack;
    [Serializable]
    public class ShopTypeButton
    {
        /// <summary>
        /// Category this tab opens. Find lookups for CarsBluePrints, Fuel and MegaPack expect a
        /// matching entry and use the result without a null check.
        /// </summary>
        public SCRShopMagazine.eTypePurchases typePanel;
        public Button btnType;
        /// <summary>
        /// Highlight that SetTypePanel turns on only for the selected tab.
        /// </summary>
        public GameObject ArrowClick;
        /// <summary>
        /// Marker icon. On the MegaPack and CarsBluePrints tabs, its active state is also read as a
        /// flag by UpdateStatistics and UpdateBuyPanel.
        /// </summary>
        public GameObject IcoMegaPack;
    }
    /// <summary>
    /// Holds the product cards. It is hidden whenever the MegaPack tab is shown.
    /// </summary>
    public GameObject ShopLayout;
    [Header("No Connection Window")]
    public GameObject noConnectionWindow;
    public Button loginButton;

    private int indexChoiceUser = 0;

    [Serializable]
    public struct ShopTypeBuyObject
    {
        public List<GameObject> viewObjectBuy;
    }

    //best offer
    [Header("Best Offer")]
    public List<ShopTypeBuyObject> showVisibleType = new List<ShopTypeBuyObject>();
    /// <summary>
    /// Best-offer card for the selected category; its buy button calls BuyBestOffer.
    /// </summary>
    public GameObject BestOfferTextObject;
    public Button BestOfferBuyButton;
    public GUISlotMagazine BestOfferWindow;

    /// <summary>
    /// Visible only while ProgressCokies.progressGame.countBuys is zero or below. It is refreshed
    /// in Awake and after each grant.
    /// </summary>
    [SerializeField] GameObject showDisableAds;
    //!best offer

    [SerializeField]
    GUISlotMagazine prototype;
    /// <summary>
    /// Cards cloned in Awake. Slot i shows product i, except on the Fuel tab, where slot 0 is the
    /// fuel card and slot i shows product i-1.
    /// </summary>
    List<GUISlotMagazine> slots = new List<GUISlotMagazine>();

    /// <summary>
    /// Product list of the selected tab, set by InitShopProduct. It is null when the config has no
    /// list for that category.
    /// </summary>
    SCRShopMagazine.PuschasesType ActiveBuyWindow;
    /// <summary>
    /// Best offer of the selected tab, or null when GetBestOffer finds none. BuyInAppProductPrem
    /// grants its TypeAndValue.
    /// </summary>
    SCRShopMagazine.PurchasesBase ActiveBestOfferWindow;

    /// <summary>
    /// Starts as an empty delegate, so OnDisable can invoke it when nothing has subscribed.
    /// </summary>
    public System.Action OnClose = () => { };

    /// <summary>
    /// Reused buffer of top-bar reward animations, cleared at the start of every grant.
    /// </summary>
    private List<GUIShopPanel.UpAnimation> _upList = new List<GUIShopPanel.UpAnimation>();

    /// <summary>
    /// Waits two seconds of real time, unaffected by Time.timeScale, then blocks the cross menu.
    /// </summary>
    IEnumerator BlockTest()
    {
        yield return new WaitForSecondsRealtime(2);
        LogicCrossMenu.Instance.Block();
    }

    void Awake()
    {
        // Clones go under the prototype's parent; the prototype itself is then hidden so only the
        // five clones show.
        for(int i = 0; i < 5; i++)
        {
            slots.Add(Instantiate(prototype, prototype.transform.parent));
        }
        prototype.gameObject.SetActive(false);

        for (int i = 0; i < typeButton.Count; i++)
        {
            // Copies the loop variable so each listener keeps its own tab index instead of the
            // final value of i.
            int index = i;
            typeButton[i].btnType.onClick.AddListener(() =>
            {
                SetTypePanel(index);
            });
        }

        for (int i = 0; i < slots.Count; i++)
        {
            int index = i;
            slots[i].buyProduct.onClick.AddListener(() =>
            {
                ClickHadler(index);
            });
        }

        // Indexes of megapacks allowed for the player's count of won levels. Megapack i is shown
        // only if i appears in this list.
        List<int> showMegapac = ConfigLoader.ShowMegapacksLevels.GetShowMegapack(ProgressCokies.levels.CountWonLevels);
        for(int i = 0; i < MegaPack.megapacks.Count; i++)
        {
            MegaPack.megapacks[i].gameObject.SetActive(showMegapac.FindIndex(w => w == i) == -1 ? false : true);

            // Captured by the listener below, which reads megapacks.values[index]. The config list
            // therefore needs an entry for every megapack view.
            SCRShopMagazine.PuschasesType megapacks = ConfigLoader.NewShop.values.Find(w => w.typeBuy == SCRShopMagazine.eTypePurchases.MegaPack);

            int index = i;
            MegaPack.megapacks[i].BuyPrem.onClick.AddListener(() =>
            {
                // Rewards are granted inside the callback given to Purchase, not when the button
                // is pressed.
                InAppManager.instance.Purchase(megapacks.values[index].typePurchases, product =>
                {
                    ProgressCokies.progressGame.countBuyMegapack++;

                    // The label is 1-based, so megapack 0 logs as "mega_pack_1".
                    AnalyticsManager.Log_Event("premium_shop", "mega_pack_" + (index + 1), ConfigLoader.TaskRelations.Task(ProgressCokies.progressGame.lastid).indexMission.ToString());

                    MusicManager.OnBayShop();
                    ProgressCokies.shop.isBuyPrem = true;

                    ProgressCokies.progressGame.buyMegaPacks[index] = true;

                    // BuyInAppProduct reads ActiveBuyWindow.values[index], which is the megapack
                    // list only while the MegaPack tab is selected.
                    BuyInAppProduct(index);
                    UpdateStatistics();
                });
            });
        }

        showDisableAds.SetActive(ProgressCokies.progressGame.countBuys <= 0);

        // Opening tab 0 fills ActiveBuyWindow and ActiveBestOfferWindow before any buy handler can
        // run.
        SetTypePanel(0);
        UpdateStatistics();
        //best offer
        BestOfferWindow.buyProduct.onClick.AddListener(BuyBestOffer);
        // May hide the CarsBluePrints marker if every blueprint car is already complete.
        UpdateBuyPanel();

        // The login button only subscribes to the next player-state change; the tab is rebuilt
        // when that change arrives.
        loginButton.onClick.AddListener(CheckLogin);
    }

    /// <summary>
    /// Removing before adding keeps at most one subscription, so repeated clicks do not stack
    /// handlers.
    /// </summary>
    void CheckLogin()
    {
        GameWrapper.onPlayerStateChanged -= PlayerStateChange;
        GameWrapper.onPlayerStateChanged += PlayerStateChange;
    }

    /// <summary>
    /// One-shot handler: it unsubscribes itself, then rebuilds the current tab whatever the bool
    /// value is.
    /// </summary>
    void PlayerStateChange(bool obj)
    {
        GameWrapper.onPlayerStateChanged -= PlayerStateChange;
        SetPanel(ActiveBuyWindow.typeBuy);
    }

    /// <summary>
    /// Re-applies megapack visibility for the current won-level count. If the megapack marker
    /// should be off but its icon still shows, it hides the icon and moves to the CarsBluePrints
    /// tab.
    /// </summary>
    void UpdateStatistics()
    {
        List<int> showMegapac = ConfigLoader.ShowMegapacksLevels.GetShowMegapack(ProgressCokies.levels.CountWonLevels);
        int resShowMegapac;
        for (int i = 0; i < MegaPack.megapacks.Count; i++)
        {
            resShowMegapac = showMegapac.FindIndex(w => w == i);
            MegaPack.megapacks[i].gameObject.SetActive(resShowMegapac == -1 ? false : true);
        }

        ShopTypeButton btnMegapack = typeButton.Find(w=>w.typePanel== SCRShopMagazine.eTypePurchases.MegaPack);
        if(!ConfigLoader.ShowMegapacksLevels.GetActiveMarkerShop() && btnMegapack.IcoMegaPack.activeSelf == true)
        {
            btnMegapack.IcoMegaPack.SetActive(ConfigLoader.ShowMegapacksLevels.GetActiveMarkerShop());

            // SetPanel turns the enum value into a tab index by casting.
            SetPanel(SCRShopMagazine.eTypePurchases.CarsBluePrints);
        }
    }

    /// <summary>
    /// Buys the selected tab's best offer. CarsBluePrints and MegaPack tabs are treated as Prem, so
    /// their offer goes through the store. Other tabs pay from premMoney. Example: on the Fuel tab,
    /// with a price of 50 and premMoney of 30, nothing is charged. The player is sent to the Prem
    /// tab, or noMoney fires when there is no upper panel.
    /// </summary>
    void BuyBestOffer()
    {
        if (ActiveBestOfferWindow != null && ActiveBuyWindow != null)
        {
            int Price = ActiveBestOfferWindow.Price;
            SCRShopMagazine.eTypePurchases typeBuy = ActiveBuyWindow.typeBuy == SCRShopMagazine.eTypePurchases.CarsBluePrints || ActiveBuyWindow.typeBuy== SCRShopMagazine.eTypePurchases.MegaPack ? SCRShopMagazine.eTypePurchases.Prem : ActiveBuyWindow.typeBuy;
            // Prem purchases skip this balance check because they are paid through the store.
            if (ProgressCokies.shop.premMoney < Price && typeBuy != SCRShopMagazine.eTypePurchases.Prem)
            {
                MusicManager.SetButtonMusic();

                if (GUIUpperPanel.Instance != null)
                {
                    SetTypePanel(typeButton.FindIndex(w => w.typePanel == SCRShopMagazine.eTypePurchases.Prem));
                }
                else
                {
                    if (noMoney != null)
                        noMoney();
                }
                return;
            }

            if (typeBuy == SCRShopMagazine.eTypePurchases.Prem)
            {
                // The Prem product is looked up again through GetDayBestOffer. The resulting day
                // also goes into the analytics label, while the grant below uses
                // ActiveBestOfferWindow.
                int day = ConfigLoader.NewShop.GetDayBestOffer(ProgressCokies.gamesMission.gameDays, SCRShopMagazine.eTypePurchases.Prem);
                SCRShopMagazine.PurchasesBase product = ConfigLoader.NewShop.GetBestOffer(day, SCRShopMagazine.eTypePurchases.Prem);
                InAppManager.instance.Purchase(product.typePurchases, purchase =>
                {
                    // Deactivating and reactivating the effect object restarts it. The pair is
                    // repeated after the grant.
                    BestOfferWindow.effect.gameObject.SetActive(false);
                    BestOfferWindow.effect.gameObject.SetActive(true);
                    ProgressCokies.shop.isBuyPrem = true;
                    AnalyticsManager.Log_Event("premium_shop", "gold_pack_best_offer_"+day, ConfigLoader.TaskRelations.Task(ProgressCokies.progressGame.lastid).indexMission.ToString());
                    MusicManager.OnBayShop();
                    BuyInAppProductPrem();
                    BestOfferWindow.effect.gameObject.SetActive(false);
                    BestOfferWindow.effect.gameObject.SetActive(true);
                });
            }
            else
            {
                // Deducts the price by adding a negative amount, then grants the offer's contents.
                ProgressCokies.shop.AddPremMoney(-Price , "Buy item " + ActiveBuyWindow.typeBuy.ToString(),"Shop Panel Window");
                MusicManager.OnBayShop();
                BuyInAppProductPrem();
                BestOfferWindow.effect.gameObject.SetActive(false);
                BestOfferWindow.effect.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Casts the enum value to an int and uses it as a typeButton index.
    /// </summary>
    public void SetPanel(SCRShopMagazine.eTypePurchases type)
    {
        SetTypePanel((int)type);
    }

    /// <summary>
    /// On show, it blocks the cross menu and registers the back key. It shows the CarsBluePrints
    /// tab only in the states StateCrossmenu lists, hides the Fuel tab when fuel is infinite, and
    /// refreshes the blueprint marker.
    /// </summary>
    public void OnEnable()
    {
        if (LogicCrossMenu.Instance != null)
            LogicCrossMenu.Instance.Block();

        //back key
        if (GUIUpperPanel.Instance != null)
            MANInputBackManager.Instance.RegisterAction(GUIUpperPanel.Instance.ClickBackShop);

        MusicManager.SetShopMusic();

        ShopTypeButton shopType = typeButton.Find(w => w.typePanel == SCRShopMagazine.eTypePurchases.CarsBluePrints);
        shopType.btnType.gameObject.SetActive(StateCrossmenu);
        shopType.IcoMegaPack.SetActive(StateCrossmenu);

        DisableFuel();

        UpdateBuyPanel();
    }

    /// <summary>
    /// Hides the Fuel tab once fuel is infinite. It runs on enable and after every BuyInAppProduct
    /// grant, so buying infinite fuel removes the tab at once.
    /// </summary>
    void DisableFuel()
    {
        if (ProgressCokies.progressGame.InfinityFuel)
        {
            ShopTypeButton shopType = typeButton.Find(w => w.typePanel == SCRShopMagazine.eTypePurchases.Fuel);
            shopType.btnType.gameObject.SetActive(false);
            shopType.IcoMegaPack.SetActive(false);
        }
    }

    /// <summary>
    /// Unregisters the shop's back-key action; OnDisable does the same when the upper panel exists.
    /// </summary>
    public void DestroyBackClick()
    {
        MANInputBackManager.Instance.DestroyLast(GUIUpperPanel.Instance.ClickBackShop);
    }

    /// <summary>
    /// Opens tab index, which must lie within typeButton. It shows the panel, moves the arrow to
    /// that tab, fills the cards and loads the best offer. The CarsBluePrints tab borrows the Prem
    /// best offer.
    /// </summary>
    void SetTypePanel(int index)
    {
        if (!Active)
            Active = true;

        // Fixed to false here, so the no-connection window is hidden and InitShopProduct always
        // gets false on this path.
        bool noConnection = false;
        noConnectionWindow.gameObject.SetActive(noConnection);
        indexChoiceUser = 0;

        for (int i = 0; i < typeButton.Count; i++)
        {
            typeButton[i].ArrowClick.SetActive(i == index);
        }

        InitShopProduct(typeButton[index].typePanel, noConnection);

        SCRShopMagazine.eTypePurchases res = typeButton[index].typePanel == SCRShopMagazine.eTypePurchases.CarsBluePrints ? SCRShopMagazine.eTypePurchases.Prem : typeButton[index].typePanel;
        ActiveBestOfferWindow = ConfigLoader.NewShop.GetBestOffer(ProgressCokies.gamesMission.gameDays, res);
        if (ActiveBestOfferWindow != null)
        {
            BestOfferWindow.InitBestOffer(res, ActiveBestOfferWindow);
            BestOfferWindow.Active = true;
        }
        else
            BestOfferWindow.Active = false;
    }

    /// <summary>
    /// For ordinary categories, it shows the card layout and fills each slot from the config list.
    /// For MegaPack, it hides the layout, clears the upper special button when due, marks megapacks
    /// as seen and lets MegaPack build its own views.
    /// </summary>
    public void InitShopProduct(SCRShopMagazine.eTypePurchases type, bool noConnection)
    {
        SCRShopMagazine.PuschasesType shopBuy = ConfigLoader.NewShop.values.Find(w => w.typeBuy == type);
        ActiveBuyWindow = shopBuy;

        int valueSlot = -1;
        if (type != SCRShopMagazine.eTypePurchases.MegaPack)
        {
            // SetActive(!noConnection) would change something only when activeSelf equals
            // noConnection, so the layout and megapack panel are touched only then.
            if (ShopLayout.activeSelf == noConnection)
            {
                ShopLayout.SetActive(!noConnection);
                MegaPack.Active = false;
            }

            if (shopBuy != null)
            {
                for (int i = 0; i < slots.Count; i++)
                {
                    slots[i].Selector.SetActive(false);

                    // Fuel tab example with 3 products: slot 0 is the fuel card and slots 1 to 3
                    // show products 0 to 2. Slot 4 gets valueSlot 3, fails the count check and
                    // reaches the else branch, where 4 < 3 hides it.
                    if (i == 0 && type == SCRShopMagazine.eTypePurchases.Fuel)
                    {
                        slots[i].InitFuel();
                    }
                    else
                    {
                        valueSlot = (type == SCRShopMagazine.eTypePurchases.Fuel) ? i - 1 : i;

                        if (shopBuy.values.Count > valueSlot)
                        {
                            slots[i].InitCard(shopBuy.typeBuy, shopBuy.values[valueSlot], valueSlot);
                        }

                        // Ordinary tabs show any slot that has a product. The blueprint tab, or a
                        // slot past the list, shows only if i < Count and car i+1 still lacks
                        // blueprints.
                        if (type != SCRShopMagazine.eTypePurchases.CarsBluePrints && shopBuy.values.Count > valueSlot)
                        {
                            slots[i].Active = valueSlot < shopBuy.values.Count ? true : false;
                        }
                        else
                        {
                            slots[i].Active = i < shopBuy.values.Count && IsCarOpen(i) ? true : false;
                        }
                    }
                }
            }
        }
        else
        {
            // Clears the upper panel's special button once the last-hour marker is no longer
            // active.
            if (GUIUpperPanel.Instance != null && GUIUpperPanel.Instance.SpecialButton && !ConfigLoader.ShowMegapacksLevels.GetActiveUpperMarkerLastHource())
                GUIUpperPanel.Instance.SpecialButton = false;

            List<int> showMegapac = ConfigLoader.ShowMegapacksLevels.GetShowMegapack(ProgressCokies.levels.CountWonLevels);

            // Sets showTapMegapack for every active megapack and for every megapack visible at the
            // current won-level count; flags are never cleared here. Index i is used on both
            // lists, so showTapMegapack needs at least as many entries as ActiveMegapacks.
            for (int i = 0; i < ProgressCokies.progressGame.ActiveMegapacks.Count; i++)
            {
                if (ProgressCokies.progressGame.ActiveMegapacks[i])
                {
                    ProgressCokies.progressGame.showTapMegapack[i] = true;
                }
            }
            for (int i = 0; i < ProgressCokies.progressGame.showTapMegapack.Count; i++)
            {
                if (!ProgressCokies.progressGame.showTapMegapack[i] && showMegapac.FindIndex(w => w == i) != -1)
                    ProgressCokies.progressGame.showTapMegapack[i] = true;
            }

            ShopLayout.SetActive(false);

            if (!noConnection)
                MegaPack.Init(ActiveBuyWindow.values);
        }
    }

    /// <summary>
    /// Highlights card index until the next touch or click; -1 clears every highlight. It returns
    /// without change when there are no slots or index exceeds the slot count.
    /// </summary>
    public void SetIndexCards(int index)
    {
        if (slots.Count < index || slots.Count == 0)
            return;

        for (int i = 0; i < slots.Count; i++)
        {
            slots[i].Selector.SetActive(false);
        }


        if (index >= 0)
        {
            slots[index].Selector.SetActive(true);

            // Each call starts a separate coroutine that clears the highlight on the next press.
            StartCoroutine(CheckOnTouch());
        }
    }

    public void SetIndexMegaCards(int index)
    {
        if (MegaPack.megapacks.Count < index || MegaPack.megapacks.Count == 0)
            return;

        for (int i = 0; i < MegaPack.megapacks.Count; i++)
        {
            MegaPack.megapacks[i].SelectedmegaPack.SetActive(false);

        }

        if (index >= 0)
        {
            MegaPack.megapacks[index].SelectedmegaPack.SetActive(true);

            StartCoroutine(CheckOnTouch(true));
        }

    }

    /// <summary>
    /// Polls once per frame until any touch or the held left mouse button appears, then clears the
    /// card or megapack highlight.
    /// </summary>
    IEnumerator CheckOnTouch(bool isMegapack = false)
    {
        while (Input.touchCount == 0 && !Input.GetMouseButton(0))
        {
            yield return new WaitForEndOfFrame();
        }


        if (!isMegapack)
        {
            SetIndexCards(-1);
        }
        else
        {
            SetIndexMegaCards(-1);
        }
    }

    /// <summary>
    /// Checks car i+1, not car i. Returns true when that car exists in config and the player's
    /// blueprints for it are still below the required count. Example: with 5 cars, i=4 gives false;
    /// i=1 with car 2 at 3 of 10 blueprints gives true.
    /// </summary>
    public bool IsCarOpen(int i)
    {
        if (i + 1 >= ConfigLoader.CarUpgrade.Cars.Count)
            return false;

        if (ProgressCokies.shop.cars[i + 1].BluePrint < ConfigLoader.CarUpgrade.Cars[i + 1].CountBluePrint)
            return true;

        return false;
    }

    /// <summary>
    /// Card buy handler. It maps the card to a product (index-1 on the Fuel tab) and checks
    /// premMoney unless on the Prem tab. Prem products go through the store and rebuild the tab
    /// after granting. Others play the effect, animate the premium counter down, deduct the price
    /// and grant at once.
    /// </summary>
    public void ClickHadler(int index)
    {
        bool isFuel = ActiveBuyWindow != null && ActiveBuyWindow.typeBuy== SCRShopMagazine.eTypePurchases.Fuel;
        // On the Fuel tab this compares Count with index-1; for the fuel card (index 0) that is
        // -1, so the check passes.
        if (ActiveBuyWindow != null && ActiveBuyWindow.values.Count > (isFuel ? index - 1 : index))
        {
            int Price = ActiveBuyWindow.values[isFuel ? index - 1 : index].Price;
            bool isPrem = ActiveBuyWindow.values[isFuel ? index - 1 : index].isPrem;

            if (ProgressCokies.shop.premMoney < Price && ActiveBuyWindow.typeBuy != SCRShopMagazine.eTypePurchases.Prem)
            {
                MusicManager.SetButtonMusic();
                if (GUIUpperPanel.Instance != null)
                {
                    SetTypePanel(typeButton.FindIndex(w => w.typePanel == SCRShopMagazine.eTypePurchases.Prem));
                }
                else
                {
                    if (noMoney != null)
                        noMoney();
                }
                return;
            }

            if(ActiveBuyWindow.typeBuy== SCRShopMagazine.eTypePurchases.Prem)
            {
                // On the Prem tab the card index is used directly as the product index. The
                // callback's grant ends by rebuilding the tab through SetPanel.
                InAppManager.instance.Purchase(ActiveBuyWindow.values[index].typePurchases,
                                                        purchase =>
                                                        {
                                                            slots[index].effect.gameObject.SetActive(false);
                                                            slots[index].effect.gameObject.SetActive(true);

                                                            ProgressCokies.shop.isBuyPrem = true;
                                                            // The label counts from the end of the list: with 5
                                                            // products, card 0 logs as "gold_pack_5".
                                                            AnalyticsManager.Log_Event("premium_shop", "gold_pack_" + (ActiveBuyWindow.values.Count - index), ConfigLoader.TaskRelations.Task(ProgressCokies.progressGame.lastid).indexMission.ToString());
                                                            MusicManager.OnBayShop();
                                                            BuyInAppProduct(index );
                                                            slots[index].effect.gameObject.SetActive(false);
                                                            slots[index].effect.gameObject.SetActive(true);

                                                            SetPanel(ActiveBuyWindow.typeBuy);
                                                        });
            }
            else
            {
                slots[index].effect.gameObject.SetActive(false);
                slots[index].effect.gameObject.SetActive(true);

                List<GUIShopPanel.UpAnimation> anima = new List<GUIShopPanel.UpAnimation>();
                
                MusicManager.OnBayShop();

                anima.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.Premium, Price));

                // Animates Price leaving the premium counter before the deduction below.
                GUIUpperPanel.Instance._shopPanelAnimationDownPlay(anima);

                ProgressCokies.shop.AddPremMoney(-Price, "Buy item " + ActiveBuyWindow.typeBuy.ToString(),"Shop Panel Window");
                BuyInAppProduct(isFuel ? index - 1 : index);
            }
        }
    }

    /// <summary>
    /// On hide, it unregisters the back key and invokes OnClose. It then sends one analytics event
    /// per car blueprint type with its summed count and empties the totals.
    /// </summary>
    void OnDisable()
    {
        //back key
        if (GUIUpperPanel.Instance != null)
            MANInputBackManager.Instance.DestroyLast(GUIUpperPanel.Instance.ClickBackShop);

        if (OnClose != null)
            OnClose();

        if(analistickBuy.Count!= 0)
        {
            for (int i = 0; i < analistickBuy.Count; i++)
                AnalyticsManager.Log_Event("premium_shop", analistickBuy[i].type.ToString(), analistickBuy[i].values.ToString());

            analistickBuy.Clear();
        }
    }

    public void CloseShop()
    {
        Active = false;
    }

    //All buys

    List<AnaliticksBuyPrem> analistickBuy = new List<AnaliticksBuyPrem>();

    /// <summary>
    /// Running blueprint total for one car type. analistickBuy keeps at most one entry per type
    /// until OnDisable clears it.
    /// </summary>
    private class AnaliticksBuyPrem
    {
        public SCRShopMagazine.eTypeShopBuy type;
        public int values;
    }

    /// <summary>
    /// Grants the contents of ActiveBestOfferWindow, which must be non-null (BuyBestOffer checks
    /// this). It handles the same item types as BuyInAppProduct apart from doubled coins. It has no
    /// infinite-fuel case, no car 5 clamp and no garage or panel checks.
    /// </summary>
    public void BuyInAppProductPrem()
    {
        List<SCRShopMagazine.ValuesShop> list = ActiveBestOfferWindow.TypeAndValue;

        _upList.Clear();
        AnaliticksBuyPrem res = null;
        for (int i = 0; i < list.Count; i++)
        {
            switch (list[i].type)
            {
                case SCRShopMagazine.eTypeShopBuy.Coins:
                    ProgressCokies.shop.SetMoney(list[i].value, "Bought by Prem", "Shop Panel Window");
                    _upList.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.Coins, list[i].value));
                    break;
                case SCRShopMagazine.eTypeShopBuy.Fuel:
                    ProgressCokies.progressGame.CountFuel += list[i].value;
                    DPPrices.AddFuelPack(list[i].value, "Bought by Prem", "Shop Panel Window");
                    _upList.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.Fuel, list[i].value));
                    break;
                case SCRShopMagazine.eTypeShopBuy.Prem:
                    ProgressCokies.shop.AddPremMoney(list[i].value, "Bought prem money", "Shop Panel Window");
                    _upList.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.Premium, list[i].value));
                    break;
                case SCRShopMagazine.eTypeShopBuy.BluePrintArmor:
                    ProgressCokies.shop.bluePrintArmor += list[i].value;
                    _upList.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.BlArror, list[i].value));
                    break;
                case SCRShopMagazine.eTypeShopBuy.BluePrintEngine:
                    ProgressCokies.shop.bluePrintSpeed += list[i].value;
                    _upList.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.BlEngine, list[i].value));
                    break;
                case SCRShopMagazine.eTypeShopBuy.BluePrintFuel:
                    ProgressCokies.shop.bluePrintFuel += list[i].value;
                    _upList.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.BlFuel, list[i].value));
                    break;
                case SCRShopMagazine.eTypeShopBuy.BluePrintRocket:
                    ProgressCokies.shop.bluePrintDamage += list[i].value;
                    _upList.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.BlDamege, list[i].value));
                    break;
                case SCRShopMagazine.eTypeShopBuy.BlueCar2:
                    // Car blueprints add no top-bar animation; they are only summed for analytics.
                    ProgressCokies.shop.cars[1].BluePrint += list[i].value;

                    // Find or create this type's entry, then add the amount. Grants of 3 and then
                    // 4 for car 2 give one entry of 7.
                    res = analistickBuy.Find(w => w.type == SCRShopMagazine.eTypeShopBuy.BlueCar2);

                    if (res == null)
                    {
                        res = new AnaliticksBuyPrem();
                        res.type = SCRShopMagazine.eTypeShopBuy.BlueCar2;
                        analistickBuy.Add(res);
                    }
                    res.values += list[i].value;
                    break;
                case SCRShopMagazine.eTypeShopBuy.BlueCar3:
                    ProgressCokies.shop.cars[2].BluePrint += list[i].value;
                    res = analistickBuy.Find(w => w.type == SCRShopMagazine.eTypeShopBuy.BlueCar3);

                    if (res == null)
                    {
                        res = new AnaliticksBuyPrem();
                        res.type = SCRShopMagazine.eTypeShopBuy.BlueCar3;
                        analistickBuy.Add(res);
                    }
                    res.values += list[i].value;
                    break;
                case SCRShopMagazine.eTypeShopBuy.BlueCar4:
                    ProgressCokies.shop.cars[3].BluePrint += list[i].value;
                    res = analistickBuy.Find(w => w.type == SCRShopMagazine.eTypeShopBuy.BlueCar4);

                    if (res == null)
                    {
                        res = new AnaliticksBuyPrem();
                        res.type = SCRShopMagazine.eTypeShopBuy.BlueCar4;
                        analistickBuy.Add(res);
                    }
                    res.values += list[i].value;
                    break;
                case SCRShopMagazine.eTypeShopBuy.BlueCar5:
                    ProgressCokies.shop.cars[4].BluePrint += list[i].value;

                    res = analistickBuy.Find(w => w.type == SCRShopMagazine.eTypeShopBuy.BlueCar5);

                    if (res == null)
                    {
                        res = new AnaliticksBuyPrem();
                        res.type = SCRShopMagazine.eTypeShopBuy.BlueCar5;
                        analistickBuy.Add(res);
                    }
                    res.values += list[i].value;
                    break;
            }
        }

        showDisableAds.SetActive(ProgressCokies.progressGame.countBuys <= 0);

        if (OnBuyProduct != null)
            OnBuyProduct();

        // Plays every animation queued by this grant.
        GUIUpperPanel.Instance._shopPanelAnimationUpPlay(_upList);
    }

    /// <summary>
    /// Grants ActiveBuyWindow.values[index].TypeAndValue. index is a product index, already shifted
    /// on the Fuel tab by ClickHadler. The caller must have the matching tab selected.
    /// </summary>
    public void BuyInAppProduct(int index)
    {
        List<SCRShopMagazine.ValuesShop> list = ActiveBuyWindow.values[index].TypeAndValue;

        _upList.Clear();

        bool isBufusedInc = false;
        AnaliticksBuyPrem res = null;

        bool isMegapack = ActiveBuyWindow.typeBuy == SCRShopMagazine.eTypePurchases.MegaPack;

        for (int i = 0; i < list.Count; i++)
        {
            switch (list[i].type)
            {
                case SCRShopMagazine.eTypeShopBuy.Coins:
                    ProgressCokies.shop.SetMoney(list[i].value, "Bought by Prem","Shop Panel Window");
                    _upList.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.Coins, list[i].value));
                    break;
                case SCRShopMagazine.eTypeShopBuy.MultipleCoins:
                    // Sets the doubled-coin expiry to now plus days in UTC, replacing any earlier
                    // expiry. SetTypePanel(0) then replaces ActiveBuyWindow, so the checks after
                    // the loop see tab 0's category. isMegapack and list were read before that.
                    ProgressCokies.progressGame.doubleCoins = DateTime.UtcNow.AddDays(list[i].days);
                    SetTypePanel(0);
                    break;
                case SCRShopMagazine.eTypeShopBuy.Fuel:
                    // A value of -1 turns on infinite fuel. The -1 still goes to AddFuelPack and
                    // the animation.
                    if (list[i].value == -1)
                        ProgressCokies.progressGame.InfinityFuel = true;
                    else
                        ProgressCokies.progressGame.CountFuel += list[i].value;

                    DPPrices.AddFuelPack(list[i].value, "Bought by Prem", "Shop Panel Window");
                    _upList.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.Fuel, list[i].value));
                    break;
                case SCRShopMagazine.eTypeShopBuy.Prem:
                    ProgressCokies.shop.AddPremMoney(list[i].value, "Bought prem money", "Shop Panel Window");
                    _upList.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.Premium, list[i].value));
                    break;
                case SCRShopMagazine.eTypeShopBuy.BluePrintArmor:
                    ProgressCokies.shop.bluePrintArmor += list[i].value;
                    _upList.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.BlArror, list[i].value));
                    break;
                case SCRShopMagazine.eTypeShopBuy.BluePrintEngine:
                    ProgressCokies.shop.bluePrintSpeed += list[i].value;
                    _upList.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.BlEngine, list[i].value));
                    break;
                case SCRShopMagazine.eTypeShopBuy.BluePrintFuel:
                    ProgressCokies.shop.bluePrintFuel += list[i].value;
                    _upList.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.BlFuel, list[i].value));
                    break;
                case SCRShopMagazine.eTypeShopBuy.BluePrintRocket:
                    ProgressCokies.shop.bluePrintDamage += list[i].value;
                    _upList.Add(new GUIShopPanel.UpAnimation(GUIShopPanel.eTypePanel.BlDamege, list[i].value));
                    break;
                case SCRShopMagazine.eTypeShopBuy.BlueCar2:
                    ProgressCokies.shop.cars[1].BluePrint += list[i].value;

                    res = analistickBuy.Find(w => w.type == SCRShopMagazine.eTypeShopBuy.BlueCar2);
                    if (res == null)
                    {
                        res = new AnaliticksBuyPrem();
                        res.type = SCRShopMagazine.eTypeShopBuy.BlueCar2;
                        analistickBuy.Add(res);
                    }
                    res.values += list[i].value;

                    break;
                case SCRShopMagazine.eTypeShopBuy.BlueCar3:
                    ProgressCokies.shop.cars[2].BluePrint += list[i].value;

                    res = analistickBuy.Find(w => w.type == SCRShopMagazine.eTypeShopBuy.BlueCar3);
                    if (res == null)
                    {
                        res = new AnaliticksBuyPrem();
                        res.type = SCRShopMagazine.eTypeShopBuy.BlueCar3;
                        analistickBuy.Add(res);
                    }
                    res.values += list[i].value;

                    break;
                case SCRShopMagazine.eTypeShopBuy.BlueCar4:
                    ProgressCokies.shop.cars[3].BluePrint += list[i].value;

                    res = analistickBuy.Find(w => w.type == SCRShopMagazine.eTypeShopBuy.BlueCar4);
                    if (res == null)
                    {
                        res = new AnaliticksBuyPrem();
                        res.type = SCRShopMagazine.eTypeShopBuy.BlueCar4;
                        analistickBuy.Add(res);
                    }
                    res.values += list[i].value;

                    break;
                case SCRShopMagazine.eTypeShopBuy.BlueCar5:
                    ProgressCokies.shop.cars[4].BluePrint += list[i].value;
                    // Caps car 5 at its required count. Example: 8 owned + 5 granted with 10
                    // required gives 10.
                    ProgressCokies.shop.cars[4].BluePrint = Mathf.Clamp(ProgressCokies.shop.cars[4].BluePrint, 0
                        , ConfigLoader.CarUpgrade.Cars[4].CountBluePrint);

                    res = analistickBuy.Find(w => w.type == SCRShopMagazine.eTypeShopBuy.BlueCar5);
                    if (res == null)
                    {
                        res = new AnaliticksBuyPrem();
                        res.type = SCRShopMagazine.eTypeShopBuy.BlueCar5;
                        analistickBuy.Add(res);
                    }
                    res.values += list[i].value;

                    // Marks that a megapack grant gave car 5 blueprints, so the garage check below
                    // may run.
                    isBufusedInc = true;
                    break;
            }
        }

        DisableFuel();
        showDisableAds.SetActive(ProgressCokies.progressGame.countBuys <= 0);

        // On the blueprint tab, the card hides once its car has all blueprints, and the garage
        // check runs. When UpdateBuyPanel reports that every car is complete, the shop moves to
        // the BluePrint tab.
        if (ActiveBuyWindow.typeBuy == SCRShopMagazine.eTypePurchases.CarsBluePrints)
        {
            slots[index].Active = IsCarOpen(index);
            if (!IsCarOpen(index))
                CheckGarage();

            if (UpdateBuyPanel())
            {
                SetPanel(SCRShopMagazine.eTypePurchases.BluePrint);
            }
        }
        if (isMegapack)
        {
            if (isBufusedInc && !IsCarOpen(IndexGunTrack))
                CheckGarage();
        }

        if (OnBuyProduct != null)
            OnBuyProduct();

        GUIUpperPanel.Instance._shopPanelAnimationUpPlay(_upList);
    }

    /// <summary>
    /// Counts blueprint products whose car (i+1) is no longer collecting. If that equals the
    /// product count and the marker still shows, it hides the marker and returns true. Because the
    /// marker is then hidden, later calls return false. Example: 4 products with cars 2 to 5 all
    /// complete gives 4 == 4.
    /// </summary>
    public bool UpdateBuyPanel()
    {
        int CarOpenObuy = 0;
        SCRShopMagazine.PuschasesType _ShopBuy = ConfigLoader.NewShop.values.Find(w => w.typeBuy == SCRShopMagazine.eTypePurchases.CarsBluePrints);
        for(int i = 0; i < _ShopBuy.values.Count; i++)
        {
            if (!IsCarOpen(i))
                CarOpenObuy++;
        }

        ShopTypeButton typeObj = typeButton.Find(w => w.typePanel == SCRShopMagazine.eTypePurchases.CarsBluePrints);
        if (CarOpenObuy == _ShopBuy.values.Count && typeObj.IcoMegaPack.activeSelf== true)
        {
            typeObj.IcoMegaPack.SetActive(false);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Loads the garage scene for the first car, in list order, whose blueprints meet its required
    /// count. The collect-car tutorial is queued only the first time.
    /// </summary>
    void CheckGarage()
    {
        for (int i = 0; i < ProgressCokies.shop.cars.Length; i++)
        {
            bool allActiveBlueprint = ProgressCokies.shop.cars[i].BluePrint >= ConfigLoader.CarUpgrade.Cars[i].CountBluePrint;
            if (allActiveBlueprint)
            {
                if (!ProgressCokies.progressGame.showCollectCar)
                {
                    ProgressCokies.progressGame.showCollectCar = true;
                    GUIGarageModel.ShowTutorial = GUIDataTutorial.eTypeTurorial.collectCar;
                }
                MANGameManager.LoadScene(MANGameManager.eScenes.GarageScene, true,true);
                break;
            }
        }
    }

    //statuscrossmenu
    public bool StateCrossmenu
    {
        // True in the cross menu, map, saloon and garage states; OnEnable uses it to show the
        // CarsBluePrints tab.
        get
        {
            return MANGameManager.CurrentState == MANGameManager.eStates.CrossMenu ||
                MANGameManager.CurrentState == MANGameManager.eStates.Map ||
                MANGameManager.CurrentState == MANGameManager.eStates.Saloon ||
                MANGameManager.CurrentState == MANGameManager.eStates.Garage;
        }
    }

    //for ui
    public bool Active
    {
        // Reads and sets this object's own active flag. Setting false hides the shop and triggers
        // OnDisable.
        get
        {
            return gameObject.activeSelf;
        }
        set
        {
            gameObject.SetActive(value);
        }
    }
}
