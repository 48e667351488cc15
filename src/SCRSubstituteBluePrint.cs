/*
 * Decides when a blueprint reward is swapped for something else: once a car already holds enough
 * blueprints, the substitute configured under the reward's type name is returned. Both GetTypes
 * overloads compare ProgressCokies blueprint counts with ConfigLoader.CarUpgrade requirements,
 * then look the type name up in subtrites. The ConverToStringType overloads turn shop and
 * daily-mission enums into those names, and SubstitudeReward maps a substitute name back to a
 * daily-mission reward.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class SCRSubstituteBluePrint : ScriptableObject
{
	public List<Substituted> subtrites = new List<Substituted>();


	/// <summary>
	/// Returns true and fills both ref arguments only when the named car's blueprints reached its
	/// required count and a matching entry exists; on false the ref values keep what was passed in,
	/// and unknown names return false.
	/// </summary>
	public bool GetTypes(string type, ref string typeSubstitute, ref int value)
	{
		Substituted sub = null;
		switch(type)
		{
			case "BluePrint":
				// Below the requirement the blueprint is still needed, so there is no substitute.
				// Each name checks a fixed car index: BluePrint car 1, BluePrintCar3 car 2,
				// PremCar car 3, BluePrintCar4 car 4.
				if(ProgressCokies.shop.cars[1].BluePrint < ConfigLoader.CarUpgrade.Cars[1].CountBluePrint)
				{
					return false;
				}

				// The first entry with a matching NeedType wins; with no entry there is no
				// substitute even for a completed car.
				sub = subtrites.Find(w=>w.NeedType == type);
				if(sub == null)
					return false;
				typeSubstitute = sub.typeSubstrite;
				value = sub.value;
				return true;
			case "BluePrintCar3":
				if(ProgressCokies.shop.cars[2].BluePrint < ConfigLoader.CarUpgrade.Cars[2].CountBluePrint)
				{
					return false;
				}

				sub = subtrites.Find(w=>w.NeedType == type);
				if(sub == null)
					return false;
				typeSubstitute = sub.typeSubstrite;
				value = sub.value;
				return true;
			case "BluePrintCar4":
				if(ProgressCokies.shop.cars[4].BluePrint < ConfigLoader.CarUpgrade.Cars[4].CountBluePrint)
				{
					return false;
		
				}

				sub = subtrites.Find(w=>w.NeedType == type);
				if(sub == null)
					return false;
				typeSubstitute = sub.typeSubstrite;
				value = sub.value;
				return true;
			case "PremCar":
				if(ProgressCokies.shop.cars[3].BluePrint < ConfigLoader.CarUpgrade.Cars[3].CountBluePrint)
				{
					return false;
				}

				sub = subtrites.Find(w=>w.NeedType == type);
				if(sub == null)
					return false;
				typeSubstitute = sub.typeSubstrite;
				value = sub.value;
				return true;
		}

		return false;
	}

	/// <summary>
	/// Only BluePrint4 can be substituted here, checked against car 4 like the BluePrintCar4 name,
	/// with the substitute name turned back into a reward type.
	/// </summary>
	public bool GetTypes(SCRDailyMission.eTypeReward type, ref SCRDailyMission.eTypeReward typeSubstitute, ref int value)
	{
		Substituted sub = null;

		switch(type)
		{
			case SCRDailyMission.eTypeReward.BluePrint4:

				if(ProgressCokies.shop.cars[4].BluePrint < ConfigLoader.CarUpgrade.Cars[4].CountBluePrint)
				{
					return false;
				}
				
				sub = subtrites.Find(w=>w.NeedType == ConverToStringType(type));
				if(sub == null)
					return false;
				// Prem becomes Gold and any other name becomes Fuel.
				typeSubstitute = SubstitudeReward(sub.typeSubstrite);
				value = sub.value;
				return true;
		}
		
		return false;
	}

	/// <summary>
	/// Every name other than Prem, including an empty one, falls back to Fuel.
	/// </summary>
	SCRDailyMission.eTypeReward SubstitudeReward(string type)
	{
		switch(type)
		{
			case "Prem":
				return SCRDailyMission.eTypeReward.Gold;
		}

		return SCRDailyMission.eTypeReward.Fuel;
	}

	/// <summary>
	/// Maps BlueCar2 to BluePrint, BlueCar3 to BluePrintCar3, BlueCar4 to PremCar and BlueCar5 to
	/// BluePrintCar4; anything else gives string.Empty, which the string GetTypes treats as unknown
	/// and answers false.
	/// </summary>
	public string ConverToStringType(SCRShopMagazine.eTypeShopBuy type)
	{
		switch(type)
		{
			case  SCRShopMagazine.eTypeShopBuy.BlueCar2:
				return "BluePrint";

			case  SCRShopMagazine.eTypeShopBuy.BlueCar3:
				return "BluePrintCar3";
			case  SCRShopMagazine.eTypeShopBuy.BlueCar4:
				return "PremCar";
			case  SCRShopMagazine.eTypeShopBuy.BlueCar5:
				return "BluePrintCar4";
			default:
				return string.Empty;
		}
	}
	
	/// <summary>
	/// BluePrint4 gives the same key as shop BlueCar5, so both share one substitution entry.
	/// </summary>
	public string ConverToStringType(SCRDailyMission.eTypeReward type)
	{
		switch(type)
		{
			case SCRDailyMission.eTypeReward.BluePrint4:
				return "BluePrintCar4";
				
			case SCRDailyMission.eTypeReward.Gold:
				return "Prem";
		default:
			return string.Empty;
		}
	}

	
	/// <summary>
	/// NeedType is the key checked for a car, typeSubstrite the replacement name and value the
	/// amount given instead.
	/// </summary>
	[Serializable]
	public class Substituted
	{
		public string NeedType;
		public string typeSubstrite;
		public int value;
	}
}
