/*
 * Drives the shared top bar of the menus. It copies stored coins, premium currency, fuel and four
 * blueprint counts into text fields, and sends its currency buttons into the shop panel on the
 * matching tab. Opening the shop always takes the same steps: remember the current panel in
 * lastTypePanel, pause audio, switch titles and buttons with ChangeTypePanel, then pick the tab.
 * Closing reverses these steps from lastTypePanel. UpdatePanel refreshes the counts from Awake,
 * after purchases, after count animations, and from Update whenever coins, premium or fuel change.
 * A static OpenInAwake request lets a scene open the shop shortly after Start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class GUIUpperPanel : MonoBehaviour
{
    private const int COUNTSHOWUPGRADE = 5;

    /// <summary>
    /// The getter caches this on first use and OnDestroy clears it, so after the bar is destroyed
    /// the next access searches the scene again. It is null when no active bar exists.
    /// </summary>
    private static GUIUpperPanel _instance;
    public static GUIUpperPanel Instance
	{
		get
		{
            if (_instance == null)
            {
                _instance = FindObjectOfType<GUIUpperPanel>();
            }
            return _instance;
		}
	}

    [SerializeField]
    UpperBarTexts _texts;
    [SerializeField]
    UpperBarAnimation _animation;
    /// <summary>
    /// Plus icons beside the counters. Index 2 is the one the code hides whenever fuel is infinite,
    /// so the array needs at least three entries.
    /// </summary>
    [SerializeField]
    GameObject[] PlusObjects;

    /// <summary>
    /// Set while ButtonsInteractable is false. It stops Update from turning the fuel button back on
    /// during that time.
    /// </summary>
    bool _blockTutorial;

    /// <summary>
    /// One animator per counter. The count animations fire its "AddValue" or "MinusValue" trigger.
    /// </summary>
    [System.Serializable]
    public struct UpperBarAnimation
    {
        public Animator _coinsAdd;
        public Animator _premAdd;
        public Animator _fuelAdd;
        public Animator _damageAdd;
        public Animator _armorAdd;
        public Animator _engineAdd;
        public Animator _blfuelAdd;
    }
    /// <summary>
    /// Label slots: five panel titles that ChangeTypePanel shows one at a time, and seven counters
    /// that UpdatePanel and the count animations write into.
    /// </summary>
    [System.Serializable]
    public struct UpperBarTexts
    {
        public Text _saloonTxt;
        public Text _mapTxt;
        public Text _crossmenuTxt;
        public Text _garageTxt;
        public Text _shopText;
        public Text _moneyTxt;
        public Text _premiumTxt;
        public Text _fuelTxt;
        public Text _blueArmorTxt;
        public Text _blueFuelTxt;
        public Text _blueEngineTxt;
        public Text _blueDamageTxt;
    }

    [SerializeField]
    Image _fuelImage;
    [SerializeField]
    ParticleSystem _upgradeEffect;

    public GUINotCoinsWindow CoinsWindow;

    public GUIShopMagazine _newShopPanel;

    public GUISpecialOfferWindow specialOffer;

    /// <summary>
    /// Static, so a request set before a scene loads survives into it. Start turns a value other
    /// than None into a delayed shop opening, and BlockFroTime resets it to None. While a request
    /// is pending, entering Crossmenu skips the special-offer window.
    /// </summary>
    public static GUIShopPanel.eTypePanel OpenInAwake = GUIShopPanel.eTypePanel.None;

    public enum eTypePanel
    {
        Saloon,
        Map,
        Crossmenu,
        Garage,
        Shop
    }

    public event ClosedShop closedShop;
    public delegate void ClosedShop();

    public System.Action OnBackGarage;
    public System.Action OnBackCrossmenu;

    public static bool TextFuel;
    public Button backButton;
    public Button backShopButton;
    public Button settingsButton;

    [SerializeField]
    Button _fuelButton;
    [SerializeField]
    Button _premButton;
    [SerializeField]
    Button _coinsButton;
    [SerializeField]
    Button _bluePrintsButton;
    [SerializeField]
    Button _btnGarage;
    [SerializeField]
    Button _specialShop;

    [SerializeField]
    GameObject _garageUpgrade;

    [SerializeField]
    GameObject _fuelInfinity;

    /// <summary>
    /// Awake and every UpdatePanel recompute the marker's visibility from config, so a value set
    /// here lasts only until the next refresh.
    /// </summary>
    public bool SpecialButton
    {
        get
        {
            return _specialShop.gameObject.activeSelf;
        }
        set
        {
            _specialShop.gameObject.SetActive(value);
        }
    }

    [HideInInspector]
    public eTypePanel typePanel;

    /// <summary>
    /// Panel to return to when the shop closes. Every shop-opening path copies typePanel here only
    /// when it is not already Shop, so switching tabs inside the shop keeps the real previous
    /// panel. It starts as the enum default, Saloon.
    /// </summary>
    private eTypePanel lastTypePanel;

    /// <summary>
    /// Shows exactly one title text, the one mapped to panel, and sets which navigation buttons are
    /// visible. It relies on textDictionary, which Awake fills, so calls made before Awake change
    /// no titles.
    /// </summary>
    public void ChangeTypePanel(eTypePanel panel)
    {
        foreach (eTypePanel tp in textDictionary.Keys)
        {
            if (textDictionary[tp] != null)
            {
                textDictionary[tp].gameObject.SetActive (panel == tp);
            }
        }

        // On entering the cross menu with no pending OpenInAwake request, the special-offer window
        // appears if the config says so. Its shop link is then wired to the megapack tab.
        if (panel == eTypePanel.Crossmenu && OpenInAwake == GUIShopPanel.eTypePanel.None)
        {
            specialOffer.gameObject.SetActive(ConfigLoader.ShowMegapacksLevels.GetActiveWindow());
            ConfigLoader.ShowMegapacksLevels.SetActiveWindow();
            specialOffer.goToShop = SetSpecialOffer;
        }

        typePanel = panel;
        // The back button is hidden on the cross menu, in the shop and while the tap tutorial
        // runs. The Garage check after it overrides all three conditions, so the garage always
        // gets a back button.
        backButton.gameObject.SetActive(panel != eTypePanel.Crossmenu && panel != eTypePanel.Shop && !ProgressCokies.progressGame.TapTutorial);

        if (panel == eTypePanel.Garage)
        {
            backButton.gameObject.SetActive(true);
        }

        // The shop has its own back button, and settings appear only on the cross menu.
        backShopButton.gameObject.SetActive(panel == eTypePanel.Shop);
        settingsButton.gameObject.SetActive(panel == eTypePanel.Crossmenu);

    }

    /// <summary>
    /// Hides both back buttons. The next ChangeTypePanel call sets them again from the panel.
    /// </summary>
    public void DisableButton()
    {
        backButton.gameObject.SetActive (false);
        backShopButton.gameObject.SetActive (false);
    }

    /// <summary>
    /// Title text per panel, filled once in Awake. ChangeTypePanel skips a null entry.
    /// </summary>
    private Dictionary<eTypePanel, Text> textDictionary = new Dictionary<eTypePanel, Text>();
	private void Awake()
	{
        // Input stays single-touch for as long as the bar exists. OnDestroy turns multi-touch back
        // on.
        Input.multiTouchEnabled = false;

        textDictionary.Add(eTypePanel.Crossmenu, _texts._crossmenuTxt);
        textDictionary.Add(eTypePanel.Map, _texts._mapTxt);
        textDictionary.Add(eTypePanel.Garage, _texts._garageTxt);
        textDictionary.Add(eTypePanel.Saloon, _texts._saloonTxt);
        textDictionary.Add(eTypePanel.Shop, _texts._shopText);

        // Any purchase in the shop panel refreshes every counter.
        _newShopPanel.OnBuyProduct += () =>
        {
            UpdatePanel();
        };

        // Four shop buttons share one pattern. Nothing happens during the cross-menu tutorial.
        // Outside gameplay states and outside the shop, the switch runs inside a transition: save
        // the current panel, pause audio, show the shop panel, then choose the tab. If the shop is
        // already open, or the game is in a play, pause, brief or revive state, only the tab
        // changes and the panel titles stay as they are.
        _premButton.onClick.AddListener(() =>
            {
                bool isGame = MANGameManager.CurrentState == MANGameManager.eStates.BriefGame
                        || MANGameManager.CurrentState == MANGameManager.eStates.Pause
                        || MANGameManager.CurrentState == MANGameManager.eStates.Game
                        || MANGameManager.CurrentState == MANGameManager.eStates.Revive;

                if (LogicCrossMenu.Instance != null && LogicCrossMenu.Instance.IsTutorial) return;

				if (typePanel != eTypePanel.Shop && !isGame)
				{
					MANGameManager.Transition(() =>
						{
							if (typePanel != eTypePanel.Shop)
							{
								lastTypePanel = typePanel;
							}
							ActiveSoundEffectShop(false);
							ChangeTypePanel(eTypePanel.Shop);
							_newShopPanel.SetPanel(SCRShopMagazine.eTypePurchases.Prem);
						});
				}
				else
				{
					_newShopPanel.SetPanel(SCRShopMagazine.eTypePurchases.Prem);
				}
            });
        
        // Same flow as the premium button, landing on the blueprint tab.
        _bluePrintsButton.onClick.AddListener(() =>
            {
                bool isGame = MANGameManager.CurrentState == MANGameManager.eStates.BriefGame
                        || MANGameManager.CurrentState == MANGameManager.eStates.Pause
                        || MANGameManager.CurrentState == MANGameManager.eStates.Game
                        || MANGameManager.CurrentState == MANGameManager.eStates.Revive;

                if (LogicCrossMenu.Instance != null && LogicCrossMenu.Instance.IsTutorial) return;

				if (typePanel != eTypePanel.Shop && !isGame)
				{
					MANGameManager.Transition(() =>
						{
							if (typePanel != eTypePanel.Shop)
							{
								lastTypePanel = typePanel;
							}
							ActiveSoundEffectShop(false);
							ChangeTypePanel(eTypePanel.Shop);
							_newShopPanel.SetPanel(SCRShopMagazine.eTypePurchases.BluePrint);
						});
				}
				else
				{
					_newShopPanel.SetPanel(SCRShopMagazine.eTypePurchases.BluePrint);
				}
            }
        );

        // The garage shortcut is ignored during the tutorial and in any gameplay state. Otherwise
        // it stops the music, closes an open shop, sets the Garage state, requests the garage
        // scene and pushes Garage onto LogicCrossMenu.Enters, in that order.
        _btnGarage.onClick.AddListener(() =>
            {
                bool isGame = MANGameManager.CurrentState == MANGameManager.eStates.BriefGame
                        || MANGameManager.CurrentState == MANGameManager.eStates.Pause
                        || MANGameManager.CurrentState == MANGameManager.eStates.Game
                        || MANGameManager.CurrentState == MANGameManager.eStates.Revive;

                if ((LogicCrossMenu.Instance != null && LogicCrossMenu.Instance.IsTutorial) || isGame)
                    return;
                

                if (MANGameManager.CurrentState == MANGameManager.eStates.CrossMenu)
                {
                    MusicManager.StopAllMusic();
                }
                else if (MANGameManager.CurrentState == MANGameManager.eStates.Saloon)
                {
                    MusicManager.StopAllMusic();
                }
                else
                {
                    MusicManager.StopAllMusic();
                }

                // An open shop is closed without a transition first, so titles and audio go back
                // to lastTypePanel before the garage scene starts loading.
                if (_newShopPanel.Active)
                {
                    ClickBackShopInstantly();
                }

                MANGameManager.StateChange(MANGameManager.eStates.Garage, true);
                MANGameManager.LoadScene (MANGameManager.eScenes.GarageScene, true, true);
                LogicCrossMenu.Enters.Push(eTypePanel.Garage);
            }
        );
    
        // Same flow as the premium button, landing on the coins tab.
        _coinsButton.onClick.AddListener(() =>
            {
                bool isGame = MANGameManager.CurrentState == MANGameManager.eStates.BriefGame
                        || MANGameManager.CurrentState == MANGameManager.eStates.Pause
                        || MANGameManager.CurrentState == MANGameManager.eStates.Game
                        || MANGameManager.CurrentState == MANGameManager.eStates.Revive;

                if (LogicCrossMenu.Instance != null && LogicCrossMenu.Instance.IsTutorial) return;

				if (typePanel != eTypePanel.Shop && !isGame)
				{
					MANGameManager.Transition(() =>
						{
							if (typePanel != eTypePanel.Shop)
							{
								lastTypePanel = typePanel;
							}
							ActiveSoundEffectShop(false);
							ChangeTypePanel(eTypePanel.Shop);
							_newShopPanel.SetPanel(SCRShopMagazine.eTypePurchases.Coins);
						});
				}
				else
				{
					_newShopPanel.SetPanel(SCRShopMagazine.eTypePurchases.Coins);
				}
            });
        
        // Same flow, landing on the fuel tab. Update keeps this button disabled while fuel is
        // infinite.
        _fuelButton.onClick.AddListener(() =>
            {
                bool isGame = MANGameManager.CurrentState == MANGameManager.eStates.BriefGame
                        || MANGameManager.CurrentState == MANGameManager.eStates.Pause
                        || MANGameManager.CurrentState == MANGameManager.eStates.Game
                        || MANGameManager.CurrentState == MANGameManager.eStates.Revive;

                if (LogicCrossMenu.Instance != null && LogicCrossMenu.Instance.IsTutorial) return;

				if (typePanel != eTypePanel.Shop && !isGame)
				{
					MANGameManager.Transition(() =>
						{
							if (typePanel != eTypePanel.Shop)
							{
								lastTypePanel = typePanel;
							}
							ActiveSoundEffectShop(false);
							ChangeTypePanel(eTypePanel.Shop);
							_newShopPanel.SetPanel(SCRShopMagazine.eTypePurchases.Fuel);
						});
				}
				else
				{
					_newShopPanel.SetPanel(SCRShopMagazine.eTypePurchases.Fuel);
				}
            });

        _specialShop.onClick.AddListener(() =>
            {
                SetSpecialOffer();
            });

        // Initial marker state. UpdatePanel below sets it again from the same config call.
        _specialShop.gameObject.SetActive(ConfigLoader.ShowMegapacksLevels.GetActiveUpperMarker());

        // First fill of all counters, before any frame runs.
        UpdatePanel();

        backShopButton.onClick.AddListener(() =>
            {
                ClickBackShop();
            });
	}

    /// <summary>
    /// Opens the megapack tab through the shared shop flow. The special-shop button and the
    /// special-offer window's link both use it. Only the transition path also scrolls to a card:
    /// GetShowMegapack is asked with the number of won levels and the last index of the returned
    /// list is chosen. A list of three entries selects card 2, while an empty list leaves the
    /// default card.
    /// </summary>
    private void SetSpecialOffer()
    {
        bool isGame = MANGameManager.CurrentState == MANGameManager.eStates.BriefGame
            || MANGameManager.CurrentState == MANGameManager.eStates.Pause
            || MANGameManager.CurrentState == MANGameManager.eStates.Game
            || MANGameManager.CurrentState == MANGameManager.eStates.Revive;
        if (LogicCrossMenu.Instance != null && LogicCrossMenu.Instance.IsTutorial) return;

        if (typePanel != eTypePanel.Shop && !isGame)
        {
            MANGameManager.Transition(() =>
                {
                    if (typePanel != eTypePanel.Shop)
                    {
                        lastTypePanel = typePanel;
                    }
                    ActiveSoundEffectShop(false);
                    ChangeTypePanel(eTypePanel.Shop);
                    _newShopPanel.SetPanel(SCRShopMagazine.eTypePurchases.MegaPack);
                    List<int> showPack =
                        ConfigLoader.ShowMegapacksLevels.GetShowMegapack(ProgressCokies.levels.CountWonLevels);
                    if (showPack.Count != 0)
                        _newShopPanel.SetIndexMegaCards(showPack.Count-1);
                });
        }
        else
        {
            _newShopPanel.SetPanel(SCRShopMagazine.eTypePurchases.MegaPack);
        }
    }

	/// <summary>
	/// Reads only the coins button. Setting false locks all four currency buttons and blocks
	/// Update's fuel-button sync. Setting true unlocks them, except that infinite fuel keeps the
	/// fuel button off.
	/// </summary>
	public bool ButtonsInteractable
	{
		get
		{
			return _coinsButton.interactable;
		}

		set
		{
            _bluePrintsButton.interactable = _fuelButton.interactable = _premButton.interactable = _coinsButton.interactable = value;
		    _blockTutorial = !value;

		    if (ProgressCokies.progressGame.InfinityFuel)
		        _fuelButton.interactable = false;
		}
	}

	/// <summary>
	/// Picks which shop card to pre-select for a player who needs needValue of a currency.
	/// Blueprint and car-blueprint buy types return a fixed card index without looking at stock.
	/// For coins, fuel and premium, the shortfall is needValue minus what the player holds. The
	/// tier list of typePurchase from ConfigLoader.NewShop is then scanned by the first amount of
	/// each card.
	/// </summary>
	public int IndexBuyProduct(SCRShopMagazine.eTypePurchases typePurchase, int needValue, SCRShopMagazine.eTypeShopBuy typeBuy)
	{
		int count = 0;
		int startValue = 0;

		SCRShopMagazine.PuschasesType pur = ConfigLoader.NewShop.values.Find(w => w.typeBuy == typePurchase);

        switch (typeBuy)
        {
            case SCRShopMagazine.eTypeShopBuy.Coins:
                startValue = ProgressCokies.shop.money;
                break;
            case SCRShopMagazine.eTypeShopBuy.Fuel:
                startValue = ProgressCokies.progressGame.CountFuel;
                break;
            case SCRShopMagazine.eTypeShopBuy.Prem:
                startValue = ProgressCokies.shop.premMoney;
                break;
            case SCRShopMagazine.eTypeShopBuy.BluePrintArmor:
                return 1;
            case SCRShopMagazine.eTypeShopBuy.BluePrintEngine:
                return 2;
            case SCRShopMagazine.eTypeShopBuy.BluePrintFuel:
                return 3;
            case SCRShopMagazine.eTypeShopBuy.BluePrintRocket:
                return 0;
            case SCRShopMagazine.eTypeShopBuy.BlueCar2:
                return 0;
            case SCRShopMagazine.eTypeShopBuy.BlueCar3:
                return 1;
            case SCRShopMagazine.eTypeShopBuy.BlueCar4:
                return 2;
            case SCRShopMagazine.eTypeShopBuy.BlueCar5:
                return 3;
        }

        // Example: needing 500 coins while holding 200 gives 300. The result is zero or below when
        // the player already has enough, and then the smallest card usually qualifies.
        count = needValue - startValue;

        if (typeBuy == SCRShopMagazine.eTypeShopBuy.Prem)
        {
            // Premium scans from the last card down and returns the first one whose amount is at
            // least the shortfall. With amounts 100, 500 and 2000 and a shortfall of 300, index 2
            // matches first. A match at index 0 moves to index 1 once countBuys is above zero.
            for (int i = pur.values.Count - 1; i >= 0; i--)
            {
                if (count <= pur.values[i].TypeAndValue[0].value)
                {
                    return (i != 0 || ProgressCokies.progressGame.countBuys <= 0) ? i : i+1;
                }
            }
        }
        else
        {
            // Other types scan upward for the first amount strictly above the shortfall. With 100,
            // 500 and 2000 and a shortfall of 300, index 1 matches, while a shortfall of exactly
            // 500 moves on to index 2. Fuel cards are offset by one, so the first of those matches
            // gives 2.
            for (int i = 0; i < pur.values.Count; i++)
            {
                if (count < pur.values[i].TypeAndValue[0].value)
                {
                    return typePurchase == SCRShopMagazine.eTypePurchases.Fuel ? i + 1 : i;
                }
            }
        }

        // Reached when no card was large enough. It returns the last card, or one past the last
        // tier for fuel, in line with the fuel offset above. Premium also ends here when nothing
        // matched.
        return typePurchase != SCRShopMagazine.eTypePurchases.Fuel ? (pur.values.Count - 1) : pur.values.Count;
	}

	/// <summary>
	/// Counts a label from startValue to startValue + plusMoney over time seconds of unscaled time,
	/// so it still moves while timeScale is zero. Each frame lerps from the previously shown value
	/// rather than from the start, so the number moves fast at first and slows near the end.
	/// Example: 100 plus 50 over 0.7 s with a 0.1 s frame gives t of about 0.14 and shows 107. On
	/// the last pass t reaches 1 and Lerp clamps, so the exact target is written.
	/// </summary>
	private IEnumerator SetNumberTexts(Text text, int startValue, int plusMoney, float time, bool isFuel = false)
	{
		float currentTime = 0;
		int mymoney = startValue;

		while (currentTime < time)
		{
			currentTime += Time.unscaledDeltaTime;
			mymoney = (int)Mathf.Lerp(mymoney, startValue + plusMoney, currentTime / time);
			text.text = mymoney.ToString();
			yield return new WaitForEndOfFrame();
		}
	}

    /// <summary>
    /// false pauses all audio when the shop opens. true picks the background music for
    /// lastTypePanel and resumes audio. There is no case for Shop, which the shop-opening guards
    /// keep out of lastTypePanel.
    /// </summary>
    void ActiveSoundEffectShop(bool active)
    { 
        if (active)
        {
            switch (lastTypePanel)
            {
                case eTypePanel.Crossmenu:
                    MusicManager.SetInterfaceMusic();
                    MusicManager.OnFireCrossmenu ();
                    Lorvizo.Audio.AudioManager.instance.Resume();
                    break;
                case eTypePanel.Garage:
                    MusicManager.GarageBackMusic();
                    Lorvizo.Audio.AudioManager.instance.Resume();
                    break;
                case eTypePanel.Map:
                    MusicManager.MapBackMusic();
                    Lorvizo.Audio.AudioManager.instance.Resume();
                    break;
                case eTypePanel.Saloon:
                    MusicManager.SaloonMusicBack();
                    Lorvizo.Audio.AudioManager.instance.Resume();
                    break;
            }
        }
        else
        {
            Lorvizo.Audio.AudioManager.instance.Pause();
        }
    }

	private void OnDisable()
	{
		if (_showUpgradeEffect != null)
		{
			StopCoroutine(_showUpgradeEffect);
		}
	}

	/// <summary>
	/// Plays a decrease on each counter in the list. The stored amounts are already lowered, so
	/// each count starts at the stored value plus the spent count and runs down by that count:
	/// spending 10 armor blueprints and keeping 5 counts from 15 down to 5. Premium only fires its
	/// animator trigger, and fuel does not count while it is infinite.
	/// </summary>
	public void _shopPanelAnimationDownPlay(List<GUIShopPanel.UpAnimation> _downList)
	{
		for (int i = 0; i < _downList.Count; i++)
		{
			switch (_downList[i].type)
			{
			case GUIShopPanel.eTypePanel.BlArror:
				{
					_animation._armorAdd.SetTrigger("MinusValue");
					StartCoroutine(SetNumberTexts(_texts._blueArmorTxt, ProgressCokies.shop.bluePrintArmor + _downList[i].count, -_downList[i].count, 0.7f));
				}
				break;
			case GUIShopPanel.eTypePanel.BlDamege:
				{
					_animation._damageAdd.SetTrigger("MinusValue");
					StartCoroutine(SetNumberTexts(_texts._blueDamageTxt, ProgressCokies.shop.bluePrintDamage + _downList[i].count, -_downList[i].count, 0.7f));
				}
				break;
			case GUIShopPanel.eTypePanel.BlEngine:
				{
					_animation._engineAdd.SetTrigger("MinusValue");
					StartCoroutine(SetNumberTexts(_texts._blueEngineTxt, ProgressCokies.shop.bluePrintSpeed + _downList[i].count, -_downList[i].count, 0.7f));
				}
				break;
			case GUIShopPanel.eTypePanel.BlFuel:
				{
					_animation._blfuelAdd.SetTrigger("MinusValue");
					StartCoroutine(SetNumberTexts(_texts._blueFuelTxt, ProgressCokies.shop.bluePrintFuel + _downList[i].count, -_downList[i].count, 0.7f));
				}
				break;
			case GUIShopPanel.eTypePanel.Coins:
				{
					_animation._coinsAdd.SetTrigger("MinusValue");
					StartCoroutine(SetNumberTexts(_texts._moneyTxt, ProgressCokies.shop.money + _downList[i].count, - _downList[i].count, 0.7f));
				}
				break;
			case GUIShopPanel.eTypePanel.Fuel:
				{
					_animation._fuelAdd.SetTrigger("MinusValue");

                    if (!ProgressCokies.progressGame.InfinityFuel)
						StartCoroutine(SetNumberTexts(_texts._fuelTxt, ProgressCokies.progressGame.CountFuel + _downList[i].count, - _downList[i].count, 0.7f, true));
				}
				break;
			case GUIShopPanel.eTypePanel.Premium:
				{
					_animation._premAdd.SetTrigger("MinusValue");
				}
				break;
			}
		}
        
		// UpdatePanel writes the final values at once. The coroutines started above then overwrite
		// the labels on later frames until they land on those same values.
		UpdatePanel();
	}

	/// <summary>
	/// Mirror of the decrease: the stored amounts are already raised, so each count starts at the
	/// stored value minus the gained count. Unlike the decrease, premium also gets a counting label
	/// here.
	/// </summary>
	public void _shopPanelAnimationUpPlay(List<GUIShopPanel.UpAnimation> _uplist)
	{
		for (int i = 0; i < _uplist.Count; i++)
		{
			switch (_uplist[i].type)
			{
			case GUIShopPanel.eTypePanel.BlArror:
				{
					_animation._armorAdd.SetTrigger("AddValue");
					StartCoroutine(SetNumberTexts(_texts._blueArmorTxt, ProgressCokies.shop.bluePrintArmor - _uplist[i].count, _uplist[i].count, 0.7f));
				}
				break;
			case GUIShopPanel.eTypePanel.BlDamege:
				{
					_animation._damageAdd.SetTrigger("AddValue");
					StartCoroutine(SetNumberTexts(_texts._blueDamageTxt, ProgressCokies.shop.bluePrintDamage - _uplist[i].count, _uplist[i].count, 0.7f));
				}
				break;
			case GUIShopPanel.eTypePanel.BlEngine:
				{
					_animation._engineAdd.SetTrigger("AddValue");
					StartCoroutine(SetNumberTexts(_texts._blueEngineTxt, ProgressCokies.shop.bluePrintSpeed - _uplist[i].count, _uplist[i].count, 0.7f));
				}
				break;
			case GUIShopPanel.eTypePanel.BlFuel:
				{
					_animation._blfuelAdd.SetTrigger("AddValue");
					StartCoroutine(SetNumberTexts(_texts._blueFuelTxt, ProgressCokies.shop.bluePrintFuel - _uplist[i].count, _uplist[i].count, 0.7f));
				}
				break;
			case GUIShopPanel.eTypePanel.Coins:
				{
					_animation._coinsAdd.SetTrigger("AddValue");
					StartCoroutine(SetNumberTexts(_texts._moneyTxt, ProgressCokies.shop.money - _uplist[i].count, _uplist[i].count, 0.7f));

				}
				break;
			case GUIShopPanel.eTypePanel.Fuel:
				{
					_animation._fuelAdd.SetTrigger("AddValue");
					
					if (!ProgressCokies.progressGame.InfinityFuel)
					StartCoroutine(SetNumberTexts(_texts._fuelTxt, ProgressCokies.progressGame.countFuel - _uplist[i].count, _uplist[i].count, 0.7f));
				}
				break;
			case GUIShopPanel.eTypePanel.Premium:
				{
					_animation._premAdd.SetTrigger("AddValue");
					StartCoroutine(SetNumberTexts(_texts._premiumTxt, ProgressCokies.shop.premMoney - _uplist[i].count, _uplist[i].count, 0.7f));
				}
				break;
			}
		}
		UpdatePanel();
	}

	/// <summary>
	/// Leaves the shop inside a transition: music for lastTypePanel resumes, its title and buttons
	/// return, then the shop panel closes.
	/// </summary>
	public void ClickBackShop()
	{
		MANGameManager.Transition(() =>
		                                 {
			ActiveSoundEffectShop(true);
			ChangeTypePanel(lastTypePanel);
			_newShopPanel.CloseShop();
		});

	}

	/// <summary>
	/// Same steps without a transition, for callers such as the garage button that leave the scene
	/// right after.
	/// </summary>
	public void ClickBackShopInstantly()
	{
		ActiveSoundEffectShop(true);
		ChangeTypePanel(lastTypePanel);
		_newShopPanel.CloseShop();
	}

    /// <summary>
    /// Last seen values for Update's change check. Starting at zero makes the first frame refresh
    /// unless all three stored values are zero, and in that case Awake's refresh already showed
    /// them.
    /// </summary>
    int lastPrem = 0;
    int lastCoins = 0;
    int lastFuel = 0;
	/// <summary>
	/// Polls coins, premium and fuel every frame and runs a full UpdatePanel when any differs from
	/// the last seen value. Blueprint counts are not watched, so they refresh only along with the
	/// others.
	/// </summary>
	void Update()
	{
        if (lastPrem != ProgressCokies.shop.premMoney || lastCoins != ProgressCokies.shop.money || lastFuel != ProgressCokies.progressGame.CountFuel)
        {
            lastCoins = ProgressCokies.shop.money;
            lastPrem = ProgressCokies.shop.premMoney;
            lastFuel = ProgressCokies.progressGame.CountFuel;
            UpdatePanel();
        }

        // Keeps the fuel button and its plus icon in step with the infinite-fuel flag, unless
        // ButtonsInteractable has locked the buttons.
        if (_fuelButton.interactable != !ProgressCokies.progressGame.InfinityFuel && !_blockTutorial)
        {
            _fuelButton.interactable = !ProgressCokies.progressGame.InfinityFuel;
            PlusObjects[2].gameObject.SetActive(!ProgressCokies.progressGame.InfinityFuel);
        }

        // The fuel bar's fill is taken from GlobalGame every frame.
        _fuelImage.fillAmount = GlobalGame.Instance.ProggressFill;
	}

	/// <summary>
	/// Opens the shop requested through OpenInAwake after about 0.2 s of unscaled time. Only Fuel
	/// and Premium choose a tab; any other request opens the shop on whatever tab the shop panel
	/// already shows. The request is cleared at the end so it fires only once.
	/// </summary>
	private IEnumerator BlockFroTime()
	{
		float currentTime = 0;
		float maxTime = 0.2f;
		while (currentTime < maxTime)
		{
			currentTime += Time.unscaledDeltaTime;
			yield return new WaitForEndOfFrame();
		}

		if (typePanel != eTypePanel.Shop)
		{
			lastTypePanel = typePanel;
		}
		ActiveSoundEffectShop(false);
		ChangeTypePanel(eTypePanel.Shop);

		if (OpenInAwake == GUIShopPanel.eTypePanel.Fuel)
		{
			_newShopPanel.SetPanel(SCRShopMagazine.eTypePurchases.Fuel);
		}
		else if (OpenInAwake == GUIShopPanel.eTypePanel.Premium)
		{
			_newShopPanel.SetPanel(SCRShopMagazine.eTypePurchases.Prem);
		}

		OpenInAwake = GUIShopPanel.eTypePanel.None;
	}

	private IEnumerator _showUpgradeEffect;
	private bool _isPlayEffect;


	/// <summary>
	/// A pending OpenInAwake starts the delayed opening. Infinite fuel hides the fuel plus icon and
	/// disables the fuel button from the first frame.
	/// </summary>
	void Start()
	{
		if (OpenInAwake != GUIShopPanel.eTypePanel.None)
		{
			StartCoroutine(BlockFroTime());
		}

        if (ProgressCokies.progressGame.InfinityFuel)
        {
            PlusObjects[2].gameObject.SetActive(false);
            _fuelButton.interactable = false;
        }
	}

	/// <summary>
	/// Shows or hides the garage shortcut and, separately, its upgrade marker.
	/// </summary>
	public void SetGarageView(bool show, bool up)
	{
		_btnGarage.gameObject.SetActive(show);
		_garageUpgrade.SetActive(up);
	}
		
	/// <summary>
	/// Writes every counter straight from stored progress, with no animation. With infinite fuel
	/// the fuel number is hidden and the infinity icon is shown instead. The special-shop marker is
	/// re-read from config each time.
	/// </summary>
	public void UpdatePanel()
	{
		_texts._moneyTxt.text = ProgressCokies.shop.Money.ToString();
		_texts._premiumTxt.text = ProgressCokies.shop.premMoney.ToString();
		_texts._fuelTxt.text = ProgressCokies.progressGame.CountFuel.ToString();
		_texts._blueArmorTxt.text = ProgressCokies.shop.bluePrintArmor.ToString();
		_texts._blueDamageTxt.text = ProgressCokies.shop.bluePrintDamage.ToString();
		_texts._blueEngineTxt.text = ProgressCokies.shop.bluePrintSpeed.ToString();
		_texts._blueFuelTxt.text = ProgressCokies.shop.bluePrintFuel.ToString();

        _texts._fuelTxt.gameObject.SetActive (!ProgressCokies.progressGame.InfinityFuel);
        _fuelInfinity.SetActive (ProgressCokies.progressGame.InfinityFuel);

        _specialShop.gameObject.SetActive(ConfigLoader.ShowMegapacksLevels.GetActiveUpperMarker());
	}

	void CloseShop()
	{
		UpdatePanel();
	}

	/// <summary>
	/// Opens the shop through a transition on the tab matching pan. A non-zero needValue also
	/// pre-selects a card via IndexBuyProduct, while zero leaves the shop's default card. Blueprint
	/// and car-blueprint tabs pass typeBuy through, so their card comes from the fixed blueprint
	/// indices, while the currency tabs always use their own buy type. Values of pan not listed
	/// open the shop without changing the tab.
	/// </summary>
	public void OpenWindowShop(GUIShopPanel.eTypePanel pan, int needValue = 0, SCRShopMagazine.eTypeShopBuy typeBuy = SCRShopMagazine.eTypeShopBuy.Coins)
	{
		MANGameManager.Transition(() =>
		{
			if (typePanel != eTypePanel.Shop)
			{
				lastTypePanel = typePanel;
			}
			ActiveSoundEffectShop(false);
			ChangeTypePanel(eTypePanel.Shop);
			switch (pan)
			{
                case GUIShopPanel.eTypePanel.Blueprints:
				    _newShopPanel.SetPanel(SCRShopMagazine.eTypePurchases.BluePrint);
				    if (needValue != 0)
					    _newShopPanel.SetIndexCards(IndexBuyProduct(SCRShopMagazine.eTypePurchases.BluePrint, needValue, typeBuy));
				    break;
				case GUIShopPanel.eTypePanel.Coins:
				    _newShopPanel.SetPanel(SCRShopMagazine.eTypePurchases.Coins);
				    if (needValue != 0)
					    _newShopPanel.SetIndexCards(IndexBuyProduct(SCRShopMagazine.eTypePurchases.Coins, needValue, SCRShopMagazine.eTypeShopBuy.Coins));
				    break;
				case GUIShopPanel.eTypePanel.Fuel:
				    _newShopPanel.SetPanel(SCRShopMagazine.eTypePurchases.Fuel);
				    if (needValue != 0)
					    _newShopPanel.SetIndexCards(IndexBuyProduct(SCRShopMagazine.eTypePurchases.Fuel, needValue, SCRShopMagazine.eTypeShopBuy.Fuel));
				    break;
				case GUIShopPanel.eTypePanel.Premium:
				    _newShopPanel.SetPanel(SCRShopMagazine.eTypePurchases.Prem);
				    if (needValue != 0)
					    _newShopPanel.SetIndexCards(IndexBuyProduct(SCRShopMagazine.eTypePurchases.Prem, needValue, SCRShopMagazine.eTypeShopBuy.Prem));
				    break;
				case GUIShopPanel.eTypePanel.CarsBluePrints:
				    _newShopPanel.SetPanel(SCRShopMagazine.eTypePurchases.CarsBluePrints);
				    if (needValue != 0)
					    _newShopPanel.SetIndexCards(IndexBuyProduct(SCRShopMagazine.eTypePurchases.CarsBluePrints, needValue, typeBuy));
				    break;
				}
			});
	}

	/// <summary>
	/// Toggles the blueprint button's object and skips SetActive when the state already matches.
	/// </summary>
	public bool ButtonBluePrint
	{
		set
		{
			if(_bluePrintsButton.gameObject.activeSelf != value)
				_bluePrintsButton.gameObject.SetActive(value);
		}
		get
		{
			return _bluePrintsButton.gameObject.activeSelf;
		}
	}

	/// <summary>
	/// Setter only. Shows or hides all plus icons, then keeps the fuel one at index 2 hidden while
	/// fuel is infinite.
	/// </summary>
	public bool ActivePlus
	{
		set
		{
			for (int i = 0; i < PlusObjects.Length; i++)
			{
				PlusObjects[i].gameObject.SetActive(value);
			}

		    if (ProgressCokies.progressGame.InfinityFuel)
		    {
		        PlusObjects[2].gameObject.SetActive(false);
		    }
		}
	}

	/// <summary>
	/// Clears the cached instance so Instance searches again, and restores the multi-touch that
	/// Awake turned off.
	/// </summary>
	void OnDestroy()
	{
		_instance = null;
		Input.multiTouchEnabled = true;
	}

	/// <summary>
	/// These setters only write a label and leave the stored amounts unchanged, so the next
	/// UpdatePanel puts the stored value back. Money and Premium take a float, so their labels use
	/// float formatting.
	/// </summary>
	public float Money
	{
		set
		{
			_texts._moneyTxt.text = value.ToString();
		}
	}

	public float Premium
	{
		set
		{
			_texts._premiumTxt.text = value.ToString();
		}
	}

	public int BlArmor
	{
		set
		{
			_texts._blueArmorTxt.text = value.ToString();
		}
	}

	public int BlDamage
	{
		set
		{
			_texts._blueDamageTxt.text = value.ToString();
		}
	}

	public int BlFuel
	{
		set
		{
			_texts._blueFuelTxt.text = value.ToString();
		}
	}

	public int BlEngine
	{
		set
		{
			_texts._blueEngineTxt.text = value.ToString();
		}
	}
}
