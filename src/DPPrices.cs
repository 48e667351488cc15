/*
 * Deserializes defaultGameData.json into a static JSONGameData and answers shop queries by finding
 * bundles whose names are built from a prefix and numbers. Init must run before any getter; until
 * then gameData is null and every lookup throws. List.Find returns null when no name matches, so
 * the array-returning methods can hold null slots, while the methods that read prices[0] throw
 * instead.
 */
using UnityEngine;
using System.Collections.Generic;
using SmartLocalization;
using System.Linq;
using Newtonsoft.Json;
public class DPPrices :MonoBehaviour
{
	private static JSONGameData gameData;

	public const string GOLD = "Gold";
	public const string COINS = "Coins";
	public const string FUELPACK = "fuel_pack";
	public const string COINSPACK = "coins_pack";
	public const string PARTSPACK = "parts_pack";
	public const string HEALTHUP = "health";
	public const string DAMAGEUP = "rocket";
	public const string ENGINEUP = "engine";
	public const string FUELUP = "fuel";
	public const string FUELCAPACITY = "fuel_capasity_1";
	public const string BLUEPRINTCAR = "blueprint_car";
	public const string COINSUP = "coins";
	public const string PARTS = "Parts";
	public const string PARTSUP = "parts";
	public const string TIMESUP = "time";
	public const string PREMIUMCAR = "car4";

	public static void Init(){
		string json = Helpers.GetJSON("defaultGameData.json");
		gameData = JsonConvert.DeserializeObject<JSONGameData>(json);
	}

	/// <summary>
	/// Builds "car{car}_up_{key}{up}", e.g. car 2, up 3 and engine give "car2_up_engine3", and
	/// returns its _coins, _parts and _time bundles in that order.
	/// </summary>
	public static JSONBundle[] GetCarUpgrade(int car, int up, string key){
		List<JSONBundle> list = new List<JSONBundle>();
		string currentKey = "car" + car + "_up_" + key + up;
		string partsUpKey = PARTSUP;
		switch (key){
			case HEALTHUP:
				partsUpKey += "_Health";
				break;
			case DAMAGEUP:
				partsUpKey += "_Rocket";
				break;
			case ENGINEUP:
				partsUpKey += "_Engine";
				break;
			case FUELUP:
				partsUpKey += "_Fuel";
				break;
		}
		list.Add(gameData.bundles.Find(w => w.name == currentKey + "_coins"));
		list.Add(gameData.bundles.Find(w => w.name == currentKey + "_parts"));
		list.Add(gameData.bundles.Find(w => w.name == currentKey + "_time"));
		return list.ToArray();
	}
	public static JSONBundle GetPremCar4(){
		return gameData.bundles.Find(w => w.name == PREMIUMCAR);
	}


	/// <summary>
	/// Throws when the id matches no currency, since GetCurrency then returns null.
	/// </summary>
	public static string CurrencyId2Name(int id){
		return gameData.GetCurrency(id).name;
	}
	public static void BluePrint(int car, int count, string reason, string location){
		int bcId = gameData.items.Find(w => w.name == BLUEPRINTCAR + car).id;
	}
	
	public static void AddFuelPack(int count, string reason, string location){
	}
	
	public static void InventoryUpAdd(int car, int up, string key, string type){
	}

	/// <summary>
	/// Fills four slots from key1 to key4, e.g. fuel_pack gives fuel_pack1 through fuel_pack4.
	/// </summary>
	public static JSONBundle[] GetBundleByKey(string key){
		JSONBundle[] bundles = new JSONBundle[4];
		for (int i = 0; i < bundles.Length; i++) {
			bundles[i] = gameData.bundles.Find(w => w.name == key+(i+1));
		}
		return bundles;
	}

	public static float GetPriceForMinute(){
		return gameData.priceforminute;
	}

	public static float GetPriceForBuildMinute(){
		return gameData.priceforbuildminute;
	}

	/// <summary>
	/// Returns only the first price's value; the bundle name is the prefix plus item, e.g.
	/// fuel_pack2 for item 2.
	/// </summary>
	public static int GetFuelPacks(int item){
		return gameData.bundles.Find(w => w.name == FUELPACK+item).prices[0].value;
	}

	public static int GetCoinsPack(int item){
		return gameData.bundles.Find(w => w.name == COINSPACK+item).prices[0].value;
	}

	public static int GetPartsPack(int item){
		return gameData.bundles.Find(w => w.name == PARTSPACK+item).prices[0].value;
	}
}

/// <summary>
/// Public field names must match the JSON keys for Newtonsoft to fill them.
/// </summary>
public class JSONCurrency{
	public int id;
	public string name;
	public int initialValue;
	public int type;
}

public class JSONItem{
	public int id;
	public string name;
	public int initialValue;
	public int type;
}

/// <summary>
/// One cost line: value units of the currency whose id is currencyId.
/// </summary>
public class JSONBundlePrice{
	public int currencyId;
	public int value;
}

public class JSONBundleItem{
	public int id;
	public int amount;
}

public class JSONBundle{
	public int id;
	public string name;
	public List<JSONBundlePrice> prices;
	public List<JSONBundleItem> items;
}

/// <summary>
/// Root of defaultGameData.json; DPPrices reads the two per-minute prices from it directly.
/// </summary>
public class JSONGameData{
	public float priceforminute;
	public float priceforbuildminute;
	public List<JSONCurrency> currencies;
	public List<JSONItem> items;
	public List<JSONBundle> bundles;

	public JSONCurrency GetCurrency(int id){
		return currencies.Find(w => w.id == id);
	}
}
