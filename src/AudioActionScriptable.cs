/*
 * Holds the sound configuration asset. AudioActionClip describes one clip with its loop flag and
 * base volume. AudioActionManager is a ScriptableObject whose public AudioAction fields each name
 * one sound event. Audio.GetAction reads these fields by reflection and matches them by name, so
 * the field names act as the keys for both the Audio.Action enum and string lookups. The asset is
 * loaded once from Resources and cached in a static field.
 */
using UnityEngine;

[System.Serializable]
public class AudioActionClip
{
    public AudioClip clip;
    public bool loop;
    [Range(0, 1)]
    public float volume = 1;
}

public class AudioActionManager : ScriptableObject
{
    /// <summary>
    /// Cached asset, filled on the first read of Instance.
    /// </summary>
    private static AudioActionManager p_instance;

    /// <summary>
    /// Each public field is looked up by its exact name, so renaming one makes lookups by the old
    /// name return null, and adding one makes it reachable under its name.
    /// </summary>
    public AudioAction InterfaceMusic;
    public AudioAction GameMusic;

    public AudioAction OnStartMotor;
    public AudioAction OnLoopMotor;
    public AudioAction OnStopMotor;

    public AudioAction OnFinishWin;
    public AudioAction OnFinishLose;

    public AudioAction OnTimer;
    public AudioAction OnTask;

    public AudioAction OnButtonClick;
    public AudioAction OnButtonClickBack;

    public AudioAction OnTransitionWindow;

    public AudioAction OnStartUpgrade;
    public AudioAction OnFinishUpgrade;

    public AudioAction OnNowFuel;
    public AudioAction OnNowRocket;
    public AudioAction OnNowHp;
    public AudioAction OnMashinegun;
    public AudioAction OnShotGun;
    public AudioAction OnAntiTank;
    public AudioAction OnMinigun;
    public AudioAction OnGranate;
    public AudioAction OnCirculate;
    public AudioAction OnRamMedHit;
    public AudioAction OnRamHighthit;
    public AudioAction OnSoundRocketStart;
    public AudioAction OnOpenBox;
    public AudioAction OnSpawnBox;
    public AudioAction OnBoxCrash;

    public AudioAction OnEnemyDie;

    public AudioAction OnUpgradeMissile;
    public AudioAction OnUpgradeArmor;
    public AudioAction OnUpgradeEngine;
    public AudioAction OnUpgradeFuel;
    public AudioAction OnUpgradeTimer;

    public AudioAction OnChangeCarJeep;
    public AudioAction OnChangeCarViper;
    public AudioAction OnChangeCarTank;
    public AudioAction OnChangeCarBaggy;

    public AudioAction OnAddBluePrint;
    public AudioAction OnFinishBluePrint;

    public AudioAction OnEating;

    public AudioAction OnFire;

    public AudioAction OnMarkerMap;

    public AudioAction OnBuyShop;
    public AudioAction OnBayClickPlus;
    public AudioAction OnBayClickMinus;
    public AudioAction OnShopWindowOpen;
    public AudioAction OnShopWindowClose;

    public AudioAction OnNoiseSaloon;

    public AudioAction OnMapEnter;
    public AudioAction OnGarageEnter;
    public AudioAction OnSaloonEnter;

    public AudioAction GarageMusic;
    public AudioAction MapMusic;
    public AudioAction SaloonMusic;

    public AudioAction SoundCamera;

    public AudioAction OnRam;

    public AudioAction SoundCards;

    public AudioAction SoundPreloader;

    public AudioAction SoundBoosterFuel;

    public AudioAction SoundRewardInSaloon;


    public AudioAction SoundTimeUpgrade;
    public AudioAction SoundTextDial;

    public AudioAction SoundOpenBoxFinishWindow;
    public AudioAction SoundChargesFinishStat;

    public AudioAction SoundMotorGarage;


    public AudioAction SoundWinGame;
    public AudioAction SoundFinishTickSum;

    public AudioAction SoundFamilyPortrate;
    public AudioAction SoundStartButton;

    public AudioAction SoundClickToMetalCar;
    public AudioAction SoundCoinsAdd;

    public AudioAction SoundBadBoxClick;
    public AudioAction SoundShakeBox;

    public AudioAction SoundBriefingMusic;

    public AudioAction SoundGarageEffect;

    public AudioAction SoundShopInterface;

    public AudioAction SoundPistol;
    public AudioAction SoundUzi;

    public AudioAction SoundOnBaggi;
    public AudioAction SoundOnMotuk;

    /// <summary>
    /// No Audio.Action member carries these names; the string overloads of Audio.PlayAction and
    /// GetAction reach them by name.
    /// </summary>
    public AudioAction OnMineExplosion;
    public AudioAction OnBossExplosion;
    public AudioAction OnBarrelExplosion;
    public AudioAction OnSawSound;


    public AudioAction TalkBike;
    public AudioAction TalkJumpBike;
    public AudioAction TalkBossMan1;
    public AudioAction TalkBossMan2;
    public AudioAction TalkBossWoman;

    
    public AudioAction SoundRewardInBox;

    public AudioAction NitroSound;
    

    public static AudioActionManager Instance
    {
        get
        {
            // Unity's overloaded null check also treats a destroyed asset as null, so the asset is
            // loaded again in that case.
            if (p_instance == null)
            {
                // Loads the asset from a Resources folder at Audio/AudioActionManager; the "as"
                // cast gives null if that path holds an object of another type.
                p_instance = Resources.Load("Audio/AudioActionManager") as AudioActionManager;

                if (p_instance == null)
                {
                    // Without the asset, a blank in-memory instance is created so Instance never
                    // returns null; it has no clips configured.
                    p_instance = ScriptableObject.CreateInstance<AudioActionManager>();
                }
            }
            return p_instance;
        }
    }
}
