/*
 * Bridges the game to Google Play Games Services through static members for sign-in, cloud saves,
 * achievements and leaderboards. Init activates the platform once and signs in unless the last
 * stored connection state was off. A successful sign-in marks achievements and leaderboards ready
 * and opens the cloud save slot. The opened slot's metadata is kept in temp, and its bytes are
 * read as XML into a CloudProgress; OnAvailableSaveFound fires when that cloud copy has more won
 * levels than local progress. SaveGameSave serializes the current ProgressCokies sections back
 * through temp, and achievement and leaderboard calls do nothing until sign-in and the matching
 * loaded flag are set.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using GooglePlayGames.OurUtils;

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using XML;

public class GameWrapper : MonoBehaviour {


    /// <summary>
    /// PlayerPrefs key holding 1 or 0 for the last connection state. Init reads it with a default
    /// of 1, so a first launch tries to sign in and a player who signed out stays signed out.
    /// </summary>
    private const string GP_CONNENTED = "GP_CONNENTED";

    public delegate void DelAvailableSaveFound();
    /// <summary>
    /// Starts as a no-op so it can be invoked without a null check. OnSavedGameDataRead resets it
    /// to a no-op after each successful read, so handlers added here run for at most one read.
    /// </summary>
    public static DelAvailableSaveFound OnAvailableSaveFound = () => { };

    /// <summary>
    /// Raised with true after sign-in succeeds, and with false after sign-in fails or Disconnect
    /// runs. It is checked for null before each call.
    /// </summary>
    public static Action<bool> onPlayerStateChanged;


    /// <summary>
    /// Metadata of the last slot opened successfully by OnSavedGameOpened. SaveGameSave writes only
    /// when this is set, so LoadSaves must succeed before any cloud write.
    /// </summary>
    public static ISavedGameMetadata temp;

    /// <summary>
    /// Pairs an achievement kind with its Play Games id and the count at which AchievementUpdate
    /// treats it as complete.
    /// </summary>
    public class Achievement
    {
        public AchievementType Type;
        public string Id;
        public int Value;
        public Achievement(AchievementType type, string id, int value)
        {
            Type = type;
            Id = id;
            Value = value;
        }
    }

    public enum AchievementType
    {
        JUNIORMECHANIC,
        TRAINEEMECHANIC,
        SENIORMECHANIC,
        ROADROLLER,
        ROCKETEER,
        HUNTER,
        CHAMPION,
        MAGNAT,
        DEFEND1,
        DEFEND2,
        DEFEND3,
        STRONGMAN,
        FIREMAN,        
        UNSTOPPABLE,
        DECUMAN,
        JUGGERNAUT,
    }

    


    /// <summary>
    /// Maps a progress name to its enum value through an index that is built on each call; for
    /// example, "Hunter" gives 5 and then HUNTER. The lookup is case-sensitive, so "hunter" falls
    /// through to the exception, as null does.
    /// </summary>
    private static AchievementType GetAchievementTypeByName(string name)
    {
        if (name != null)
        {
            Dictionary<string, int> dictionary = new Dictionary<string, int>(16)
            {
            {
                "JuniorMechanic",
                0
            },
            {
                "TraineeMechanic",
                1
            },
            {
                "SeniorMechanic",
                2
            },
            {
                "RoadRoller",
                3
            },
            {
                "Rocketeer",
                4
            },
            {
                "Hunter",
                5
            },
            {
                "Champion",
                6
            },
            {
                "Magnat",
                7
            },
            {
                "Defend1",
                8
            },
            {
                "Defend2",
                9
            },
            {
                "Defend3",
                10
            },
            {
                "Strongman",
                11
            },
            {
                "Fireman",
                12
            },
            {
                "Unstoppable",
                13
            },
            {
                "Decuman",
                14
            },
            {
                "Juggernaut",
                15
            }
            };
            int num;
            if (dictionary.TryGetValue(name, out num))
            {
                switch (num)
                {
                    case 0:
                        return AchievementType.JUNIORMECHANIC;
                    case 1:
                        return AchievementType.TRAINEEMECHANIC;
                    case 2:
                        return AchievementType.SENIORMECHANIC;
                    case 3:
                        return AchievementType.ROADROLLER;
                    case 4:
                        return AchievementType.ROCKETEER;
                    case 5:
                        return AchievementType.HUNTER;
                    case 6:
                        return AchievementType.CHAMPION;
                    case 7:
                        return AchievementType.MAGNAT;
                    case 8:
                        return AchievementType.DEFEND1;
                    case 9:
                        return AchievementType.DEFEND2;
                    case 10:
                        return AchievementType.DEFEND3;
                    case 11:
                        return AchievementType.STRONGMAN;
                    case 12:
                        return AchievementType.FIREMAN;
                    case 13:
                        return AchievementType.UNSTOPPABLE;
                    case 14:
                        return AchievementType.DECUMAN;
                    case 15:
                        return AchievementType.JUGGERNAUT;
                }
            }
        }
        // Reached for null, for names missing from the dictionary, and for any index without a
        // case.
        throw new Exception("No such achievement ->> " + name);
    }

    /// <summary>
    /// Leaderboard ids passed to Social.ReportScore and ShowLeaderboardUI.
    /// </summary>
    public static string LEADERBOARD_HIGHSCORE = "YOUR_LEADERBOARD_HIGHSCORE_ID";
    public static string LEADERBOARD_KILLS = "YOUR_LEADERBOARD_KILLS_ID";

    //############ achievements ###############

    public static string ACH_JUNIORMECH = "YOUR_ACHIEVEMENT_JUNIORMECH_ID";
    public static string ACH_TRAINEEMECH = "YOUR_ACHIEVEMENT_TRAINEEMECH_ID";
    public static string ACH_SENIORMECH = "YOUR_ACHIEVEMENT_SENIORMECH_ID";
    public static string ACH_ROADROLLER = "YOUR_ACHIEVEMENT_ROADROLLER_ID";
    public static string ACH_ROCKETEER = "YOUR_ACHIEVEMENT_ROCKETEER_ID";
    public static string ACH_HUNTER = "YOUR_ACHIEVEMENT_HUNTER_ID";
    public static string ACH_CHAMPION = "YOUR_ACHIEVEMENT_CHAMPION_ID";
    public static string ACH_MAGNAT = "YOUR_ACHIEVEMENT_MAGNAT_ID";
    public static string ACH_DEFEND1 = "YOUR_ACHIEVEMENT_DEFEND1_ID";
    public static string ACH_DEFEND2 = "YOUR_ACHIEVEMENT_DEFEND2_ID";
    public static string ACH_DEFEND3 = "YOUR_ACHIEVEMENT_DEFEND3_ID";
    public static string ACH_STRONGMAN = "YOUR_ACHIEVEMENT_STRONGMAN_ID";
    public static string ACH_FIREMAN = "YOUR_ACHIEVEMENT_FIREMAN_ID";
    public static string ACH_UNSTOPPABLE = "YOUR_ACHIEVEMENT_UNSTOPPABLE_ID";
    public static string ACH_DECUMAN = "YOUR_ACHIEVEMENT_DECUMAN_ID";
    public static string ACH_JUGGERNAUT = "YOUR_ACHIEVEMENT_JUGGERNAUT_ID";

    /// <summary>
    /// Built by a static initializer that reads the ACH_ fields declared above it, so each entry
    /// holds the id string present at type initialization; later changes to an ACH_ field do not
    /// reach the entry. Value is the completion threshold, so HUNTER, for example, completes at
    /// 1000.
    /// </summary>
    public static readonly List<Achievement> achievements = new List<Achievement>()
    {
        new Achievement(AchievementType.JUNIORMECHANIC,ACH_JUNIORMECH,5),
        new Achievement(AchievementType.TRAINEEMECHANIC,ACH_TRAINEEMECH,15),
        new Achievement(AchievementType.SENIORMECHANIC,ACH_SENIORMECH,35),
        new Achievement(AchievementType.ROADROLLER,ACH_ROADROLLER,10),
        new Achievement(AchievementType.ROCKETEER,ACH_ROCKETEER,100),
        new Achievement(AchievementType.HUNTER,ACH_HUNTER,1000),
        new Achievement(AchievementType.CHAMPION,ACH_CHAMPION,1),
        new Achievement(AchievementType.MAGNAT,ACH_MAGNAT,10000),
        new Achievement(AchievementType.DEFEND1,ACH_DEFEND1,5),
        new Achievement(AchievementType.DEFEND2,ACH_DEFEND2,10),
        new Achievement(AchievementType.DEFEND3,ACH_DEFEND3,20),
        new Achievement(AchievementType.STRONGMAN,ACH_STRONGMAN,1),
        new Achievement(AchievementType.FIREMAN,ACH_FIREMAN,1),
        new Achievement(AchievementType.UNSTOPPABLE,ACH_UNSTOPPABLE,1),
        new Achievement(AchievementType.DECUMAN,ACH_DECUMAN,1),
        new Achievement(AchievementType.JUGGERNAUT,ACH_JUGGERNAUT,1),       
    };

    /// <summary>
    /// Translates a stored progress item into an enum value and throws if the name is unknown or
    /// has no entry in achievements. Otherwise it forwards currentCount to AchievementUpdate.
    /// </summary>
    public static void CheckAchievementForCompletion(ProgressCokies.Achievements.AchievementItem achievementItem)
    {
        AchievementType type = GetAchievementTypeByName(achievementItem.name);
        Achievement achievement = achievements.Find(a => a.Type == type);
        if (achievement == null)
        {
            throw new Exception("Achievement not found ->>" + achievementItem.name);
        }
        AchievementUpdate(type, achievementItem.currentCount);
    }



    public static bool isLoggedIn
    {
        get { return Social.localUser.authenticated; }
    }
    private static bool isInited = false;
    public static void Init()
    {
        // Makes Init run its setup once. Later calls, including those from the Show methods,
        // return here without reconnecting.
        if (isInited)
            return;
        

        // Saved games are enabled here because the cloud-save methods below work through
        // PlayGamesPlatform.Instance.SavedGame.
        PlayGamesClientConfiguration config
    = new PlayGamesClientConfiguration.Builder()
        .EnableSavedGames()
        .Build();

        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;
        // Activate makes Play Games the provider behind Unity's Social API, which isLoggedIn,
        // Connect and the leaderboard calls go through.
        PlayGamesPlatform.Activate();
        ScoreManager.Init();

        AchievementsManager.Instance.Connect();

        isInited = true;

        // The default of 1 means an absent key counts as connected.
        if (PlayerPrefs.GetInt(GP_CONNENTED, 1) > 0)
        {
            Connect();
        }        
    }

    public static void Connect()
    {
        ILocalUser user = Social.localUser;
        // Both handlers receive the same result: one starts loading data on success, and the other
        // stores the state and notifies listeners.
        user.Authenticate(connected => { GP_ActionConnectionResultReceived(connected); GP_ActionConnectionStateChanged(connected); });
    }

    public static void Disconnect()
    {
        // Signs out, then reports false through the same handlers as a failed sign-in. That stores
        // 0 under GP_CONNENTED, so the next Init does not sign in automatically.
        PlayGamesPlatform.Instance.SignOut();
        GP_ActionConnectionResultReceived(false);
        GP_ActionConnectionStateChanged(false);
    }


    #region cloud saves
   


    public static void LoadSaves()
    {
        // Opens the fixed slot named "dp"; reading and later writing both go through this one
        // slot.
        OpenSavedGame("dp");        
    }

    private static void OpenSavedGame(string filename)
    {
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        // Reads from the cache when possible and otherwise from the network. If the slot has
        // conflicting versions, the one with the longest recorded playtime is kept.
        savedGameClient.OpenWithAutomaticConflictResolution(filename, DataSource.ReadCacheOrNetwork,
            ConflictResolutionStrategy.UseLongestPlaytime, OnSavedGameOpened);

    }

    private static void OnSavedGameOpened(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        Debug.Log("OnSavedGameOpened " + status);
        // On failure, temp keeps its previous value and nothing is read.
        if (status == SavedGameRequestStatus.Success)
        {
            // handle reading or writing of saved game.
            LoadGameSaves(game);
            temp = game;
        }
    }

    
    public static void LoadGameSaves(ISavedGameMetadata game)
    {   
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;        
        savedGameClient.ReadBinaryData(game, OnSavedGameDataRead);
    }

    
   
    /// <summary>
    /// Snapshot of the four ProgressCokies sections, serialized to XML for the cloud slot and
    /// deserialized back from it.
    /// </summary>
    [Serializable]
    public class CloudProgress
    {        
        public ProgressCokies.ProgressGame game;       
        public ProgressCokies.Shop shop;
        public ProgressCokies.Achievements achs;
        public ProgressCokies.Levels levels;

        public CloudProgress()
        {
        }
        /// <summary>
        /// With true, takes the current ProgressCokies sections; with false, all four stay null, as
        /// with the empty constructor.
        /// </summary>
        public CloudProgress(bool fromProgress)
        {
            if (fromProgress)
            {
                game = ProgressCokies.progressGame;
                shop = ProgressCokies.shop;
                achs = ProgressCokies.achivs;             
                levels = ProgressCokies.levels;
            }
        }
        public CloudProgress(CloudProgress other)
        {
            game = other.game;
            shop = other.shop;
            achs = other.achs;
            levels = other.levels;
        }

    }

    static CloudProgress loadedCloudProgress = null;
    /// <summary>
    /// -1 marks that no cloud data has been read yet. The two values are set from the cloud shop's
    /// premMoney and from the mission index of the task named by game.lastid.
    /// </summary>
    public static int loadedLevelCoins = -1;
    public static int loadedLevelDistance = -1;

    private static void OnSavedGameDataRead(SavedGameRequestStatus result, byte[] data)
    {
        
        Debug.Log("$@$$!%!%!%!% GAME DATA LOADED");
        // Failed reads and empty slots leave loadedCloudProgress and both loaded values untouched,
        // and keep OnAvailableSaveFound registered.
        if (result != SavedGameRequestStatus.Success || data == null || data.Length == 0)
            return;
        string xml = System.Text.Encoding.UTF8.GetString(data);
        Debug.Log("XML: " + xml);
        // The bytes are the UTF-8 XML produced by SaveGameSave; the next lines read shop, game and
        // levels from the result.
        loadedCloudProgress = XMLSerialization.Deserialize<CloudProgress>(xml);
        
        loadedLevelCoins = loadedCloudProgress.shop.premMoney;
        loadedLevelDistance = ConfigLoader.TaskRelations.Task(loadedCloudProgress.game.lastid).indexMission;
        

        // Offers the cloud copy only when it has strictly more won levels: a cloud count of 12
        // against a local 10 fires, while 10 against 10 does not. The handler is cleared either
        // way.
        if (loadedCloudProgress.levels.CountWonLevels > ProgressCokies.levels.CountWonLevels)
        {
            OnAvailableSaveFound();
        }
        OnAvailableSaveFound = () => { };
    }


    private static bool isAchievementsLoaded = false;
    private static bool isLeaderboardsLoaded = false;
    static void GP_ActionConnectionResultReceived(bool connected)
    {
        // On success, achievements are loaded from the service and their flag is set in the
        // callback, while the leaderboards flag is set at once with no query; the cloud slot is
        // opened as well. A failed sign-in leaves both flags as they were.
        if (connected)
        {
            Social.LoadAchievements(achs => GP_ActionAchievementsLoaded(achs));
            GP_ActionLeaderboardsLoaded(null);
            LoadSaves();
        }
    }

    private static void GP_ActionConnectionStateChanged(bool state)
    {
        // Persisting the state here lets the next Init follow the player's last choice.
        if (state)
            PlayerPrefs.SetInt(GP_CONNENTED, 1);
        else
            PlayerPrefs.SetInt(GP_CONNENTED, 0);
        if (state)
            GP_ActionPlayerConnected();
        else
            GP_ActionPlayerDisconnected();
    }

    static void GP_ActionPlayerConnected()
    {
        if (onPlayerStateChanged != null) {
            onPlayerStateChanged(true);
        }
    }

    static void GP_ActionPlayerDisconnected()
    {
        if (onPlayerStateChanged != null)
        {
            onPlayerStateChanged(false);
        }
    }

    /// <summary>
    /// Swaps the local sections for the cloud ones read earlier, then runs CheckAfterSave on the
    /// new levels. Does nothing if no cloud data has been read.
    /// </summary>
    public static void ReplaceLocalSaveFromCloud()
    {
        if (loadedCloudProgress != null)
        {
            ProgressCokies.progressGame = loadedCloudProgress.game;
            ProgressCokies.achivs = loadedCloudProgress.achs;           
            ProgressCokies.shop = loadedCloudProgress.shop;
            ProgressCokies.levels = loadedCloudProgress.levels;
            ProgressCokies.levels.CheckAfterSave();
        }
    }
    #endregion



    #region achievements

    /// <summary>
    /// Marks achievements ready once the service answers, whatever the result array holds;
    /// AchievementUpdate waits for this flag.
    /// </summary>
    private static void GP_ActionAchievementsLoaded(IAchievement[] result)
    {
        isAchievementsLoaded = true;
    }

    private static void GP_ActionLeaderboardsLoaded(ILeaderboard[] result)
    {
        isLeaderboardsLoaded = true;
    }

    /// <summary>
    /// Writes local progress to the opened cloud slot. It skips the write when
    /// ProgressCokies.HasCloud is set, when the player is signed out, or when no slot has been
    /// opened.
    /// </summary>
    public static void SaveGameSave()
    {
        if (ProgressCokies.HasCloud)
            return;

        if (!isLoggedIn)
            return;

        if (temp == null)
            return;

        // TimeSpan(long) counts 100-nanosecond ticks, so 20000 ticks is 2 milliseconds of playtime
        // in the metadata.
        TimeSpan ts = new TimeSpan(20000);
        CloudProgress cloudProgress = new CloudProgress(true);
        string xmlData = XMLSerialization.Serialize(cloudProgress, typeof(CloudProgress));
        byte[] data = System.Text.Encoding.UTF8.GetBytes(xmlData);
        SaveGame(temp, data, ts);
    }

    /// <summary>
    /// Shows the platform's picker with up to five saves, with deletion allowed and creating a new
    /// save disabled.
    /// </summary>
    public static void ShowSelectUI()
    {
        uint maxNumToDisplay = 5;
        bool allowCreateNew = false;
        bool allowDelete = true;

        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        savedGameClient.ShowSelectSavedGameUI("Select saved game",
            maxNumToDisplay,
            allowCreateNew,
            allowDelete,
            OnSavedGameSelected);
    }

    public static void OnSavedGameSelected(SelectUIStatus status, ISavedGameMetadata game)
    {
        if (status == SelectUIStatus.SavedGameSelected)
        {
        }
    }

    public static void SaveGame(ISavedGameMetadata game, byte[] savedData, TimeSpan totalPlaytime)
    {
        Debug.Log("#@$!#!@#!@# SaveGame");
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        // A null texture simply leaves the cover image out of the metadata update.
        Texture2D savedImage = getScreenshot();
        SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();
        builder = builder.WithUpdatedPlayedTime(totalPlaytime)
            .WithUpdatedDescription("Saved game at " + System.DateTime.Now);
        if (savedImage != null)
        {
            
            // The PNG bytes are taken before the texture is destroyed, so the builder keeps only
            // the encoded data.
            byte[] pngData = savedImage.EncodeToPNG();
            Destroy(savedImage);
            builder = builder.WithUpdatedPngCoverImage(pngData);
        }
        SavedGameMetadataUpdate updatedMetadata = builder.Build();
        // Commits the bytes and metadata to the given slot; the result only reaches the log in
        // OnSavedGameWritten.
        savedGameClient.CommitUpdate(game, updatedMetadata, savedData, OnSavedGameWritten);
    }
    public static void ShowGAmeSavesUI()
    {

    }
    private static void GPGS_ActionNewGameSaveRequest()
    { }

    public static void OnSavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        Debug.Log("#@$!#!@#!@# OnSavedGameWritten");
        if (status == SavedGameRequestStatus.Success)
        {
            Debug.Log("#@$!#!@#!@# OnSavedGameWrittenSuccess");
        }
        else
        {
            // handle error
            Debug.LogError("#@$!#!@#!@# Error load " + status);
        }
    }
    /// <summary>
    /// Reads the bottom-left part of the current render target into a 1024x700 texture. On an
    /// 800x600 screen, only an 800x600 region is read, and the rest keeps the texture's initial
    /// pixels. The caller owns the texture and must Destroy it, as SaveGame does.
    /// </summary>
    public static Texture2D getScreenshot()
    {
        Texture2D screenShot = new Texture2D(1024, 700);
        screenShot.ReadPixels(new Rect(0f, 0f, (float)Mathf.Min(Screen.width, 1024), (float)Mathf.Min(Screen.height, 700)), 0, 0);
        return screenShot;
    }


    #endregion

    #region achievements API

    /// <summary>
    /// Does nothing until achievements are loaded and the user is signed in, or when the type is
    /// absent from achievements. Below the threshold, the current value is passed as the increment
    /// steps. At or above it, the threshold is passed as steps and 100 percent progress is
    /// reported; HUNTER with 1200, for example, sends 1000 steps and then 100.
    /// </summary>
    public static void AchievementUpdate(AchievementType type, int currentValue)
    {
        if (!isAchievementsLoaded)
            return;
        if (!isLoggedIn)
            return;

        Achievement achievement = achievements.Find(a => a.Type == type);

        if (achievement == null)
            return;

        if (currentValue < achievement.Value)
        {
            PlayGamesPlatform.Instance.IncrementAchievement(achievement.Id, currentValue, ok => { });
        }
        else
        {
            PlayGamesPlatform.Instance.IncrementAchievement(achievement.Id, achievement.Value, ok => { });
            PlayGamesPlatform.Instance.ReportProgress(achievement.Id, 100.0, ok => { });
        }

    }
    #endregion

    #region leaderboards

    /// <summary>
    /// Submits only after the leaderboards flag and sign-in are both set; the report result is
    /// ignored.
    /// </summary>
    public static void LeaderboardHighscoreSubmit(int newValue)
    {
        if (!isLeaderboardsLoaded)
            return;
        if (!isLoggedIn)
            return;
        Social.ReportScore(newValue, LEADERBOARD_HIGHSCORE, action => { });
    }


    public static void LeaderboardKillsSubmit(int newValue)
    {
        if (!isLeaderboardsLoaded)
            return;
        if (!isLoggedIn)
            return;
        Social.ReportScore(newValue, LEADERBOARD_KILLS, action => { });
    }

    /// <summary>
    /// Init does nothing after its first run, so a signed-out user who reaches this later sees the
    /// board without a new sign-in attempt.
    /// </summary>
    public static void LeaderboardHighscoresShow()
    {
        if (!isLoggedIn)
            Init();
        PlayGamesPlatform.Instance.ShowLeaderboardUI(LEADERBOARD_HIGHSCORE);
    }

    public static void LeaderboardKillsShow()
    {
        if (!isLoggedIn)
            Init();
        PlayGamesPlatform.Instance.ShowLeaderboardUI(LEADERBOARD_KILLS);
    }


    /// <summary>
    /// Checks only the leaderboards flag, not isLoggedIn, before showing the list of all
    /// leaderboards.
    /// </summary>
    public static void LeaderboardUIShow()
    {
        if (!isLeaderboardsLoaded)
            return;
        Social.ShowLeaderboardUI();
    }

    /// <summary>
    /// Calls Init under the same conditions as the leaderboard Show methods.
    /// </summary>
    public static void AchievementsShow()
    {
        if (!isLoggedIn)
            Init();
        Social.ShowAchievementsUI();
    }

    #endregion

    public static void LeaderboardsReset()
    {
        if (!isLoggedIn)
            return;
    }

    public static void AchievementsReset()
    {
    }



    public static void CheckTimekiller(int i)
    {
        
    }

    public static void CheckDestroyer(int i)
    {

    }

    public static void CheckExplorer(int i)
    {
      
    }

}
