/*
 * Shows up to three timed megapack offers and keeps them current. Init copies each offer's price
 * and contents (coins, premium currency, fuel, blueprints) into the matching GUISlotMegapack and
 * sets its timer, countdown-value and infinity flags. Every frame, Update recomputes the shrinking
 * value of the slots flagged isValue and writes a remaining-time string for the slots flagged
 * isTimer. It reads the close times and bought flags from ProgressCokies.progressGame by slot
 * index. A slot is hidden once its pack is bought or its close time has passed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUIShopMegapack : MonoBehaviour
{

	/// <summary>
	/// Holds the last value written for each slot, so a slot's text is rebuilt only when the value
	/// changes. It has three entries, so no more than three offers can be shown.
	/// </summary>
	public int[] prevValues = new int[3];


	public List<GUISlotMegapack> megapacks;

	public bool Active
	{
		get
		{
			return gameObject.activeSelf;
		}
		set
		{
			gameObject.SetActive(value);
		}
	}

	/// <summary>
	/// Offer i fills slot i, so megapacks needs at least value.Count entries and value.Count must
	/// not exceed prevValues.Length, or indexing throws. Contents missing from an offer leave that
	/// label as it was.
	/// </summary>
	public void Init(List<SCRShopMagazine.PurchasesBase> value)
	{
		gameObject.SetActive(true);

		if (!Active) Active = true;

		for (int i = 0; i < value.Count; i++)
		{
			megapacks[i].Price.text = string.Format("{0}", InAppManager.instance.GetPrice(value[i].typePurchases));

			SCRShopMagazine.ValuesShop item = value[i].TypeAndValue.Find(w => w.type == SCRShopMagazine.eTypeShopBuy.Coins);

			if (item != null)
			{
				megapacks[i].MoneyTxt.text = string.Format("+{0}", item.value);
			}

			item = value[i].TypeAndValue.Find(w => w.type == SCRShopMagazine.eTypeShopBuy.Prem);

			if (item != null)
			{
				megapacks[i].PremTxt.text = string.Format("+{0}", item.value);
			}

			if (value[i].TypeAndValue.Find(w => w.type == SCRShopMagazine.eTypeShopBuy.Fuel) != null)
			{
				if (value[i].TypeAndValue.Find(w => w.type == SCRShopMagazine.eTypeShopBuy.Fuel).value == -1)
				{
					megapacks[i].FuelTxt.text = "+";

					megapacks[i].infinutyFuel.gameObject.SetActive(true);
				}
				else
				{
					megapacks[i].infinutyFuel.gameObject.SetActive(false);

					megapacks[i].FuelTxt.text = string.Format("+{0}", value[i].TypeAndValue.Find(w => w.type == SCRShopMagazine.eTypeShopBuy.Fuel).value);
				}
			}

			if (value[i].TypeAndValue.Find(w => w.type == SCRShopMagazine.eTypeShopBuy.BluePrintArmor) != null)
			{
				megapacks[i].BluePrintArmor.text = string.Format("{0}", value[i].TypeAndValue.Find(w => w.type == SCRShopMagazine.eTypeShopBuy.BluePrintArmor).value);
			}
			if (value[i].TypeAndValue.Find(w => w.type == SCRShopMagazine.eTypeShopBuy.BluePrintEngine) != null)
			{
				megapacks[i].BluePrintEngine.text = string.Format("{0}", value[i].TypeAndValue.Find(w => w.type == SCRShopMagazine.eTypeShopBuy.BluePrintEngine).value);
			}
			if (value[i].TypeAndValue.Find(w => w.type == SCRShopMagazine.eTypeShopBuy.BluePrintFuel) != null)
			{
				megapacks[i].BluePrintFuel.text = string.Format("{0}", value[i].TypeAndValue.Find(w => w.type == SCRShopMagazine.eTypeShopBuy.BluePrintFuel).value);
			}
			if (value[i].TypeAndValue.Find(w => w.type == SCRShopMagazine.eTypeShopBuy.BluePrintRocket) != null)
			{
				megapacks[i].BluePrintDamage.text = string.Format("{0}", value[i].TypeAndValue.Find(w => w.type == SCRShopMagazine.eTypeShopBuy.BluePrintRocket).value);
			}
			if (value[i].TypeAndValue.Find(w => w.type == SCRShopMagazine.eTypeShopBuy.BlueCar5) != null)
			{
				megapacks[i].BluePrintCar.text = string.Format("{0}", value[i].TypeAndValue.Find(w => w.type == SCRShopMagazine.eTypeShopBuy.BlueCar5).value);
			}
			if (value[i].isTime)
			{
				megapacks[i].isTimer = value[i].isTime;
			}
			// Countdown offers start from startValue; Update then recomputes the value from the
			// remaining time.
			if (value[i].isValue)
			{
				DateTime TimeClose = ProgressCokies.progressGame.TimeCloseMegaPack[i];

				megapacks[i].prevUpdate = DateTime.UtcNow;

				megapacks[i].isValue = value[i].isValue;
				megapacks[i].value = value[i].startValue;
			}
			if (value[i].isInfinity)
			{
				megapacks[i].isInfinity = value[i].isInfinity;
			}

			prevValues[i] = megapacks[i].value;
		}
	}

	/// <summary>
	/// The configured MegaPack entry is looked up again on every frame for every countdown slot,
	/// and entry i is paired with slot i.
	/// </summary>
	private void Update()
	{
		for (int i = 0; i < megapacks.Count; i++)
		{
			if (megapacks[i].isValue && !ProgressCokies.progressGame.buyMegaPacks[i])
			{
				SCRShopMagazine.PuschasesType valueShopPacks = ConfigLoader.NewShop.values.Find(w => { return w.typeBuy == SCRShopMagazine.eTypePurchases.MegaPack; });

				float AddDate = valueShopPacks.values[i].AddDate;
				// Together with the next assignment this gives value = startValue ×
				// remainingMinutes / (AddDate × 60). For example, startValue 100 and AddDate 1
				// give CountIter = 100/240; with 30 minutes left the value is 30 × 4 × 100/240 =
				// 50.
				float CountIter = (valueShopPacks.values[i].startValue) / (AddDate * 60 * 4);

				DateTime TimeClose = ProgressCokies.progressGame.TimeCloseMegaPack[i];
				int prevValue = megapacks[i].value;
				int value = Mathf.Clamp(megapacks[i].value, 0, megapacks[i].value);

				megapacks[i].value = (int) ((float) (TimeClose - DateTime.UtcNow).TotalMinutes * 4f * CountIter);

				if(prevValues[i] != value)
				{
					// The localized template has "*" as the placeholder for the current value.
					string nonLocalized = SmartLocalization.MANLocalizationManager.Instance.GetWord(megapacks[i].localization.localizedKey);

					megapacks[i].TimeRemains.text = nonLocalized.Replace("*", megapacks[i].value.ToString());

					prevValues[i] = value;
				}
			}

			if(megapacks[i].isTimer && ProgressCokies.progressGame.TimeCloseMegaPack[i] >= DateTime.UtcNow && !ProgressCokies.progressGame.buyMegaPacks[i])
			{
				TimeSpan ts = ProgressCokies.progressGame.TimeCloseMegaPack[i] - DateTime.UtcNow;

				double seconds = ts.TotalSeconds;

				megapacks[i].TimeRemains.text = Helpers.TimeToString(seconds);
			}

			// The slot stays visible only while its pack is unbought and its close time is still
			// in the future, and SetActive is called only when this changes.
			bool activeGO = !(ProgressCokies.progressGame.buyMegaPacks[i] || ProgressCokies.progressGame.TimeCloseMegaPack[i] < DateTime.UtcNow);

			if(activeGO != megapacks[i].gameObject.activeSelf) megapacks[i].gameObject.SetActive(activeGO);
		}
	}
}
