/*
 * Runs the in-game shop window, which has coin, premium-currency, fuel and blueprint tabs. Awake
 * maps the four tab panels by type and wires every buy, plus/minus and close button.
 * UpdateSettings fills the price and amount labels from the shop config and price bundles. Premium
 * packs are bought with real money through InAppManager. Every other pack is paid in premium
 * currency inside Bought, which grants the goods, adds an UpAnimation to a list that is handed to
 * AnimationPlayDelegate subscribers, and shows the success window. Opening and closing the window
 * switch the game state and block or unblock the cross menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using Lorvizo.Analytics;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class GUIShopPanel : MonoBehaviour
{
	[Serializable]
	public struct PanelType
	{
		public GameObject go;

		public Text[] priceCount;

		public Text[] getCount;

		public Button[] buyButton;

		public GameObject[] Selected;

		public Text[] Value;
	}

	/// <summary>
	/// A plus/minus pair that sets the multiplier for one blueprint pack. The count is not
	/// serialized, starts at 1 and never goes below 1.
	/// </summary>
	[Serializable]
	public class ButtonsIncDec
	{
		public Button plus;

		public Button minus;

		[NonSerialized]
		public int count = 1;
	}

	/// <summary>
	/// Only Coins, Premium, Fuel and Blueprints are put in the panel dictionary, so these are the
	/// only tabs that get labels and buy handlers.
	/// </summary>
	public enum eTypePanel
	{
		Coins,
		Premium,
		Fuel,
		BlDamege,
		BlArror,
		BlEngine,
		BlFuel,
		Blueprints,
		CarsBluePrints,
		None
	}

	public delegate void ShopingAnimation(eTypePanel type);

	public delegate void DelegateAnimation(List<UpAnimation> listAnimationUp);

	public Action SomethingBought;

	public int _count;

	public eTypePanel ShopTypeAnimation = eTypePanel.None;

	public float timeAddValue = 0.5f;

	public PanelType coins;

	public PanelType prems;

	public PanelType fuel;

	public PanelType blueprints;

	public ButtonsIncDec[] decs;

	public Button closeButton;
	public Button closeButtonTab;

	public Text[] TextFuel;

	public Text TimeFuelRefill;

	public GUIPurchaseSuccesful succesfullWindow;

	public GUINotificationWindow cancelWindow;

	private Dictionary<eTypePanel, PanelType> panel = new Dictionary<eTypePanel, PanelType>();

	/// <summary>
	/// Collects every purchase animation since the window was opened. The whole list is passed to
	/// subscribers on each purchase and is cleared only in CloseWindowsShop.
	/// </summary>
	private List<UpAnimation> _upList = new List<UpAnimation>();

	[NonSerialized]
	private DelegateAnimation _animationPlayDelegate;

	public Animator[] ArrAnimationBuyBP;

	private Animator animatorClose;

	public Action onClose;

	public Action noMoney;

	private bool isShoping = false;
	/// <summary>
	/// Opening switches the game to the Shop state unless it is in BriefGame. The cross menu is
	/// blocked only when the window goes from hidden to shown, and unblocked on every close.
	/// </summary>
	public bool Active
	{
		set
		{
			bool activeSelf = base.gameObject.activeSelf;
			base.gameObject.SetActive(value);
			if (value)
			{
				if (MANGameManager.CurrentState != MANGameManager.eStates.BriefGame)
				{
					MANGameManager.StateChange(MANGameManager.eStates.Shop, true);
				}
				if (LogicCrossMenu.Instance != null && !activeSelf)
				{
					LogicCrossMenu.Instance.Block();

				}
			}
			else
			{
				if (MANGameManager.CurrentState != MANGameManager.eStates.BriefGame)
				{
					MANGameManager.ToPrevState();
				}
				if (LogicCrossMenu.Instance != null)
				{
					LogicCrossMenu.Instance.UnBlock();
				}
			}
		}
	}

	/// <summary>
	/// Adds and removes handlers lock-free: if another thread replaces the field between the read
	/// and CompareExchange, the loop retries with the new value.
	/// </summary>
	public event DelegateAnimation AnimationPlayDelegate
	{
		add
		{
			DelegateAnimation delegateAnimation = _animationPlayDelegate;
			DelegateAnimation delegateAnimation2;
			do
			{
				delegateAnimation2 = delegateAnimation;
				delegateAnimation = System.Threading.Interlocked.CompareExchange(ref _animationPlayDelegate, (DelegateAnimation)Delegate.Combine(delegateAnimation2, value), delegateAnimation);
			}
			while (delegateAnimation != delegateAnimation2);
		}
		remove
		{
			DelegateAnimation delegateAnimation = _animationPlayDelegate;
			DelegateAnimation delegateAnimation2;
			do
			{
				delegateAnimation2 = delegateAnimation;
				delegateAnimation = System.Threading.Interlocked.CompareExchange(ref _animationPlayDelegate, (DelegateAnimation)Delegate.Remove(delegateAnimation2, value), delegateAnimation);
			}
			while (delegateAnimation != delegateAnimation2);
		}
	}

	/// <summary>
	/// The dictionary must be filled before EnableButtons, which iterates its keys to attach buy
	/// handlers.
	/// </summary>
	private void Awake()
	{
		panel.Add(eTypePanel.Coins, coins);
		panel.Add(eTypePanel.Premium, prems);
		panel.Add(eTypePanel.Fuel, fuel);
		panel.Add(eTypePanel.Blueprints, blueprints);

		closeButtonTab.onClick.AddListener(() => {
			CloseWindowsShop();
		});

		closeButton.onClick.AddListener(() =>
		{
			CloseWindowsShop();
		});

		

		EnableButtons();
	}

	/// <summary>
	/// Both close buttons and the back-input handler come here. The back registration is removed
	/// first, so the handler cannot fire again for this window.
	/// </summary>
	private void CloseWindowsShop()
	{
		MANInputBackManager.Instance.DestroyLast(CloseWindowsShop);

		_upList.Clear();

		CloseWindow();

		if(onClose != null) onClose();
	}

	private void CloseWindow()
	{
		if(animatorClose == null) animatorClose = GetComponent<Animator>();

		animatorClose.SetTrigger("Close");

		StartCoroutine(CloseWindowsShop(animatorClose));
	}

	/// <summary>
	/// Waits for the length of the state playing on layer 0 when the coroutine starts, counting
	/// frame time, and then hides the window, which triggers OnDisable.
	/// </summary>
	public IEnumerator CloseWindowsShop(Animator an)
	{
		float MaxTime = an.GetCurrentAnimatorStateInfo(0).length;
		float currectTime = 0;

		while (currectTime < MaxTime)
		{
			currectTime += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		Active = false;
	}

	/// <summary>
	/// Blueprint rows multiply both price and amount by the row's plus/minus count. For example, a
	/// price of 10 with count 3 shows "30". Premium prices come from the store for indexes 0–3
	/// only, because premium packs have no price bundle.
	/// </summary>
	private void UpdateSettings()
	{
		Debug.Log("update setting");

		foreach (eTypePanel key in panel.Keys)
		{
			for (int i = 0; i < panel[key].buyButton.Length; i++)
			{
				// Copying the loop variables into locals keeps every row's value separate. decs is
				// indexed by i only for Blueprints, so it needs as many entries as there are
				// blueprint buttons.
				int index = i;
				eTypePanel tmpPan = key;
				ShopItem[] tmpArray = ItemList(key);
				JSONBundle[] tmpPriceArray = ItemPriceList(key);
				int tmpCount = ((tmpPan == eTypePanel.Blueprints) ? decs[i].count : 1);
				if (tmpPan == eTypePanel.Premium)
				{
					switch (i)
					{
						case 0:
							panel[key].priceCount[i].text = InAppManager.instance.GetPrice(InAppSettings.Purchases.Premium1);
							panel[key].getCount[i].text = "+ " + (tmpArray[i].count * tmpCount);
							break;
						case 1:
							panel[key].priceCount[i].text = InAppManager.instance.GetPrice(InAppSettings.Purchases.Premium2);
							panel[key].getCount[i].text = "+ " + (tmpArray[i].count * tmpCount);
							break;
						case 2:
							panel[key].priceCount[i].text = InAppManager.instance.GetPrice(InAppSettings.Purchases.Premium3);
							panel[key].getCount[i].text = "+ " + (tmpArray[i].count * tmpCount);
							break;
						case 3:
							panel[key].priceCount[i].text = InAppManager.instance.GetPrice(InAppSettings.Purchases.Premium4);
							panel[key].getCount[i].text = "+ " + (tmpArray[i].count * tmpCount);
							break;
					}
				}
				else
				{
					panel[key].priceCount[i].text = (tmpPriceArray[i].prices[0].value * tmpCount).ToString();
					panel[key].getCount[i].text = "+ " + (tmpArray[i].count * tmpCount);
				}
			}
		}
	}

	private void EnableButtons()
	{
		foreach (eTypePanel key in panel.Keys)
		{
			for (int i = 0; i < panel[key].buyButton.Length; i++)
			{
				int index = i;
				eTypePanel tmpPan = key;
				ShopItem[] tmpArray = ItemList(key);
				PanelType tmpPanel = panel[key];
				// Each listener captures its own copies of key and index, so a click reports the
				// row that was pressed and not the last value of the loop.
				tmpPanel.buyButton[i].onClick.AddListener(delegate
				{
					ClickHandler(tmpPan, index);
				});
			}
		}

		UpdateSettings();

		for (int j = 0; j < decs.Length; j++)
		{
			int index2 = j;

			decs[j].minus.onClick.AddListener(delegate
			{
				IncreaseValue(-1,index2);
			});
			decs[j].plus.onClick.AddListener(delegate
			{
				IncreaseValue(1, index2);
			});
		}
	}

	/// <summary>
	/// If the count is 1, a minus click is ignored, so a pack can never be bought zero or a
	/// negative number of times. There is no upper limit.
	/// </summary>
	private void IncreaseValue(int value, int index)
	{
		if (decs[index].count <= 1 && value < 0)
		{
			return;
		}

		decs[index].count += value;

		UpdateSettings();
	}

	/// <summary>
	/// Premium packs are granted only from the store's success callback. All other types are
	/// charged in premium currency straight away inside Bought.
	/// </summary>
	private void ClickHandler(eTypePanel type, int index)
	{
		if (type == eTypePanel.Premium)
		{
			switch (index)
			{
				case 0:
					InAppManager.instance.Purchase(InAppSettings.Purchases.Premium1, delegate
					{
						Bought(eTypePanel.Premium, 0);
					});
					break;
				case 1:
					InAppManager.instance.Purchase(InAppSettings.Purchases.Premium2, delegate
					{
						Bought(eTypePanel.Premium, 1);
					});
					break;
				case 2:
					InAppManager.instance.Purchase(InAppSettings.Purchases.Premium3, delegate
					{
						Bought(eTypePanel.Premium, 2);
					});
					break;
				case 3:
					InAppManager.instance.Purchase(InAppSettings.Purchases.Premium4, delegate
					{
						Bought(eTypePanel.Premium, 3);
					});
					break;
			}
		}
		else
		{
			Bought(type, index);
		}
	}

	private void Bought(eTypePanel type, int index)
	{

		int count = 0;
		int tmp = 1;
		if (type != eTypePanel.Premium)
		{
			if (type == eTypePanel.Blueprints)
			{
				tmp = decs[index].count;
			}
			else
			{
				tmp = 1;
			}
			
			// For example, a blueprint bundle priced at 15 with count 2 costs 30, and AddPremMoney
			// later receives -30.
			float price = (float)(ItemPriceList(type)[index].prices[0].value * tmp);
			if (ProgressCokies.shop.premMoney < price)
			{
				// OnDisable is called here to reset the multipliers to 1 and refresh the labels
				// before the coins window or the noMoney callback takes over.
				OnDisable();

				MusicManager.SetButtonMusic();

				if (GUIUpperPanel.Instance != null)
				{
					GUIUpperPanel.Instance.CoinsWindow.gameObject.SetActive(true);
				}
				else if (noMoney != null)
				{
					noMoney();
				}
				return;
			}
			else
			{

				MusicManager.OnBayShop(0);
				
				switch (type)
				{
					case eTypePanel.Blueprints:
						
						count = tmp;

						// The animation entry is added, and subscribers are notified, before the
						// blueprint counters themselves are increased.
						_upList.Add(new UpAnimation(eTypePanel.Blueprints, tmp));
						if (_animationPlayDelegate != null) _animationPlayDelegate(_upList);

						GetBlueprintsByIndex(tmp, index);
						StartCoroutine(UpBuyBluePrint(index));
						break;
					case eTypePanel.Coins:
						count = ItemList(eTypePanel.Coins)[index].count;
						_upList.Add(new UpAnimation(eTypePanel.Coins, count));

						ProgressCokies.shop.SetMoney(count, "Bought by Prem", "Shop Panel Window");
						if (_animationPlayDelegate != null) _animationPlayDelegate(_upList);
						break;
					case eTypePanel.Fuel:

						count = ItemList(eTypePanel.Fuel)[index].count;

						_upList.Add(new UpAnimation(eTypePanel.Fuel, count));
						ProgressCokies.progressGame.CountFuel += count;
						DPPrices.AddFuelPack(count, "Bought by Prem", "Shop Panel Window");
						if (_animationPlayDelegate != null) _animationPlayDelegate(_upList);

						break;
				}

				ProgressCokies.shop.AddPremMoney((int)(0f - price), "Buy item " + type.ToString(), "Shop Panel Window");
			}
		}
		else
		{
			MusicManager.OnBayShop(0);

			ShopItem[] tmpArray2 = ItemList(type);

			// tmp is always 1 here, so the amount granted is the configured pack amount. The
			// analytics pack number is index + 1.
			count = tmpArray2[index].count * tmp;
			AnalyticsManager.Log_Event("premium_shop", "gold_pack" + (index + 1), ConfigLoader.TaskRelations.Task(ProgressCokies.progressGame.lastid).indexMission.ToString(), -1);

			_upList.Add(new UpAnimation(eTypePanel.Premium, count));
			ProgressCokies.shop.AddPremMoney(count, "Bought prem money", "Shop Panel Window");

			if (_animationPlayDelegate != null) _animationPlayDelegate(_upList);
		}

		// _count keeps the amount of the last purchase, and the success window receives the same
		// type, index and amount.
		_count = count;
		succesfullWindow.Show(type, index, count);

		if (SomethingBought != null)
		{
			SomethingBought();
		}
	}

	/// <summary>
	/// Shows the row's purchase animation object for the length of its current animator state, then
	/// hides it again.
	/// </summary>
	private IEnumerator UpBuyBluePrint(int index)
	{
		ArrAnimationBuyBP[index].gameObject.SetActive(true);

		yield return new WaitForSeconds(ArrAnimationBuyBP[index].GetCurrentAnimatorStateInfo(0).length);

		ArrAnimationBuyBP[index].gameObject.SetActive(false);
	}

	/// <summary>
	/// Short and long blueprint names both map to the same row: 0 damage, 1 armor, 2 speed, 3 fuel.
	/// A null or unknown name leaves every row unselected.
	/// </summary>
	public void SetPanel(eTypePanel panel, string typeBluePrint = "")
	{
		Active = true;
		if (panel == eTypePanel.Blueprints)
		{
			blueprints.Value[0].text = ProgressCokies.shop.bluePrintDamage.ToString();
			blueprints.Value[1].text = ProgressCokies.shop.bluePrintArmor.ToString();
			blueprints.Value[2].text = ProgressCokies.shop.bluePrintSpeed.ToString();
			blueprints.Value[3].text = ProgressCokies.shop.bluePrintFuel.ToString();
		}
		foreach (eTypePanel key in this.panel.Keys)
		{
			bool flag = key == panel;
			this.panel[key].go.SetActive(flag);
		}
		if (panel == eTypePanel.Blueprints)
		{
			for (int i = 0; i < blueprints.Selected.Length; i++)
			{
				blueprints.Selected[i].gameObject.SetActive(false);
			}
			if (!(typeBluePrint != null))
			{
				return;
			}
			Dictionary<string, int> dictionary = new Dictionary<string, int>(8);
			dictionary.Add("Damage", 0);
			dictionary.Add("BluePrintDamage", 0);
			dictionary.Add("Armor", 1);
			dictionary.Add("BluePrintArmor", 1);
			dictionary.Add("Speed", 2);
			dictionary.Add("BluePrintEngine", 2);
			dictionary.Add("Fuel", 3);
			dictionary.Add("BluePrintFuel", 3);
			int value;
			if (!dictionary.TryGetValue(typeBluePrint, out value))
			{
				return;
			}
			switch (value)
			{
				case 0:
					blueprints.Selected[0].gameObject.SetActive(true);
					break;
				case 1:
					blueprints.Selected[1].gameObject.SetActive(true);
					break;
				case 2:
					blueprints.Selected[2].gameObject.SetActive(true);
					break;
				case 3:
					blueprints.Selected[3].gameObject.SetActive(true);
					break;
			}
		}
		if (panel == eTypePanel.Premium)
		{
			GlobalGame.Instance.LogEvent("Shop Visited");
		}
	}

	/// <summary>
	/// The row index picks the counter that is increased, in the same order as the Value labels in
	/// SetPanel. Any other index changes nothing.
	/// </summary>
	private void GetBlueprintsByIndex(int count, int index)
	{
		switch (index)
		{
			case 0:
				ProgressCokies.shop.bluePrintDamage += count;
				blueprints.Value[0].text = ProgressCokies.shop.bluePrintDamage.ToString();
				break;
			case 1:
				ProgressCokies.shop.bluePrintArmor += count;
				blueprints.Value[1].text = ProgressCokies.shop.bluePrintArmor.ToString();
				break;
			case 2:
				ProgressCokies.shop.bluePrintSpeed += count;
				blueprints.Value[2].text = ProgressCokies.shop.bluePrintSpeed.ToString();
				break;
			case 3:
				ProgressCokies.shop.bluePrintFuel += count;
				blueprints.Value[3].text = ProgressCokies.shop.bluePrintFuel.ToString();
				break;
		}
	}

	/// <summary>
	/// The back registration made here is removed in CloseWindowsShop and not in OnDisable.
	/// </summary>
	private void OnEnable()
	{
		InAppManager.OnPurchaseCancel += Cancel;
		MANInputBackManager.Instance.RegisterAction(CloseWindowsShop);
		MusicManager.SetWindowOpenShop();
	}

	/// <summary>
	/// Resetting every multiplier to 1 means the next opening starts with single packs and matching
	/// prices.
	/// </summary>
	private void OnDisable()
	{
		InAppManager.OnPurchaseCancel -= Cancel;

		MusicManager.SetWindowOpenShop();

		for (int i = 0; i < decs.Length; i++)
		{
			decs[i].count = 1;
		}

		UpdateSettings();
	}

	private void Cancel(string arg1, string arg2)
	{
		cancelWindow.gameObject.SetActive(value: true);
	}

	/// <summary>
	/// Shows the fuel refill time as minutes:seconds. For example, 125.7 becomes "02:05". Escape
	/// closes the window straight away, with no close animation and no onClose callback.
	/// </summary>
	private void Update()
	{
		float num = GlobalGame.Instance.TimeLeft;
		TimeFuelRefill.text = string.Format("{0:D2}:{1:D2}", (int)num / 60, (int)num % 60);
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Active = false;
		}
	}

	private ShopItem[] ItemList(eTypePanel pan)
	{
		ShopItem[] result = null;
		switch (pan)
		{
			case eTypePanel.Blueprints:
				result = ConfigLoader.ShopConfig.blueprint;
				break;
			case eTypePanel.Premium:
				result = ConfigLoader.ShopConfig.prem;
				break;
			case eTypePanel.Fuel:
				result = ConfigLoader.ShopConfig.fuel;
				break;
			case eTypePanel.Coins:
				result = ConfigLoader.ShopConfig.coins;
				break;
			default:
				result = null;
				break;
		}
		return result;
	}

	/// <summary>
	/// Premium has no bundle because its price is read from InAppManager. Any other type also
	/// yields null.
	/// </summary>
	private JSONBundle[] ItemPriceList(eTypePanel pan)
	{
		JSONBundle[] result = null;
		switch (pan)
		{
			case eTypePanel.Blueprints:
				result = DPPrices.GetBundleByKey("parts_pack");
				break;
			case eTypePanel.Premium:
				result = null;
				break;
			case eTypePanel.Fuel:
				result = DPPrices.GetBundleByKey("fuel_pack");
				break;
			case eTypePanel.Coins:
				result = DPPrices.GetBundleByKey("coins_pack");
				break;
		}
		return result;
	}

	/// <summary>
	/// Pairs a purchased tab type with the amount bought, for the animations played by subscribers.
	/// </summary>
	public class UpAnimation
	{
		public eTypePanel type;

		public int count;

		public UpAnimation(eTypePanel _type, int _count)
		{
			type = _type;
			count = _count;
		}
	}
}
