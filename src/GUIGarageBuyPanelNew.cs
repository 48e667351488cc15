/*
 * Shows the upgrade purchase panel for one stat (Damage, Armor, Speed or Fuel) of the garage's
 * current car. SetBuyWindow fills the texts, colors and button states from two price bundles, with
 * bundles[0] giving the currency cost and bundles[1] the blueprint count. It stores those values
 * and then activates the panel. The upgrade button raises OnBuy with the stored values, so
 * SetBuyWindow must run before any click. Shop buttons open the upper panel's shop on a matching
 * tab, and the find button either loads the map to hunt for blueprints or opens the blueprint
 * shop. Enabling registers Close with the back-input manager, and disabling raises onClose.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class GUIGarageBuyPanelNew : MonoBehaviour
{
    /// <summary>
    /// Parameters as OnUpgrade passes them: needed blueprints, owned blueprints, currency price,
    /// stat key and currency name.
    /// </summary>
    public delegate void OnNeedBuy(int needB, int currentB, int current, string key, string type);

    /// <summary>
    /// Starts as an empty lambda so OnUpgrade can invoke it without a null check when nothing has
    /// subscribed.
    /// </summary>
    public event OnNeedBuy OnBuy = (needB, currentB, c, key, type) => { }; 

    [Header("Texts")]
    [SerializeField] private Text _level;
    [SerializeField] private Text _timer;
    [SerializeField] private Text _priceCoins;
    [SerializeField] private Text _priceGold;
    [SerializeField] private Text _priceBluePrint;

    [Header("Buttons")]
    [Space]
    [SerializeField] private Button _closeBtn;
    [SerializeField] private Button _closeTapBtn;
    [SerializeField] private Button _buyCoint;
    [SerializeField] private Button _buyPrem;
    [SerializeField] private Button _buyBluePrint;
    [SerializeField] private Button _findBluePrint;
    [SerializeField] private Button _buyUpgrade;

    [Header("Scripts")]
    [Space]
    [SerializeField] private List<GUIGarageBuyPanel.BluePrintIco> _findBluePrintNames;
    [SerializeField] private List<GUIGarageBuyPanel.BluePrintIco> _partsTypesName;
    [SerializeField] private List<GUIGarageBuyPanel.BluePrintIco> _partsTypeFind;
    [SerializeField] private List<GUIGarageBuyPanel.BluePrintIco> _iconParts;

    [Header("GameObjects")]
    [Space]
    [SerializeField] private GameObject _coinsPlus;
    [SerializeField] private GameObject _premPlus;
    [SerializeField] private GameObject _bluePrintPlus;
    [SerializeField] private GameObject _noCoinsBack;
    [SerializeField] private GameObject _noPremBack;
    [SerializeField] private GameObject _noPartsBack;

    [Header("Color")]
    [Space]
    [SerializeField] private Color _colorCoint;
    [SerializeField] private Color _colorPrem;
    [SerializeField] private Color _partsColor;
    [SerializeField] private Color _noColor;

    [Header("Other")] [Space]
    [SerializeField] private Animator _animationUpgrade;
    [SerializeField] private CanvasGroup _alpha;

    /// <summary>
    /// Empty default so OnDisable can invoke it with no listener attached.
    /// </summary>
    public Action onClose = () => { };

    /// <summary>
    /// Cost in currency from bundles[0]; written by SetBuyWindow and read by OnUpgrade.
    /// </summary>
    private int _price;
    /// <summary>
    /// Blueprints required, taken from bundles[1].
    /// </summary>
    private int _needParts;
    /// <summary>
    /// Blueprints the player owns, as passed to SetBuyWindow.
    /// </summary>
    private int _currentParts;

    /// <summary>
    /// Stat name from the last SetBuyWindow call; FindParts uses it to pick the reward type.
    /// </summary>
    private string _key = string.Empty;
    /// <summary>
    /// Currency name resolved from the price's currency id; "Coins" selects the coin controls, any
    /// other value selects the premium ones.
    /// </summary>
    private string _buy = string.Empty;
    /// <summary>
    /// Reward type name FindParts searches for in level rewards.
    /// </summary>
    private string _find = string.Empty;

    /// <summary>
    /// Shop entry chosen per stat in SetBuyWindow, used by the blueprint buy button and the
    /// FindParts fallback.
    /// </summary>
    private SCRShopMagazine.eTypeShopBuy _bluePrint;

    public void Start ()
    {
        _closeBtn.onClick.AddListener(() => { Close(); });

        _closeTapBtn.onClick.AddListener(() => { Close(); });

        _buyUpgrade.onClick.AddListener(() => { OnUpgrade(); });

        _buyCoint.onClick.AddListener(() => { OpenShop(SCRShopMagazine.eTypeShopBuy.Coins); });

        _buyPrem.onClick.AddListener(() => { OpenShop(SCRShopMagazine.eTypeShopBuy.Prem); });

        // The lambda reads _bluePrint at click time, so it follows the latest SetBuyWindow call,
        // not the value at Start.
        _buyBluePrint.onClick.AddListener(() => { OpenShop(_bluePrint); });

        _findBluePrint.onClick.AddListener(FindParts);
    }

    void OnUpgrade()
    {
         // Performs no affordability check itself; the interactable state set in SetBuyWindow is
         // what gates this click.
         OnBuy(_needParts, _currentParts, _price, _key, _buy);
    }

    void OpenShop(SCRShopMagazine.eTypeShopBuy type)
    {
        // Coins and Prem open their own tabs at index 0; the four blueprint types open the
        // Blueprints tab at index 1 with that type. Any other enum value does nothing.
        switch (type)
        {
            case SCRShopMagazine.eTypeShopBuy.Prem:
                MusicManager.SetButtonMusic();
                GUIUpperPanel.Instance.OpenWindowShop(GUIShopPanel.eTypePanel.Premium, 0, SCRShopMagazine.eTypeShopBuy.Coins);
                break;
            case SCRShopMagazine.eTypeShopBuy.Coins:
                MusicManager.SetButtonMusic();
                GUIUpperPanel.Instance.OpenWindowShop(GUIShopPanel.eTypePanel.Coins, 0, SCRShopMagazine.eTypeShopBuy.Coins);
                break;
            case SCRShopMagazine.eTypeShopBuy.BluePrintArmor:
                MusicManager.SetButtonMusic();
                GUIUpperPanel.Instance.OpenWindowShop(GUIShopPanel.eTypePanel.Blueprints, 1,
                    SCRShopMagazine.eTypeShopBuy.BluePrintArmor);
                break;
            case SCRShopMagazine.eTypeShopBuy.BluePrintEngine:
                MusicManager.SetButtonMusic();
                GUIUpperPanel.Instance.OpenWindowShop(GUIShopPanel.eTypePanel.Blueprints, 1,
                    SCRShopMagazine.eTypeShopBuy.BluePrintEngine);
                break;
            case SCRShopMagazine.eTypeShopBuy.BluePrintFuel:
                MusicManager.SetButtonMusic();
                GUIUpperPanel.Instance.OpenWindowShop(GUIShopPanel.eTypePanel.Blueprints, 1,
                    SCRShopMagazine.eTypeShopBuy.BluePrintFuel);
                break;
            case SCRShopMagazine.eTypeShopBuy.BluePrintRocket:
                MusicManager.SetButtonMusic();
                GUIUpperPanel.Instance.OpenWindowShop(GUIShopPanel.eTypePanel.Blueprints, 1,
                    SCRShopMagazine.eTypeShopBuy.BluePrintRocket);
                break;
        }
    }

    public void Close()
    {
        // Hands the same Close delegate that OnEnable registered to the back-input manager before
        // hiding the panel.
        MANInputBackManager.Instance.DestroyLast(Close);
        gameObject.SetActive(false);
    }

    private void FindParts()
    {
        // Maps the stat key to a reward type name; a key matching no case leaves _find at its
        // previous value.
        switch (_key)
        {
            case "Armor":
                _find = "BluePrintArmor";
                break;
            case "Fuel":
                _find = "BluePrintFuel";
                break;
            case "Damage":
                _find = "BluePrintDamage";
                break;
            case "Speed":
                _find = "BluePrintEngine";
                break;
        }

        // If an open level still offers this blueprint, the map is loaded with the key stored for
        // it. Otherwise the blueprint shop opens instead.
        if (IsFindBluePrintInReward(_find))
        {
            // Only an owned car becomes the chosen car for the map run; otherwise the previous
            // choice stays.
            if (ProgressCokies.shop.cars[GUIGarageModel.currentCar].bought)
            {
                ProgressCokies.progressGame.choosenCar = GUIGarageModel.currentCar;
            }
            LogicCrossMenu.MapLoadBlFind = _key;
            MANGameManager.StateChange(MANGameManager.eStates.Map, true);
            MANGameManager.LoadScene(MANGameManager.eScenes.CrossMenu, true, true);
        }
        else
        {
            GUIUpperPanel.Instance.OpenWindowShop(GUIShopPanel.eTypePanel.Blueprints, 1, _bluePrint);
            return;
        }
    }

    /// <summary>
    /// Walks every task, skips those whose level is closed, and scans rewards starting at the
    /// level's rewardBluePrint index, returning true on the first matching TypeReward. For example,
    /// with rewardBluePrint 2 and 4 rewards, only indexes 2 and 3 are checked. With an index at or
    /// past the end, nothing in that task is checked.
    /// </summary>
    public bool IsFindBluePrintInReward(string find)
    {
        foreach (SCRTasksRelations.TaskItem task in ConfigLoader.TaskRelations.tasks)
        {
            var level = ProgressCokies.levels.GetLevelByID(task.id);
            if (level.isOpen)
            {
                for (int i = level.rewardBluePrint; i < task.rewards.Length; i++)
                {
                    if (task.rewards[i].TypeReward == find)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    void OnEnable()
    {
        MANInputBackManager.Instance.RegisterAction(Close);

        // The tap-outside close button is shown again each time the panel is enabled.
        _closeTapBtn.gameObject.SetActive(true);
    }

    void OnDisable()
    {
        onClose.Invoke();
    }

    /// <summary>
    /// bundles needs at least two entries, each with at least one price, or the indexing below
    /// throws; currentMoney is compared against the price in whichever currency bundles[0] names.
    /// </summary>
    public void SetBuyWindow(string name, int countParts, JSONBundle[] bundles, float needTime, int currentMoney)
    {
        int cur = 0;
        // Shows only entries whose key equals name; _iconParts is read with the same index, so it
        // must be at least as long as _partsTypesName.
        for (int i = 0; i < _partsTypesName.Count; i++)
        {
            _partsTypesName[i].go.SetActive(_partsTypesName[i].key == name);
            _iconParts[i].go.SetActive(_iconParts[i].key == name);
        }

        for (int i = 0; i < _findBluePrintNames.Count; i++)
        {
            _findBluePrintNames[i].go.SetActive(_findBluePrintNames[i].key == name);
        }

        // A name matching no case leaves _bluePrint at its previous value.
        switch (name)
        {
            case "Damage":
                cur = ProgressCokies.shop.cars[GUIGarageModel.currentCar].damageProgress;
                _bluePrint = SCRShopMagazine.eTypeShopBuy.BluePrintRocket;

                break;
            case "Armor":
                cur = ProgressCokies.shop.cars[GUIGarageModel.currentCar].armorProgress;
                _bluePrint = SCRShopMagazine.eTypeShopBuy.BluePrintArmor;

                break;
            case "Speed":
                cur = ProgressCokies.shop.cars[GUIGarageModel.currentCar].speedProgress;
                _bluePrint = SCRShopMagazine.eTypeShopBuy.BluePrintEngine;

                break;
            case "Fuel":
                cur = ProgressCokies.shop.cars[GUIGarageModel.currentCar].fuelProgress;
                _bluePrint = SCRShopMagazine.eTypeShopBuy.BluePrintFuel;

                break;
        }

        _level.text = SmartLocalization.MANLocalizationManager.Instance.GetWord(name);
        // Shows owned over needed, e.g. 3/5, colored _noColor because 3 is below 5.
        _priceBluePrint.text = $"{countParts}/{bundles[1].prices[0].value}";
        _priceBluePrint.color = countParts >= bundles[1].prices[0].value ? _partsColor : _noColor;
        _findBluePrint.gameObject.SetActive(countParts < bundles[1].prices[0].value);

        _timer.text = Helpers.TimeToString (needTime);

        _needParts = bundles[1].prices[0].value;
        _currentParts = countParts;
        _price = bundles[0].prices[0].value;

        _key = name;
        // The currency id is turned into a name so the coin or premium button can be chosen below.
        _buy = DPPrices.CurrencyId2Name (bundles[0].prices[0].currencyId);
        _buyCoint.gameObject.SetActive(_buy == "Coins" );
        _buyPrem.gameObject.SetActive(_buy != "Coins" );
        // The find button needs both a blueprint shortfall and at least 5 won levels.
        _findBluePrint.gameObject.SetActive(countParts < bundles[1].prices[0].value && ProgressCokies.levels.CountWonLevels >= 5);

        _bluePrintPlus.SetActive(countParts < bundles[1].prices[0].value);
        // Upgrading needs both enough currency and enough blueprints. For example, with 100 money
        // against a price of 150, the button is not interactable, the animation is off and alpha
        // is 0.5.
        _buyUpgrade.interactable = currentMoney >= bundles[0].prices[0].value && countParts >= bundles[1].prices[0].value;
        // Disabling the Button component stops clicks while leaving it visible.
        _buyBluePrint.enabled = countParts < bundles[1].prices[0].value;

        _animationUpgrade.enabled = currentMoney >= bundles[0].prices[0].value && countParts >= bundles[1].prices[0].value;

        _alpha.alpha = currentMoney >= bundles[0].prices[0].value && countParts >= bundles[1].prices[0].value ? 1 : 0.5f;

        _noPartsBack.SetActive(countParts < bundles[1].prices[0].value);
        if (_buy == "Coins")
        {
            // When affordable only the price shows, e.g. "150"; otherwise "100/150".
            _priceCoins.text = currentMoney >= bundles[0].prices[0].value ? $"{bundles[0].prices[0].value}" : $"{currentMoney}/{bundles[0].prices[0].value}";
            _priceCoins.color = currentMoney >= bundles[0].prices[0].value ? _colorCoint : _noColor;

            _coinsPlus.SetActive(currentMoney < bundles[0].prices[0].value);
            // The coin shop shortcut responds only when the player is short of coins.
            _buyCoint.enabled = currentMoney < bundles[0].prices[0].value;

            _noCoinsBack.SetActive(currentMoney < bundles[0].prices[0].value);
        }
        else
        {
            _priceGold.text = currentMoney >= bundles[0].prices[0].value ? $"{bundles[0].prices[0].value}" : $"{currentMoney}/{bundles[0].prices[0].value}";
            _priceGold.color = currentMoney >= bundles[0].prices[0].value ? _colorPrem : _noColor;

            _premPlus.SetActive(currentMoney < bundles[0].prices[0].value);
            _buyPrem.enabled = currentMoney < bundles[0].prices[0].value;

            _noPremBack.SetActive(currentMoney < bundles[0].prices[0].value);
        }

        // Activating the object runs OnEnable, which registers the back action.
        gameObject.SetActive(true);
    }
}
