/*
 * Gives global, lazily loaded access to configuration assets under Resources, mostly in the Config
 * folder. Each property checks its static backing field, loads the asset by a fixed path on the
 * first access, casts it with as, and returns the cached reference afterwards; no instance of the
 * component is needed. A missing asset or a wrong type leaves the field null, so that property
 * returns null and tries the load again on every access. Dialogue is the one exception and caches
 * nothing.
 */
using UnityEngine;

/// <summary>
/// Config loader. 
/// holds static references to the config assets, each loaded from Resources on first access
/// </summary>
public class ConfigLoader : MonoBehaviour {

	/// <summary>
	/// Unity's overloaded null check is also true for a destroyed or unloaded asset, so the getter
	/// then loads it again.
	/// </summary>
	static SCRLevelDesignTools _levelDesignTool;
	public static SCRLevelDesignTools LevelDesignTools{
		get{ 
		if (_levelDesignTool == null)	_levelDesignTool = Resources.Load("Config/CNFLevelDesignTools") as SCRLevelDesignTools;
			return _levelDesignTool;}
	}

	/// <summary>
	/// Unlike the other backing fields this one is public, so outside code can read it without
	/// triggering a load or replace the cached map; the property loads only while it is null.
	/// </summary>
	public static SCRMapAvatars _avatarsMap;
	public static SCRMapAvatars AvatarsMap{
		get{ 
			if (_avatarsMap == null)	_avatarsMap = Resources.Load("Config/CNFMapAvatars") as SCRMapAvatars;
			return _avatarsMap;}
	}

	static SCRDefficileLevel _enemyDifficulty;
	public static SCRDefficileLevel EnemyDifficulty{
		get{ 
			if (_enemyDifficulty == null)	_enemyDifficulty = Resources.Load("Config/CNFDefficileLevel") as SCRDefficileLevel;
			return _enemyDifficulty;}
	}

	static ConfigLevelController _configLevelController;
	public static ConfigLevelController LevelsConfig{
		get{ 
			// Loaded from the root of a Resources folder, not from Config, so the asset must sit
			// at that level.
			if (_configLevelController == null)	_configLevelController = Resources.Load("CNFLevel") as ConfigLevelController;
			return _configLevelController;}
	}

	static CarUpgrade _configCarUpgrade;
	public static CarUpgrade CarUpgrade{
		get{ 
			if (_configCarUpgrade == null)	_configCarUpgrade = Resources.Load("Config/CNFCarUpgrade") as CarUpgrade;
			return _configCarUpgrade;}
	}

	static SCRShopConfig _shopConfig;
	public static SCRShopConfig ShopConfig{
		get{ 
			if (_shopConfig == null)	_shopConfig = Resources.Load("Config/CNFShopConfig") as SCRShopConfig;
			return _shopConfig;}
	}

	static SCRTasksRelations _taskRelations;
	public static SCRTasksRelations TaskRelations{
		get{ 
			if (_taskRelations == null)	_taskRelations = Resources.Load("Config/CNFTasksRelations") as SCRTasksRelations;
			return _taskRelations;}
	}
		
	static DPRewards.RewardType _typeReward;
	public static DPRewards.RewardType TypeReward{
		get{ 
			// Also loaded from the Resources root rather than from Config.
			if (_typeReward == null)	_typeReward = Resources.Load("CNFRewardType") as DPRewards.RewardType;
			return _typeReward;}
	}



	static SCRSkinnerSettings _skinnerConf;
	public static SCRSkinnerSettings SkinnerConfig{
		get{ 
			// Property name and asset name differ: the skinner settings come from the asset named
			// CNFGarageCar.
			if (_skinnerConf == null)	_skinnerConf = Resources.Load("Config/CNFGarageCar") as SCRSkinnerSettings;
			return _skinnerConf;}
	}

	static SCRDailyTasks _dailyTasks;
	public static SCRDailyTasks DailyTasks{
		get{ 
			if (_dailyTasks == null)	_dailyTasks = Resources.Load("Config/CNFDailyTasks") as SCRDailyTasks;
			return _dailyTasks;}
	}

	static SCRDailyRewards _dailyRewards;
	public static SCRDailyRewards DailyRewards{
		get{ 
			if (_dailyRewards == null)	_dailyRewards = Resources.Load("Config/CNFDailyRewards") as SCRDailyRewards;
			return _dailyRewards;}
	}

	static SCRDailyMission _dailyMission;
	public static SCRDailyMission DailyMission{
		get{ 
			// DailyMission reads the CNFGameMission asset, while WeekMission below reads
			// CNFWeekMission.
			if (_dailyMission == null)	_dailyMission = Resources.Load("Config/CNFGameMission") as SCRDailyMission;
			return _dailyMission;}
	}

	static MarkerInMission _markerMission;
	public static MarkerInMission MarkerMission{
		get{ 
			if (_markerMission == null)	_markerMission = Resources.Load("Config/CNFMarkerMap") as MarkerInMission;
			return _markerMission;}
	}





	static SCRBoosters _bossters;
	public static SCRBoosters Boosters{
		get{ 
			// Resources.Load is synchronous, so the first access to Boosters reads the asset on
			// the spot and later accesses return the cached reference.
			if (_bossters == null) _bossters = Resources.Load("Config/CNFBuyBoosters") as SCRBoosters;
			return _bossters;}
	}


	static SCRParallax _parallax;
	public static SCRParallax Parallax{
		get{ 
			if (_parallax == null)	_parallax =  Resources.Load("Config/CNFParallax") as SCRParallax;
			return _parallax;}
	}

	static SCRDailyMissionSevenDay _weekmission;
	public static SCRDailyMissionSevenDay WeekMission{
		get{ 
			if (_weekmission == null)	_weekmission =  Resources.Load("Config/CNFWeekMission") as SCRDailyMissionSevenDay;
			return _weekmission;}
	}

	static SCRHelpersPreloader _helpPreloader;
	public static SCRHelpersPreloader HelpPreloader{
		get{ 
			if (_helpPreloader == null)	_helpPreloader =  Resources.Load("Config/CNFHelpers") as SCRHelpersPreloader;
			return _helpPreloader;}
	}

	static SCRDailyRewardNew _newDailyReward;
	public static SCRDailyRewardNew DailyRewardNew{
		get{ 
			// Backs DailyRewardNew; the DailyRewards property above reads a separate asset,
			// CNFDailyRewards.
			if (_newDailyReward == null)	_newDailyReward =  Resources.Load("Config/CNFBoxDayliRewards") as SCRDailyRewardNew;
			return _newDailyReward;}
	}

	static SCRFbTexts _fbTexts;
	public static SCRFbTexts FbMissionText{
		get{ 
			if (_fbTexts == null)	_fbTexts =  Resources.Load("Config/CNFFBText") as SCRFbTexts;
			return _fbTexts;}
	}

	static SCRUniqPrints _uniqMission;
	public static SCRUniqPrints UniqueMission{
		get{ 
			// UniqueMission is filled from the CNFMissionExactor asset.
			if (_uniqMission == null)	_uniqMission =  Resources.Load("Config/CNFMissionExactor") as SCRUniqPrints;
			return _uniqMission;}
	}



	static SCRShopMagazine _newShop;
	public static SCRShopMagazine NewShop{
		get{ 
			if (_newShop == null)	_newShop =  Resources.Load("Config/CNFShopMagazine") as SCRShopMagazine;
			return _newShop;}
	}


	static SCRCoefFinishWindows _finishCoef;
	public static SCRCoefFinishWindows FinishCoef{
		get{ 
			if (_finishCoef == null)	_finishCoef =  Resources.Load("Config/CNFFinishCoef") as SCRCoefFinishWindows;
			return _finishCoef;}
	}


	static SCRSubstituteBluePrint _subtitude;
	public static SCRSubstituteBluePrint SubstituteBlueprint{
		get{ 
			if (_subtitude == null)	_subtitude =  Resources.Load("Config/CNFSubstituteBlueprint") as SCRSubstituteBluePrint;
			return _subtitude;}
	}



	static SCRShowMegapacks _showMegapacks;
	public static SCRShowMegapacks ShowMegapacksLevels
	{
		get
		{
			if (_showMegapacks == null) _showMegapacks = Resources.Load("Config/CNFShowMegapacks") as SCRShowMegapacks;
			return _showMegapacks;
		}
	}


	static SCRGameConfig _gameConfig;
	public static SCRGameConfig GameConfig
	{
		get
		{
			// Renaming or moving any of these assets means changing its path string here, since
			// only the string links a property to its asset.
			if (_gameConfig == null) _gameConfig = Resources.Load("Config/CNFGameConfig") as SCRGameConfig;
			return _gameConfig;
		}
	}

	/// <summary>
	/// Builds the path from the prefix plus the name and loads it on every call without caching;
	/// for example, name "Intro" loads "Config/Dialogues/DLGIntro". A missing or mistyped dialogue
	/// gives null.
	/// </summary>
	public static SCRDialogueBase Dialogue(string name)
	{
		return Resources.Load("Config/Dialogues/DLG" + name) as SCRDialogueBase;
	}



}
