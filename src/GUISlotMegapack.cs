// A mega-pack card of the shop (filled by GUIShopMegapack): what the pack gives, its price and how long or how
// many are left.
using System;
using UnityEngine;
using UnityEngine.UI;

public class GUISlotMegapack : MonoBehaviour
{
	public Button BuyPrem;
	public GameObject SelectedmegaPack;
	public Text Price;
	public Text MoneyTxt;
	public Text PremTxt;
	public Text FuelTxt;
	public GameObject infinutyFuel;
	public Text BluePrintArmor;
	public Text BluePrintEngine;
	public Text BluePrintFuel;
	public Text BluePrintDamage;
	public Text BluePrintCar;
	public Text TimeRemains;
	public SmartLocalization.Editor.LocalizedText localization;

	[NonSerialized] public bool isTimer;
	[NonSerialized] public bool isValue;
	[NonSerialized] public bool isInfinity;
	[NonSerialized] public int value;
	[NonSerialized] public DateTime prevUpdate;
}
