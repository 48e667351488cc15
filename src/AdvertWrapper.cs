/*
 * Coordinates rewarded and interstitial ads for the game, trying the Unity Ads wrapper first and
 * the AdColony-backed AdMobWrapper as fallback, and enforces per-type reward quotas kept in
 * PlayerPrefs. A rewarded request passes CheckRewardVideo, stores its callbacks and shows a Unity
 * reward. If Unity has no reward, AdMob's ShowVideo is tried, and if AdMob has none either, the
 * flow ends in AddNotAvailable. An accepted reward goes through RewardAccept to MinusAd, which
 * lowers the counter, raises SetAdvert and saves. Interstitials are spaced by the minutes elapsed
 * since loadedAdvertisement, which every finished interstitial resets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Purchasing;

using UnityEngine;

public class AdvertWrapper : MonoBehaviour
{
    /// <summary>
    /// Booster availability comes from the nextFreeBooster time gate; every other value draws on a
    /// persisted counter.
    /// </summary>
    public enum eRewardVideoType
    {
        Revive,
        Chest,
        Reward,
        Booster,
        SkipBoss
    }

    /// <summary>
    /// Minimum number of minutes between interstitials, measured from loadedAdvertisement.
    /// </summary>
    private const float TICKSREQUEST = 6;
    /// <summary>
    /// Used as minutes in the timestamp adjustment of RewardAccept and AdwardOk, but as seconds in
    /// AdwardOk's realtime wait.
    /// </summary>
    private const float MINDELAYAFTERREWEARD = 3;

    /// <summary>
    /// UTC day of the last daily refresh, formatted yyyyMMdd; when the current UTC day differs,
    /// CheckRefresh calls Refresh.
    /// </summary>
    private string loadDate;
    //Fyber Keys

    private const string FYBERFINISHEDAD = "CLOSE_FINISHED";
    private const string FYBERADDABORTED = "CLOSE_ABORTED";

    //KEYs PlayerPref
    private const string KEYDATE = "deadParadiseRewardAdDate";
    private const string KEYLASTREVIVE = "deadParadiseReviveLastVideo";
    private const string KEYDATEFREEBOOSTER = "deadParadiseRewardAdBoosterDate";
    private const string KEYREVIVEAVAILABLE = "deadParadiseRewardAdRevive";
    private const string KEYCHESTAVAILABLE = "deadParadiseRewardAdChest";
    private const string KEYSKIPBOSSCAR = "deadParadiseSkipBossCar";
    private const string KEYREWARDAVAILABLE = "deadParadiseRewardAdRew";
    private const string INTERSTITIALSHOW = "deadParadiseInterstitialShow";
    private const string CHESTTIMENEXTAD = "deadParadiseResetChest";
    private const string BOSSCARTIMEREFRASH = "deadParadiseResetCar";
    private const string NEXTTIMEVIDEOREWARD = "deadParadiseNextResetReward";
    /// <summary>
    /// Quota granted by each refill for the counted reward types; COUNTSHOWFROMLEVEL is the
    /// won-level minimum that RequestInterstitialAd checks.
    /// </summary>
    private const int COUNTREVIVEAD = 2;
    private const int COUNTCHESTAD = 4;
    private const int COUNTREWARDAD = 2;
    private const int COUNTSKIPBOSS = 2;
    private const int COUNTSHOWFROMLEVEL = 3;

    /// <summary>
    /// Starts as an empty lambda, so MinusAd can invoke it with the new remaining count without a
    /// null check.
    /// </summary>
    public Action<eRewardVideoType, int> SetAdvert = (a, b) => { };

    /// <summary>
    /// Set in Init when the player has made any purchase; while true, every interstitial request is
    /// refused.
    /// </summary>
    public bool disableInterstitial;
    int countAvailableRevive;
    int countAvailableChest;
    int countAvailableReward;
    int countAvailableBoss;

    private int countAd;
    public DateTime nextFreeBooster;


    private DateTime reviveDate;

    private DateTime nextPackChestReward;
    private DateTime nextPackBossCar;
    private DateTime nextPackVideoReward;


    private float totalTicks;
    private float showedAds;

    /// <summary>
    /// Time of the last interstitial close; RequestInterstitialAd measures the gap from it, and
    /// reward handling may move it back.
    /// </summary>
    private DateTime loadedAdvertisement;
    private bool requestIsInProgress;

    /// <summary>
    /// Persisted flag that limits the sorry-guys window to the first finished interstitial.
    /// </summary>
    private bool interstitialShow;

    private string locationReward;


    private static bool CanPlayVideo;
    private static bool CanShowMoreApps;
    private bool pShowNoVideoWindow;

    private Action noVideo;

    private Action noInterstitial;

    private Action<bool> videoComplete;
    private Action InterstitialComplete;

    private GameObject loader;

    private Coroutine waitResponseCoroutine;
    private Coroutine waitRequestInProgress;
    private eRewardVideoType currentType;

    private GUIAdvertWindow advertWindow;

    private static AdvertWrapper _instance;

    /// <summary>
    /// Lazily builds a host object kept across scenes and instantiates the advert window prefab,
    /// hidden and also kept. It does not call Init, which must run before any show method.
    /// </summary>
    public static AdvertWrapper instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("AdverWrapper");
                _instance = go.AddComponent<AdvertWrapper>();
                GameObject advert = Instantiate(Resources.Load("Logic/LoadSorryGuys") as GameObject);
                _instance.advertWindow = advert.GetComponent<GUIAdvertWindow>();
                _instance.requestIsInProgress = false;
                DontDestroyOnLoad(go);
                DontDestroyOnLoad(advert.gameObject);
                advert.gameObject.SetActive(false);
            }

            return _instance;
        }
    }

    private AdMobWrapper _adMobWrapper;
    private UnityAdsWrapper _unityAdsWrapper;

    public bool ActiveWindowAdvert
    {
        get { return advertWindow != null && advertWindow.gameObject.activeSelf; }
    }

    /// <summary>
    /// Creates both ad wrappers first, then restores counters and timers from PlayerPrefs.
    /// </summary>
    public void Init()
    {
        InitUnityAds();
        InitAdMob();

        loadedAdvertisement = DateTime.UtcNow;

        disableInterstitial = ProgressCokies.progressGame.countBuys > 0;
        loadDate = PlayerPrefs.GetString(KEYDATE);
        if (PlayerPrefs.HasKey(INTERSTITIALSHOW))
        {
            interstitialShow = PlayerPrefs.GetInt(INTERSTITIALSHOW) == 1;
        }

        if (PlayerPrefs.HasKey(KEYDATEFREEBOOSTER))
        {
            nextFreeBooster = DateTime.Parse(PlayerPrefs.GetString(KEYDATEFREEBOOSTER));
        }
        else
        {
            nextFreeBooster = DateTime.UtcNow;
        }

        if (PlayerPrefs.HasKey(KEYLASTREVIVE))
        {
            reviveDate = DateTime.Parse(PlayerPrefs.GetString(KEYLASTREVIVE));
        }

        if (PlayerPrefs.HasKey(KEYSKIPBOSSCAR))
        {
            countAvailableBoss = PlayerPrefs.GetInt(KEYSKIPBOSSCAR);
        }

        if (PlayerPrefs.HasKey(CHESTTIMENEXTAD))
        {
            nextPackChestReward = DateTime.Parse(PlayerPrefs.GetString(CHESTTIMENEXTAD));
        }
        else
        {
            nextPackChestReward = DateTime.UtcNow;
        }

        if (PlayerPrefs.HasKey(NEXTTIMEVIDEOREWARD))
        {
            nextPackVideoReward = DateTime.Parse(PlayerPrefs.GetString(NEXTTIMEVIDEOREWARD));
        }
        else
        {
            nextPackVideoReward = DateTime.UtcNow;
        }

        if (PlayerPrefs.HasKey(BOSSCARTIMEREFRASH))
        {
            nextPackBossCar = DateTime.Parse(PlayerPrefs.GetString(BOSSCARTIMEREFRASH));
        }
        else
        {
            nextPackBossCar = DateTime.UtcNow;
        }

        // When an hour has passed since reviveDate, the revive count is refilled to COUNTREVIVEAD.
        // With no saved date, reviveDate stays DateTime.MinValue, so the refill happens.
        countAvailableRevive = PlayerPrefs.GetInt(KEYREVIVEAVAILABLE, COUNTREVIVEAD);


        if (!CheckRefreshRevive())
        {
            countAvailableRevive = PlayerPrefs.GetInt(KEYREVIVEAVAILABLE, COUNTREVIVEAD);
        }

        // On a new UTC day, Refresh resets all four counters, which overrides the boss count read
        // above; on the same day, the saved chest and reward counts are restored.
        if (!CheckRefresh())
        {
            countAvailableChest = PlayerPrefs.GetInt(KEYCHESTAVAILABLE, COUNTCHESTAD);
            countAvailableReward = PlayerPrefs.GetInt(KEYREWARDAVAILABLE, COUNTREWARDAD);
        }
    }

    private bool CheckRefreshRevive()
    {
        if ((DateTime.UtcNow - reviveDate).TotalHours >= 1)
        {
            countAvailableRevive = COUNTREVIVEAD;
            return true;
        }

        return false;
    }

    private bool CheckRefresh()
    {
        string date = string.Format("{0:yyyyMMdd}", DateTime.UtcNow);
        if (loadDate != date)
        {
            Refresh();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Chest, boss and reward packs refill only when their counter is exactly zero and the timer
    /// set by MinusAd has passed.
    /// </summary>
    private void RefreshChestAd()
    {
        if (countAvailableChest == 0 && nextPackChestReward <= DateTime.UtcNow)
        {
            countAvailableChest = COUNTCHESTAD;
        }
    }

    private void RefreshBossCarAd()
    {
        if (countAvailableBoss == 0 && nextPackBossCar <= DateTime.UtcNow)
        {
            countAvailableBoss = COUNTSKIPBOSS;
        }
    }

    public void RefreshRewardAds()
    {
        if (countAvailableReward == 0 && nextPackVideoReward <= DateTime.UtcNow)
        {
            countAvailableReward = COUNTREWARDAD;
        }

    }

    /*Interstitial*/
    private void FinishInterstitial()
    {
        // Restarting the interval here makes the TICKSREQUEST gap count from the close. AdMob's
        // fallback also lands here when no interstitial was cached, so the gap restarts even then.
        loadedAdvertisement = DateTime.UtcNow;
        InterstitialComplete?.Invoke();
        if (!interstitialShow)
        {
            advertWindow.Active = true;
            advertWindow.SetSorryGuys();
        }

        interstitialShow = true;
        Save();
    }

    /*Reward*/
    private void RewardAccept()
    {
        // The caller's callback runs before the quota is consumed and saved through MinusAd.
        videoComplete?.Invoke(true);
        MinusAd(currentType);
        if (currentType == eRewardVideoType.Revive)
        {
            reviveDate = DateTime.UtcNow;
        }

        // aaa is the number of minutes still to wait before the next interstitial. With 4 minutes
        // elapsed, aaa is 2, which is below 3, so loadedAdvertisement becomes now minus 3 and the
        // next interstitial is allowed 3 minutes later. With 1 minute elapsed, aaa is 5 and
        // nothing changes.
        float aaa = TICKSREQUEST - (float) (DateTime.UtcNow - loadedAdvertisement).TotalMinutes;
        if (aaa < MINDELAYAFTERREWEARD)
        {
            loadedAdvertisement = DateTime.UtcNow.AddMinutes(-MINDELAYAFTERREWEARD);
        }

        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("reward_id", locationReward);
            // Logs the location passed to SendRequestRewardVideoEvent as reward_id.
            GlobalGame.Instance.LogEvent("Reward_Video", param);
        }
    }

    private void RewardSkip()
    {
        videoComplete?.Invoke(false);
    }

    private void AddNotAvailable()
    {
        // Reached when AdMob has no reward cached after Unity Ads reported none; noVideo is the
        // callback stored by the last SendRequestRewardVideoEvent.
        VideoIsNotAvailable(noVideo);
    }

    private void InitUnityAds()
    {
        // Unity Ads is primary, and its missing-ad events forward to the AdMob wrapper. These
        // lambdas read _adMobWrapper only when they run, and the InitAdMob call that follows
        // assigns it.
        _unityAdsWrapper = gameObject.AddComponent<UnityAdsWrapper>();
        _unityAdsWrapper.Init();
        _unityAdsWrapper.InterstitialClosed += FinishInterstitial;
        _unityAdsWrapper.RewardAccepted += RewardAccept;
        _unityAdsWrapper.VideoSkip += RewardSkip;
        _unityAdsWrapper.RewardAdNotAvailable += () => { _adMobWrapper.ShowVideo(); };
        _unityAdsWrapper.AdNotAvailable += () => { _adMobWrapper.ShowInterstitial(); };
    }

    private void InitAdMob()
    {
        _adMobWrapper = gameObject.AddComponent<AdMobWrapper>();
        _adMobWrapper.InitAdMob();
        _adMobWrapper.InterstitialClosed += FinishInterstitial;
        _adMobWrapper.RewardSkip += RewardSkip;
        _adMobWrapper.RewardAccepted += RewardAccept;
        _adMobWrapper.AdNotAvailable += AddNotAvailable;
    }

    public void RequestFyber()
    {
    }

    public void ShowAdMobInterstitial()
    {
        _adMobWrapper.ShowInterstitial();
    }

    public void ShowInterstitial()
    {
        _unityAdsWrapper.ShowInterstitial();
        Debug.Log("New Request interstitial");
    }

    public void ShowRewardUnity()
    {
        _unityAdsWrapper.ShowReward();
    }

    public void ShowRewardAdMob()
    {
        _adMobWrapper.ShowVideo();
    }

    /// <summary>
    /// The quota is checked first. Callbacks and type are stored in fields, so a second request
    /// made before the first finishes replaces them.
    /// </summary>
    public void SendRequestRewardVideoEvent(eRewardVideoType type, Action<bool> videoComplete, Action videoNotExist, string location)
    {
        if (CheckRewardVideo(type))
        {
            locationReward = location;
            noVideo = videoNotExist;
            this.videoComplete = videoComplete;
            currentType = type;
            _unityAdsWrapper.ShowReward();
        }
        else
        {
            videoNotExist?.Invoke();
        }
    }

    private void NovideoRivive()
    {
        // Consumes a revive without a video and records the time, so the hourly refill counts from
        // now.
        reviveDate = DateTime.UtcNow;
        MinusAd(eRewardVideoType.Revive);
    }

    /// <summary>
    /// Shows the loading tint for 3 seconds of unscaled time, so it also runs while Time.timeScale
    /// is 0, then calls the callback and hides the tint.
    /// </summary>
    private IEnumerator AdwardNo(Action _novideo)
    {
        advertWindow.Active = true;
        advertWindow.SetLoadTint();
        float currentTime = 0;
        const float MAXTIME = 3;
        while (currentTime < MAXTIME)
        {
            currentTime += Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
        }

        _novideo?.Invoke();

        advertWindow.DisableTint();
    }

    /// <summary>
    /// Grants the reward without a video after a 3-second realtime wait, applying the same
    /// interstitial delay adjustment and quota use as RewardAccept.
    /// </summary>
    private IEnumerator AdwardOk(eRewardVideoType type, Action<bool> videoComplete)
    {
        float aaa = TICKSREQUEST - (float) (DateTime.UtcNow - loadedAdvertisement).TotalMinutes;
        if (aaa < MINDELAYAFTERREWEARD)
        {
            loadedAdvertisement = DateTime.UtcNow.AddMinutes(-MINDELAYAFTERREWEARD);
        }

        advertWindow.Active = true;
        advertWindow.SetLoadTint();
        yield return new WaitForSecondsRealtime(MINDELAYAFTERREWEARD);

        videoComplete?.Invoke(true);
        MinusAd(type);
        if (type == eRewardVideoType.Revive)
        {
            reviveDate = DateTime.UtcNow;
        }

        advertWindow.DisableTint();
    }

    private IEnumerator GetFyberAd()
    {
        yield return null;
    }

    public void AddBoosterMinutes()
    {
        var bonus = ConfigLoader.GameConfig.advertCds;
        // FindIndex takes the first advertCds entry whose countWon the player has reached, so list
        // order decides the result. With entries of 10 wins/60 min then 0 wins/30 min and 4 wins,
        // index 1 gives 30 minutes; no match also gives 30.
        int index = bonus.FindIndex(w => ProgressCokies.levels.CountWonLevels >= w.countWon);
        int min = index == -1 ? 30 : ConfigLoader.GameConfig.advertCds[index].cdMinutes;
        nextFreeBooster = DateTime.UtcNow.AddMinutes(min);
    }

    public IEnumerator WaitForAdvertResponse()
    {
        yield return null;
    }

    public bool GetNextAd(eRewardVideoType type)
    {
        return CountAvailableAd(type) > 0;
    }

    /// <summary>
    /// Returns true when a show was started, not when an ad played. It refuses when purchases
    /// disabled interstitials, when fewer than 5 levels are won, or when fewer than TICKSREQUEST
    /// minutes have passed since loadedAdvertisement.
    /// </summary>
    public bool RequestInterstitialAd(Action onVideoClosed = null, Action onVideoNotAvailable = null)
    {
        if (disableInterstitial || ProgressCokies.levels.CountWonLevels < 5)
        {
            return false;
        }

        if ((DateTime.UtcNow - loadedAdvertisement).TotalMinutes < TICKSREQUEST)
        {
            return false;
        }

        if (ProgressCokies.levels.CountWonLevels < COUNTSHOWFROMLEVEL)
        {
            return false;
        }

        noInterstitial = onVideoNotAvailable;
        // FinishInterstitial invokes InterstitialComplete.
        InterstitialComplete = onVideoClosed;
        ShowInterstitial();
        showedAds++;

        return true;
    }

    public void RefreshRevive()
    {
        countAvailableRevive = COUNTREVIVEAD;
    }

    /// <summary>
    /// Resets all counted quotas and the booster gate, and stamps today's UTC day so CheckRefresh
    /// does nothing until the date changes; it does not save.
    /// </summary>
    public void Refresh()
    {
        string date = string.Format("{0:yyyyMMdd}", DateTime.UtcNow);
        countAvailableChest = COUNTCHESTAD;
        countAvailableRevive = COUNTREVIVEAD;
        countAvailableReward = COUNTREWARDAD;
        countAvailableBoss = COUNTSKIPBOSS;

        loadDate = date;
        nextFreeBooster = DateTime.UtcNow;
    }
    public void RefrashBoosterVideo()
    {
        nextFreeBooster = DateTime.UtcNow;
    }

    /// <summary>
    /// Runs every refill check before counting, so the request itself is what refreshes expired
    /// quotas.
    /// </summary>
    public bool CheckRewardVideo(eRewardVideoType type)
    {
        CheckRefresh();
        CheckRefreshRevive();
        RefreshChestAd();
        RefreshBossCarAd();
        RefreshRewardAds();

        return CountAvailableAd(type) > 0;
    }

    /// <summary>
    /// When a counter reaches zero, the refill timer for chest, reward or boss is armed from config
    /// minutes; revive has no timer and relies on the hourly check. Booster changes nothing here,
    /// so SetAdvert receives 0.
    /// </summary>
    public void MinusAd(eRewardVideoType type)
    {
        int add = 0;

        switch (type)
        {
            case eRewardVideoType.Chest:
                --countAvailableChest;
                add = countAvailableChest;
                if (countAvailableChest == 0)
                {
                    nextPackChestReward = DateTime.UtcNow.AddMinutes(ConfigLoader.GameConfig.TimeResetPackChest);
                }

                break;
            case eRewardVideoType.Revive:
                --countAvailableRevive;
                add = countAvailableRevive;

                break;
            case eRewardVideoType.Reward:
                --countAvailableReward;
                add = countAvailableReward;
                if (countAvailableReward == 0)
                {
                    nextPackVideoReward = DateTime.UtcNow.AddMinutes(ConfigLoader.GameConfig.TimeResetNextReward);
                }

                break;
            case eRewardVideoType.SkipBoss:
                --countAvailableBoss;
                add = countAvailableBoss;
                if (countAvailableBoss == 0)
                {
                    nextPackBossCar = DateTime.UtcNow.AddMinutes(ConfigLoader.GameConfig.TimeResetPackBossCar);
                }

                break;
        }

        SetAdvert(type, add);

        Save();
    }

    private int CountAvailableAd(eRewardVideoType type)
    {
        switch (type)
        {
            case eRewardVideoType.Chest:
                return countAvailableChest;
            case eRewardVideoType.Revive:
                return countAvailableRevive;
            case eRewardVideoType.Reward:
                return countAvailableReward;
            case eRewardVideoType.SkipBoss:
                return countAvailableBoss;
            case eRewardVideoType.Booster:
                return nextFreeBooster <= DateTime.UtcNow ? 1 : 0;
        }

        return 0;
    }

    /// <summary>
    /// Dates are written with ToString and read back in Init with DateTime.Parse.
    /// </summary>
    private void Save()
    {
        PlayerPrefs.SetString(KEYDATE, loadDate);
        PlayerPrefs.SetString(KEYLASTREVIVE, reviveDate.ToString());
        PlayerPrefs.SetInt(KEYCHESTAVAILABLE, countAvailableChest);
        PlayerPrefs.SetInt(KEYREWARDAVAILABLE, countAvailableReward);
        PlayerPrefs.SetInt(KEYREVIVEAVAILABLE, countAvailableRevive);
        PlayerPrefs.SetString(KEYDATEFREEBOOSTER, nextFreeBooster.ToString());
        PlayerPrefs.SetInt(INTERSTITIALSHOW, interstitialShow == false ? 0 : 1);
        PlayerPrefs.SetInt(KEYSKIPBOSSCAR, countAvailableBoss);
        PlayerPrefs.SetString(CHESTTIMENEXTAD, nextPackChestReward.ToString());
        PlayerPrefs.SetString(BOSSCARTIMEREFRASH, nextPackBossCar.ToString());
        PlayerPrefs.SetString(NEXTTIMEVIDEOREWARD, nextPackVideoReward.ToString());
    }

    private void VideoIsNotAvailable(Action onNoVideo = null)
    {
        NoVideoAvailable.Show();
        onNoVideo?.Invoke();
    }

    /// <summary>
    /// A final save on quit, so that counters changed without MinusAd, such as by Refresh, are also
    /// stored.
    /// </summary>
    private void OnApplicationQuit()
    {
        Save();
    }
}
