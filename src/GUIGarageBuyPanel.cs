/*
 * Builds a garage upgrade purchase window. SetBuyWindow fills it from an upgrade key, the owned
 * blueprint count, a price bundle array and current money: bundles[0] gives the money price and
 * currency, and bundles[1] gives the blueprints needed. It colors prices by affordability, picks
 * which hint text and currency or blueprint icons show, and stores the values the buy button
 * passes to OnBuy. The find-blueprint button either sends the player to the map, when an open
 * level still offers a matching blueprint reward, or opens the shop's blueprint tab.
 */
using System;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class GUIGarageBuyPanel : MonoBehaviour
{
	[SerializeField]
	private Text _nameText;

	[SerializeField]
	private Text _blueprints;

	[SerializeField]
	private Text _countBlueprints;

	[SerializeField]
	private Text _giveYou;

	[SerializeField]
	private Text _timeText;

	[SerializeField]
	private Text _price;

	[SerializeField]
	private Text _priceCoinsUp;

	[SerializeField]
	private Text _priceGoldUp;

	[SerializeField]
	private Text BuyCoins;

	[SerializeField]
	private Text BuyPrem;

	[SerializeField]
	private Text BuyBluePrint;

	[SerializeField]
	private RawImage _texture;

	[SerializeField]
	private GameObject GoldParent;

	[SerializeField]
	private GameObject CoinsParent;

	/// <summary>
	/// _needBlue, _currentBlue, _currentPrice, __key and _buy are snapshots from the latest
	/// SetBuyWindow, forwarded unchanged to OnBuy by the buy button.
	/// </summary>
	private int _needBlue;

	private int _currentBlue;

	private int _currentPrice;

	private string __key;

	private string _buy;

	public Button buyButton;

	public Button closeButton;

	public Button closeBtnTab;

	public Button btnFindBl;

	[Header("Prem/Gold Objects")]
	public GameObject coinObj;

	public GameObject goldObj;

	public GameObject blueObj;

	/// <summary>
	/// The reward type name matched in IsFindBluePrintInReward. It is set by the find-blueprint
	/// button just before the search.
	/// </summary>
	private string find;

	[Header("Color blueprint text")]
	[SerializeField]
	private Color canBuyBluePrint = Color.green;

	[SerializeField]
	private Color cantBuyBluePrint = Color.red;

	[SerializeField]
	private Color DefaultColor = Color.yellow;

	[SerializeField]
	private List<GUIGarageBuyPanel.BluePrintIco> bluePrintIcons = new List<GUIGarageBuyPanel.BluePrintIco>();

	/// <summary>
	/// Matched by key against the upgrade name. SetBuyWindow hides every entry and then shows the
	/// first match.
	/// </summary>
	[SerializeField]
	private List<GUIGarageBuyPanel.BluePrintIco> bluePrintButtonIcons = new List<GUIGarageBuyPanel.BluePrintIco>();

	/// <summary>
	/// SetIco walks bluePrintIcoBuy and bluePrintBuyName with the same index, so the second list
	/// needs at least as many entries as the first.
	/// </summary>
	[SerializeField]
	private List<GUIGarageBuyPanel.BluePrintIco> bluePrintIcoBuy = new List<GUIGarageBuyPanel.BluePrintIco>();

	[SerializeField]
	private List<GUIGarageBuyPanel.BluePrintIco> bluePrintBuyName = new List<GUIGarageBuyPanel.BluePrintIco>();

	private Color defaultColor = Color.clear;

	/// <summary>
	/// Invoked from OnDisable, so it fires whenever the panel object is deactivated, including
	/// through Close.
	/// </summary>
	public System.Action onClose;

	private void Start()
	{
		this.closeButton.onClick.AddListener(delegate()
		{
			this.Close();
		});
		this.closeBtnTab.onClick.AddListener(delegate()
		{
			this.Close();
		});
		this.buyButton.onClick.AddListener(delegate()
		{
			this.Bought();
		});
		this.btnFindBl.onClick.AddListener(delegate()
		{
			// Armor is the fallback type. For a null or unknown key, the type stays Armor and find
			// keeps the value from the previous press.
			SCRShopMagazine.eTypeShopBuy type = SCRShopMagazine.eTypeShopBuy.BluePrintArmor;
			string key = this.__key;
			if (key != null)
			{
				switch (key)
				{
				case "Armor":
					this.find = "BluePrintArmor";
					type = SCRShopMagazine.eTypeShopBuy.BluePrintArmor;
					break;
				case "Fuel":
					this.find = "BluePrintFuel";
					type = SCRShopMagazine.eTypeShopBuy.BluePrintFuel;
					break;
				case "Damage":
					this.find = "BluePrintDamage";
					// Damage searches for rewards named BluePrintDamage but opens the shop on the
					// rocket blueprint type.
					type = SCRShopMagazine.eTypeShopBuy.BluePrintRocket;
					break;
				case "Speed":
					this.find = "BluePrintEngine";
					type = SCRShopMagazine.eTypeShopBuy.BluePrintEngine;
					break;
				}
			}
			// If an open level still offers the reward, the owned current car becomes the chosen
			// car, the key is stored for the map, and the cross menu loads; otherwise the
			// blueprint shop tab opens.
			if (this.IsFindBluePrintInReward())
			{
				if (ProgressCokies.shop.cars[GUIGarageModel.currentCar].bought)
				{
					ProgressCokies.progressGame.choosenCar = GUIGarageModel.currentCar;
				}
				LogicCrossMenu.MapLoadBlFind = this.__key;
				MANGameManager.StateChange(MANGameManager.eStates.Map, true);
				MANGameManager.LoadScene(MANGameManager.eScenes.CrossMenu, true, true);
			}
			else
			{
				GUIUpperPanel.Instance.OpenWindowShop(GUIShopPanel.eTypePanel.Blueprints, 1, type);
			}
		});
	}

	public bool IsFindBluePrintInReward()
	{
		foreach (SCRTasksRelations.TaskItem taskItem in ConfigLoader.TaskRelations.tasks)
		{
			ProgressCokies.Levels.LevelsItem levelByID = ProgressCokies.levels.GetLevelByID(taskItem.id);
			if (levelByID.isOpen)
			{
				// The scan starts at the level's rewardBluePrint index. For example, 2 with four
				// rewards checks only rewards 2 and 3.
				for (int i = levelByID.rewardBluePrint; i < taskItem.rewards.Length; i++)
				{
					if (taskItem.rewards[i].TypeReward == this.find)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	private void OnEnable()
	{
		// Registers Close as the back-button action; Close removes it again through DestroyLast.
		MANInputBackManager.Instance.RegisterAction(new System.Action(this.Close));
		this.closeBtnTab.gameObject.SetActive(true);
	}

	private void Bought()
	{
		if (this.OnBuy != null)
		{
			this.OnBuy(this._needBlue, this._currentBlue, this._currentPrice, this.__key, this._buy);
		}
	}

	public void Close()
	{
		// Deactivating runs OnDisable at once, so onClose is called before the back action is
		// removed.
		base.gameObject.SetActive(false);
		this.closeBtnTab.gameObject.SetActive(false);
		MANInputBackManager.Instance.DestroyLast(new System.Action(this.Close));
	}

	private void OnDisable()
	{
		if (this.onClose != null)
		{
			this.onClose();
		}
	}

	public void SetBuyWindow(string name, int countBlueprints, JSONBundle[] bundles, float needTime, int curMoney, Texture texture)
	{
		// Progress stays 0 for a null or unknown name, so the title then reads level 1.
		int progress = 0;
		this.BuyCoins.gameObject.SetActive(false);
		this.BuyPrem.gameObject.SetActive(false);
		this.BuyBluePrint.gameObject.SetActive(false);
		for (int i = 0; i < this.bluePrintButtonIcons.Count; i++)
		{
			this.bluePrintButtonIcons[i].go.SetActive(false);
		}
		if (name != null)
		{
			if (!(name == "Damage"))
			{
				if (name == "Armor")
				{
					progress = ProgressCokies.shop.cars[GUIGarageModel.currentCar].armorProgress;
				}
				else if (name == "Speed")
				{
					progress = ProgressCokies.shop.cars[GUIGarageModel.currentCar].speedProgress;
				}
				else if (name == "Fuel")
				{
					progress = ProgressCokies.shop.cars[GUIGarageModel.currentCar].fuelProgress;
				}
			}
			else
			{
				progress = ProgressCokies.shop.cars[GUIGarageModel.currentCar].damageProgress;
			}
		}
		GUIGarageBuyPanel.BluePrintIco bluePrintIco = this.bluePrintButtonIcons.Find((GUIGarageBuyPanel.BluePrintIco w) => w.key == name);
		if (bluePrintIco != null)
		{
			bluePrintIco.go.SetActive(true);
		}
		string word = MANLocalizationManager.Instance.GetWord(name);
		// The title shows the next level. For example, an armorProgress of 2 gives the localized
		// name followed by 3.
		this._nameText.text = word + " " + (progress + 1);
		// Bundles needs at least two entries, each with a first price; index 1 holds the blueprint
		// requirement.
		this._countBlueprints.text = string.Format("{0}/{1}", countBlueprints, bundles[1].prices[0].value);
		// needTime is split into parts. For example, 3725 gives 1 hour, 2 minutes and 5 seconds.
		// Zero parts are skipped, the rest are joined with spaces, and a zero needTime leaves the
		// text empty.
		int hours = (int)needTime / 3600;
		int minutes = (int)needTime / 60 % 60;
		int seconds = (int)needTime % 60;
		string time = string.Empty;
		string unit = string.Empty;
		if (hours != 0)
		{
			unit = MANLocalizationManager.Instance.GetWord("* Hours");
			// Each localized template carries a '*' that is replaced by the number.
			time = unit.Replace("*", hours.ToString());
		}
		if (minutes != 0)
		{
			unit = MANLocalizationManager.Instance.GetWord("* Minutes");
			time += ((time == string.Empty) ? unit.Replace("*", minutes.ToString()) : (" " + unit.Replace("*", minutes.ToString())));
		}
		if (seconds != 0)
		{
			unit = MANLocalizationManager.Instance.GetWord("* Seconds");
			time += ((time == string.Empty) ? unit.Replace("*", seconds.ToString()) : (" " + unit.Replace("*", seconds.ToString())));
		}
		this._timeText.text = time;
		this._price.text = bundles[0].prices[0].value.ToString();
		bool shortOfMoney = false;
		// The currency name drives every coin-versus-gold branch below; any name other than Coins
		// is treated as gold.
		this._buy = DPPrices.CurrencyId2Name(bundles[0].prices[0].currencyId);
		if (this._buy == "Coins")
		{
			this.CoinsParent.SetActive(true);
			this.GoldParent.SetActive(false);
			this._priceCoinsUp.text = bundles[0].prices[0].value.ToString();
			this._priceCoinsUp.color = ((curMoney < bundles[0].prices[0].value) ? this.cantBuyBluePrint : this.DefaultColor);
		}
		else
		{
			this.GoldParent.SetActive(true);
			this.CoinsParent.SetActive(false);
			this._priceGoldUp.text = bundles[0].prices[0].value.ToString();
			this._priceGoldUp.color = ((curMoney < bundles[0].prices[0].value) ? this.cantBuyBluePrint : this.DefaultColor);
		}
		// When money is short, the price is hidden and the matching buy-coins or buy-premium hint
		// is shown instead.
		if (curMoney < bundles[0].prices[0].value)
		{
			shortOfMoney = true;
			this._price.color = this.cantBuyBluePrint;
			this._price.gameObject.SetActive(false);
			if (this._buy == "Coins")
			{
				this.BuyCoins.gameObject.SetActive(true);
			}
			else
			{
				this.BuyPrem.gameObject.SetActive(true);
			}
		}
		else
		{
			this._price.color = this.DefaultColor;
			this._price.gameObject.SetActive(true);
			this.BuyCoins.gameObject.SetActive(false);
			this.BuyPrem.gameObject.SetActive(false);
		}
		this._texture.texture = texture;
		bool shortOfBlueprints = false;
		if (countBlueprints >= bundles[1].prices[0].value)
		{
			this.btnFindBl.gameObject.SetActive(false);
			this.BuyBluePrint.gameObject.SetActive(false);
		}
		else
		{
			// With too few blueprints, the find button appears only after more than five won
			// levels. The blueprint hint replaces the price only when money suffices, so the money
			// hint takes priority.
			this.btnFindBl.gameObject.SetActive((ProgressCokies.levels.CountWonLevels > 5) ? true : false);
			if (!shortOfMoney)
			{
				shortOfBlueprints = true;
				this._price.gameObject.SetActive(false);
				this.BuyBluePrint.gameObject.SetActive(true);
			}
		}
		// Blueprint texts turn the can-buy color only once the owned count reaches the
		// requirement.
		Color color = (countBlueprints < bundles[1].prices[0].value) ? this.cantBuyBluePrint : this.canBuyBluePrint;
		this._blueprints.color = color;
		this._countBlueprints.color = color;
		this._needBlue = bundles[1].prices[0].value;
		this._currentBlue = countBlueprints;
		this.__key = name;
		this._currentPrice = bundles[0].prices[0].value;
		this.coinObj.SetActive(this._buy == "Coins");
		this.goldObj.SetActive(this._buy != "Coins");
		base.gameObject.SetActive(true);
		// With a money shortfall, or with no shortfall, the currency icon shows (0 for coins, 1
		// for gold) with no blueprint icon. A blueprint-only shortfall shows the gold object plus
		// this key's blueprint icons.
		if (shortOfMoney || shortOfBlueprints)
		{
			if (shortOfMoney)
			{
				int ico;
				if (this._buy == "Coins")
				{
					ico = 0;
				}
				else
				{
					ico = 1;
				}
				this.SetIco(ico, string.Empty);
			}
			else
			{
				this.SetIco(2, name);
			}
		}
		else
		{
			int ico2;
			if (this._buy == "Coins")
			{
				ico2 = 0;
			}
			else
			{
				ico2 = 1;
			}
			this.SetIco(ico2, string.Empty);
		}
	}

	private void SetIco(int index, string name = "")
	{
		// Index 0 shows the coin object and any other index shows the gold object. Blueprint icons
		// show only where the key equals name, so an empty name hides them all.
		this.coinObj.SetActive(index == 0);
		this.goldObj.SetActive(index != 0);
		for (int i = 0; i < this.bluePrintIcoBuy.Count; i++)
		{
			this.bluePrintIcoBuy[i].go.SetActive(this.bluePrintIcoBuy[i].key == name);
			this.bluePrintBuyName[i].go.SetActive(this.bluePrintBuyName[i].key == name);
		}
	}

	public event GUIGarageBuyPanel.OnNeedBuy OnBuy;

	/// <summary>
	/// The arguments are the needed blueprints, owned blueprints, money price, upgrade key and
	/// currency name.
	/// </summary>
	public delegate void OnNeedBuy(int needB, int currentB, int current, string key, string type);

	[Serializable]
	public class BluePrintIco
	{
		public GameObject go;

		public string key;
	}
}
