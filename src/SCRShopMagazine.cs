/*
 * Shop catalogue asset: values groups purchase entries by category, and each entry lists what it
 * grants as type and value pairs. GetBestOffer and GetDayBestOffer both filter the BestOffer group
 * by the category of each entry's first granted item, then rotate through the matches by day.
 * GetBestOffer returns the chosen entry and GetDayBestOffer its position in the filtered list, so
 * for the same day and type the two agree.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class SCRShopMagazine : ScriptableObject
{
	public List<PuschasesType> values = new List<PuschasesType>();

	public enum eTypePurchases
	{
		Coins,
		Prem,
		Fuel,
		BluePrint,
		MegaPack,
		CarsBluePrints,
		BestOffer
	}
	public enum eTypeShopBuy
	{
		Coins,
		Prem,
		Fuel,
		BluePrintRocket,
		BluePrintArmor,
		BluePrintEngine,
		BluePrintFuel,
		BlueCar2,
		BlueCar3,
		BlueCar4,
		BlueCar5,
		MultipleCoins
	}

	/// <summary>
	/// Only Coins, Prem, Fuel and BluePrint filter anything; MegaPack, CarsBluePrints and BestOffer
	/// fall to the default branch, leave the list empty and yield null. Each entry in the BestOffer
	/// group needs at least one TypeAndValue item, because index 0 is read for every entry.
	/// </summary>
	public PurchasesBase GetBestOffer(int day, eTypePurchases type)
	{
		
		// Only the first group whose typeBuy is BestOffer is used; with no such group, null is
		// returned.
		PuschasesType f = values.Find(w=>w.typeBuy == eTypePurchases.BestOffer);
		List<PurchasesBase> tempList = new List<PurchasesBase>();
		if(f != null)
		{
			for(int i = 0; i < f.values.Count; ++i)
			{
				PurchasesBase temp = f.values[i];
				switch(type)
				{
					case eTypePurchases.BluePrint:
						// A BluePrint request matches any of the four part blueprints, but not the
						// car blueprints BlueCar2 to BlueCar5.
						if(temp.TypeAndValue[0].type == eTypeShopBuy.BluePrintArmor ||
						temp.TypeAndValue[0].type == eTypeShopBuy.BluePrintEngine ||
						temp.TypeAndValue[0].type == eTypeShopBuy.BluePrintFuel ||
						temp.TypeAndValue[0].type == eTypeShopBuy.BluePrintRocket)
						{
							tempList.Add(temp);
							break;
						}

						break;
					case eTypePurchases.Coins:
						if(temp.TypeAndValue[0].type == eTypeShopBuy.Coins)
						{ 
							tempList.Add(temp);
							break;
						}
						break;
					case eTypePurchases.Fuel:
						if(temp.TypeAndValue[0].type == eTypeShopBuy.Fuel)
						{
							tempList.Add(temp);
							break;
						}
						break;
					case eTypePurchases.Prem:
						if(temp.TypeAndValue[0].type == eTypeShopBuy.Prem)
						{
							tempList.Add(temp);
							break;
						}
						break;
					default:
						break;
				
				}
			}
			// Rotation by day: with 3 matching entries, day 7 gives 7 % 3 = 1, the second match.
			// day must be non-negative, since a negative remainder is not a valid list index.
			return tempList.Count == 0 ? null : tempList[day % tempList.Count];
		}
		return null;
	}

	/// <summary>
	/// Same filtering as GetBestOffer, but returns the rotation index instead of the entry; 0 comes
	/// back both when nothing matches and when the first match is chosen.
	/// </summary>
	public int GetDayBestOffer(int day, eTypePurchases type)
	{

		PuschasesType f = values.Find(w=>w.typeBuy == eTypePurchases.BestOffer);
		List<PurchasesBase> tempList = new List<PurchasesBase>();
		if(f != null)
		{
			for(int i = 0; i < f.values.Count; ++i)
			{
				PurchasesBase temp = f.values[i];
				switch(type)
				{
					case eTypePurchases.BluePrint:
						if(temp.TypeAndValue[0].type == eTypeShopBuy.BluePrintArmor ||
							temp.TypeAndValue[0].type == eTypeShopBuy.BluePrintEngine ||
							temp.TypeAndValue[0].type == eTypeShopBuy.BluePrintFuel ||
							temp.TypeAndValue[0].type == eTypeShopBuy.BluePrintRocket)
						{
							tempList.Add(temp);
							break;
						}
						
						break;
					case eTypePurchases.Coins:
						if(temp.TypeAndValue[0].type == eTypeShopBuy.Coins)
						{ 
							tempList.Add(temp);
							break;
						}
						break;
					case eTypePurchases.Fuel:
						if(temp.TypeAndValue[0].type == eTypeShopBuy.Fuel)
						{
							tempList.Add(temp);
							break;
						}
						break;
					case eTypePurchases.Prem:
						if(temp.TypeAndValue[0].type == eTypeShopBuy.Prem)
						{
							tempList.Add(temp);
							break;
						}
						break;
					default:
						break;
				}   
			}
			// Day 7 with 3 matches gives 1, the same position GetBestOffer picks.
			return tempList.Count == 0 ? 0 : day % tempList.Count;
		}
		return 0;
	}

	/// <summary>
	/// One granted item: its shop type, amount and bonus amount, plus days and indexShowProp, which
	/// are only stored here.
	/// </summary>
	[Serializable]
	public class ValuesShop
	{
		public eTypeShopBuy type;
		public int value;
		public int bonusValue;
		public int days;
		public int indexShowProp;
	}
	[Serializable]
	public class PurchasesBase
	{
		public bool IsBestOffer = false;
		public bool isAllBluePrint = false;
		public bool isPrem = false;
		public InAppSettings.Purchases typePurchases;
		/// <summary>
		/// SCRShowMegapacks reads AddDate of MegaPack entries as a duration in hours, with -1
		/// meaning a close time a thousand years away.
		/// </summary>
		public float AddDate;
		
		/// <summary>
		/// Only the first element is consulted by the best-offer filters.
		/// </summary>
		public List<ValuesShop> TypeAndValue = new List<ValuesShop>();
		public bool isTime;
		public bool isValue;
		public bool isInfinity;
		public int startValue;
		public int Price;
	}
	/// <summary>
	/// A category with its purchase entries; lookups in this document take the first group with a
	/// given typeBuy.
	/// </summary>
	[Serializable]
	public class PuschasesType
	{
		public eTypePurchases typeBuy;
		public List<PurchasesBase> values = new List<PurchasesBase>();
	}
}
