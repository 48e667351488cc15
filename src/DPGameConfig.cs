/*
 * Builds a settings singleton on first use: a hidden, persistent GameObject whose InitData reads
 * defaultGameConfig.json and fills Facebook reward amounts, per-car upgrade tables and fuel values
 * from its gameData section. The static getters then index those tables by zero-based car number
 * and upgrade level. The two coefficient methods turn a raw stat into a scaled value from the same
 * tables.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

using SmartLocalization;

public class DPGameConfig :MonoBehaviour
{
	/// <summary>
	/// Null until the first Instance access, then the one shared config object.
	/// </summary>
	private static DPGameConfig _instance=null;
	/// <summary>
	/// Loop bound for the coefficient scans, which expect at least this many cars in carsConf.
	/// </summary>
	public const int COUNTCARS = 10;
	/// <summary>
	/// Index of the top upgrade level, so each per-level list needs COUNTUPS + 1 entries, levels 0
	/// to 4.
	/// </summary>
	public const int COUNTUPS = 4;
	private string allConf;
	private List<DPCarConf> carsConf = new List<DPCarConf>();
	private Dictionary<string, float> fuelConf = new Dictionary<string, float>();
	private Dictionary<string, int> facebookConf = new Dictionary<string, int>();

	[Serializable]
	public class DPCarConf
	{
		public float constructTime;
		public float needFuel;
		/// <summary>
		/// Keyed by Damage, Armor, Fuel or Speed; the list index is the upgrade level.
		/// </summary>
		public Dictionary<string,List<float>> valueItems= new Dictionary<string,List<float>>();
		public Dictionary<string,List<float>> timeItems= new Dictionary<string,List<float>>();
		/// <summary>
		/// Read from the Health section's RAM list, one value per upgrade level.
		/// </summary>
		public List<float> RAM=new List<float>();
	}
	private static DPGameConfig Instance{
		get{
			if(_instance==null){
				GameObject go = new GameObject("_DPGameConfig");
				// Assigned before InitData runs, so the Init methods reach this same object
				// through Instance instead of creating another.
				_instance= go.AddComponent<DPGameConfig>();
				InitData();
				DontDestroyOnLoad(go);
			}
			return _instance;
		}
	}


	public static DPGameConfig Init(){
		return DPGameConfig.Instance;
	}


	/// <summary>
	/// A second call throws from Dictionary.Add on the Facebook and fuel keys already present,
	/// while carsConf is cleared and rebuilt.
	/// </summary>
	public static void InitData(){

		string json = Helpers.GetJSON("defaultGameConfig.json");

		JSONObject json_conf = new JSONObject(json).GetField("gameData");

		JSONObject facebook=json_conf.GetField("Facebook_Connect");
		JSONObject cars=json_conf.GetField("Cars");
		JSONObject fuel=json_conf.GetField("Fuel");

		InitFacebook(facebook);
		InitCars(cars);
		InitFuel(fuel);
		Debug.Log(Instance.carsConf);
	}

	private static void InitFuel(JSONObject initFuel){
		// Reads the JSON key "Capasity" and stores it as "Capacity"; values arrive as strings, and
		// float.Parse throws on non-numeric text.
		Instance.fuelConf.Add("Capacity",float.Parse(initFuel.GetField("Capasity").str));
		Instance.fuelConf.Add("Restore",float.Parse(initFuel.GetField("Restore").str));
		Instance.fuelConf.Add("AddFuelBuy",float.Parse(initFuel.GetField("AddFuelBuy").str));
	}

	private static void InitFacebook(JSONObject initFacebook){
		Instance.facebookConf.Add("Coins",int.Parse(initFacebook.GetField("Coins").str));
		Instance.facebookConf.Add("Gold",int.Parse(initFacebook.GetField("Gold").str));
		Instance.facebookConf.Add("Fuel",int.Parse(initFacebook.GetField("Fuel").str));
	}

	public static Dictionary<string, int> GetFaceBook (){
		return Instance.facebookConf;
	}

	private static void InitCars(JSONObject cars){
		int counter = 1;
		Instance.carsConf.Clear ();

		// Reads Car1, Car2 and so on until the first missing number, so index 0 holds Car1 and a
		// gap ends the list.
		while(cars.HasField("Car"+counter)){
			JSONObject carConf=cars.GetField("Car"+counter);
			DPCarConf car = new DPCarConf();

			car.valueItems=new Dictionary<string,List<float>>();
			car.timeItems=new Dictionary<string,List<float>>();
			car.constructTime=carConf.GetField("ConstructTime").f;
			car.needFuel=carConf.GetField("NeedFuel").f;
			car.RAM=new List<float>();
			car.valueItems.Add("Damage",SetItemByKey(carConf,"Value","Damage"));
			car.timeItems.Add("Damage",SetItemByKey(carConf,"TimeUp","Damage"));

			car.valueItems.Add("Armor",SetItemByKey(carConf,"Value","Armor"));
			car.timeItems.Add("Armor",SetItemByKey(carConf,"TimeUp","Armor"));

			car.valueItems.Add("Fuel",SetItemByKey(carConf,"Value","Fuel"));
			car.timeItems.Add("Fuel",SetItemByKey(carConf,"TimeUp","Fuel"));

			car.valueItems.Add("Speed",SetItemByKey(carConf,"Value","Speed"));
			car.timeItems.Add("Speed",SetItemByKey(carConf,"TimeUp","Speed"));
			car.RAM=SetItemByKey(carConf,"RAM","Armor");

			Instance.carsConf.Add(car);
			counter++;
		}
	}

	private static List<float> SetItemByKey(JSONObject obj,string key, string needUp){
		List<float> rr = new List<float> ();
		// Maps the stat to its JSON section through GetKey, then reads the key inside it; values
		// sit under "0", "1" and so on, and reading stops at the first missing index.
		JSONObject carItem = obj.GetField (GetKey (needUp)).GetField (key);
		for(int i =0; carItem.HasField(i.ToString());i++){
			float temp =0;
			temp = float.Parse(carItem.GetField(i.ToString()).str);
			rr.Add(temp);
		}
		return rr;
	}

	public static float GetConstructTime(int car){
		return Instance.carsConf[car].constructTime;
	}

	/// <summary>
	/// Truncates the stored float, e.g. 7.9 becomes 7.
	/// </summary>
	public static int GetNeedFuel(int car){
		return (int)Instance.carsConf[car].needFuel;
	}

	/// <summary>
	/// Throws if car, key or up is out of range; car 0 is Car1.
	/// </summary>
	public static float GetValueConfig(int car,string key,int up){
		return Instance.carsConf[car].valueItems[key][up];
	}

	public static float GetRamConfig(int car,int up){
		return Instance.carsConf[car].RAM[up];
	}

	public static float GetTimeConfig(int car,string key,int up){
		return Instance.carsConf[car].timeItems[key][up];
	}

	/// <summary>
	/// min is the lowest level-0 value across COUNTCARS cars, seeded with car 0's level 4; max is
	/// the highest top-level value, seeded with the value itself. With min 10, max 50 and a value
	/// of 30, c is 0.5 and the result is 0.6, so results run from 0.2 to 1; equal min and max give
	/// a zero divisor.
	/// </summary>
	public static float GetCoofByKey(int car,string key,int up){
		float min=GetValueConfig(0,key,4);
		float max=GetValueConfig(car,key,up);
		float actV=max;
		for(int i=0;i<COUNTCARS;i++){
			float tempValue=GetValueConfig(i,key,0);
			if(tempValue<min){
				min=tempValue;
			}
		}
		for(int i=0;i<COUNTCARS;i++){
			float tempValue=GetValueConfig(i,key,COUNTUPS);
			if(tempValue>max){
				max=tempValue;
			}
		}
		float cValue= (actV-min)/(max-min);
		return (cValue*0.8f)+0.2f;
	}

	/// <summary>
	/// Scales against this car's own level-0 to level-4 range: with 10 and 30 and a value of 20, c
	/// is 0.5 and the result is 0.65, so results run from 0.3 to 1.
	/// </summary>
	public static float GetSelfCoofByKey(int car, string key,int up){
		float min=GetValueConfig(0,key,4);
		float max=min;
		float actV=GetValueConfig(car,key,up);
		min=GetValueConfig(car,key,0);
		max=GetValueConfig(car,key,4);
		float cValue= (actV-min)/(max-min);
		return (cValue*0.7f)+0.3f;
	}

	public static Dictionary<string,float> GetFuelConfig(){
		return Instance.fuelConf;
	}

	/// <summary>
	/// An unknown key gives an empty string, so SetItemByKey then looks up a blank field name.
	/// </summary>
	private static string GetKey(string key){
		switch(key){
		case "Damage":
			return "Rocket";
		case "Fuel":
			return "Fuel";
		case "Speed":
			return "Engine";
		case "Armor":
			return "Health";
		}
		return string.Empty;
	}
}
