/*
 * Static entry point for game sound. It maps Action enum values or plain strings onto the public
 * AudioAction fields of the AudioActionManager asset through reflection, then invokes them. It
 * also forwards raw clip playback, background music, volume and pause or stop control to the
 * AudioManager singleton. The reflected field list is fetched once and cached in a static array,
 * so later lookups only scan that array. The first access to AudioManager.instance creates the
 * manager object.
 */
using System;
using Lorvizo.Audio;
using UnityEngine;


public static class Audio
{
	/// <summary>
	/// Cache of the manager's public instance fields; null until InitFields runs, which GetAction
	/// triggers on its first call.
	/// </summary>
	private static System.Reflection.FieldInfo[] fields;

    /// <summary>
    /// Named sound events. GetAction(Action) compares the StringValue of a member against
    /// AudioActionManager field names, so a member resolves to a sound only while a field with a
    /// matching name exists.
    /// </summary>
    public enum Action
    {
        None,
        InterfaceMusic = 1,
        GameMusic = 2,

        OnFallingRocks = 110,

        OnStartMotor = 121,
        OnLoopMotor = 122,
        OnStopMotor = 153,

        OnFinishWin = 123,
        OnFinishLose = 124,

        OnTask = 126,

        OnTimer = 127,

        OnTransitionWindow = 129,

        OnNowFuel = 130,
        OnNowRocket = 131,
        OnNowHp = 132,
        OnMashinegun = 134,
        OnShotGun = 135,
        OnAntiTank = 136,
        OnMinigun = 137,
        OnGranate = 138,
        OnCirculate = 139,
        OnRamMedHit = 141,
        OnRamHighthit = 142,
        OnSoundRocketStart = 151,
        OnSoundRocketBoom = 152,

        OnButtonClick = 180,
        OnRam = 182,
        OnOpenBox = 183,
        OnSpawnBox = 184,
        OnButtonClickBack = 185,

        OnStartUpgrade = 186,
        OnFinishUpgrade = 187,

        OnBoxCrash = 188,
        OnEnemyDie = 189,

        OnUpgradeMissile = 201,
        OnUpgradeArmor = 202,
        OnUpgradeEngine = 203,
        OnUpgradeFuel = 204,
        OnUpgradeTimer = 205,

        OnChangeCarJeep = 211,
        OnChangeCarViper = 212,
        OnChangeCarTank = 213,
        OnChangeCarBaggy = 214,

        OnAddBluePrint = 221,
        OnFinishBluePrint = 222,

        OnEating = 231,

        OnFire = 241,

        OnMarkerMap = 253,

        OnBuyShop = 260,
        OnBayClickPlus = 265,
        OnBayClickMinus = 266,
        OnShopWindowOpen = 271,
        OnShopWindowClose = 272,

        OnNoiseSaloon = 281,
        
        OnMapEnter = 291,
        OnGarageEnter = 292,
        OnSaloonEnter = 293,
        
        GarageMusic = 301,
        MapMusic = 302,
        SaloonMusic = 303,
        
        SoundCamera = 311,
        
        SoundCards = 321,
        
        SoundPreloader = 331,
        
        SoundBoosterFuel = 351,
        
        SoundRewardInSaloon = 361,

        SoundTimeUpgrade = 362,
        SoundTextDial = 363,

        SoundOpenBoxFinishWindow = 364,
        SoundChargesFinishStat = 365,

        SoundMotorGarage = 366,

        SoundWinGame = 367,
        SoundFinishTickSum = 368,

        SoundFamilyPortrate = 369,
        SoundStartButton = 370,

        SoundClickToMetalCar = 371,
        SoundCoinsAdd = 372,

        SoundBadBoxClick = 373,
        SoundShakeBox = 374,

        SoundBriefingMusic = 375,

        SoundGarageEffect = 376,

        SoundShopInterface = 377,

        SoundPistol = 378,
        SoundUzi = 379,

        SoundOnBaggi = 380,
        SoundOnMotuk = 381,
        OnSawSound = 382,
        
        TalkBike = 383,
        TalkJumpBike = 384,
        TalkBossMan1 = 386,
        TalkBossMan2 = 387,
        TalkBossWoman = 388,
        SoundRewardInBox = 389,
        
        NitroSound = 390,
    }

    public static void InitFields()
    {
        System.Reflection.BindingFlags bindingFlags = System.Reflection.BindingFlags.Public
                                                      | System.Reflection.BindingFlags.Instance;
        // Reflects over the runtime type of the loaded instance; calling this again replaces the
        // cached array.
        fields = AudioActionManager.Instance.GetType().GetFields(bindingFlags);
    }

    public static AudioAction PlayAction(Action action, bool loop = false)
    {
        // None is rejected before any reflection, so callers can pass it as a "no sound" value.
        if (action == Action.None)
            return null;
        // A null result (no matching field, or a field left unassigned) makes the call a no-op
        // that returns null.
        AudioAction aa = GetAction(action);
        if (aa != null)
        {
            // The loop flag is handed to AudioAction.InvokeAction, which decides per PlayType how
            // it combines with each clip's own loop setting.
            aa.InvokeAction(loop);
        }
        return aa;
    }

    public static AudioAction PlayAction(string action, bool loop = false)
    {
        // Only the empty string is rejected here; a null name reaches GetAction, matches no field
        // and likewise returns null.
        if (action == string.Empty)
            return null;
        AudioAction aa = GetAction(action);
        if (aa != null)
        {
            aa.InvokeAction(loop);
        }
        return aa;
    }
    
    
    public static AudioAction PlayAction(string action, Vector3 position, float minRadius, float radius, bool loop = false)
    {
        // Positional overload: the sound is placed at position and attenuated by distance between
        // minRadius and radius through AudioManager's 3D Play.
        if (string.IsNullOrEmpty(action))
            return null;
        var aa = GetAction(action);
        if (aa != null)
        {
            aa.InvokeAction(position, minRadius, radius, loop);
        }
        return aa;
    }

    public static AudioAction GetAction(Action action)
    {
        AudioAction aa = null;
        if (fields == null)
            InitFields();
        // The enum value is turned into a string and matched by exact, case-sensitive name against
        // the cached fields; the first match wins and the scan stops.
        string actionName = action.StringValue();
        foreach (var field in fields)
        {
            if (field.Name.Equals(actionName))
            {
                // The value is read from the current Instance on every call, so a field reassigned
                // at runtime is picked up; the "as" cast yields null for a value that is not an
                // AudioAction.
                aa = field.GetValue(AudioActionManager.Instance) as AudioAction;
                break;
            }
        }
        return aa;
    }

    public static AudioAction GetAction(string action)
    {
        AudioAction aa = null;
        if (fields == null)
            InitFields();
        // Same linear scan as the enum overload, but the caller's string must equal the field name
        // exactly, e.g. "OnButtonClick".
        foreach (var field in fields)
        {
            if (field.Name.Equals(action))
            {
                aa = field.GetValue(AudioActionManager.Instance) as AudioAction;
                break;
            }
        }
        return aa;
    }


    public static float soundVolume
    {
        get
        {
            // Returns 0 instead of throwing once the manager has been destroyed, because
            // AudioManager.instance is null from then on.
            return AudioManager.instance == null ? 0 : AudioManager.instance.soundVolume;
        }

        set
        {
            AudioManager.instance.soundVolume = value;
        }
    }

    public static bool pausedBackground
    {
        get
        {
            return AudioManager.instance.pausedBackground;
        }
    }

    public static bool paused
    {
        get
        {
            return AudioManager.instance.paused;
        }
    }

    public static bool soundEnabled
    {
        get
        {
            return AudioManager.instance.soundEnabled;
        }
        set
        {
            AudioManager.instance.soundEnabled = value;
        }
    }

    public static bool musicEnabled
    {
        get
        {
            return AudioManager.instance.musicEnabled;
        }
        set
        {
            AudioManager.instance.musicEnabled = value;
        }
    }

    public static bool isBackgroundMusicPlaying
    {
        get
        {
            return AudioManager.instance.isBackgroundMusicPlaying;
        }
    }

    public static AudioSource PlayClip(AudioClip clip)
    {
        return AudioManager.instance.Play(clip, AudioManager.instance.soundVolume, false);
    }

    public static AudioSource PlayClip(AudioClip clip, float volume)
    {
        return AudioManager.instance.Play(clip, volume, false);
    }

    public static AudioSource PlayClip(AudioClip clip, float volume, bool loop, bool async = false)
    {
        return AudioManager.instance.Play(clip, volume, loop);
    }

    public static AudioSource PlayClip(AudioClip clip, float volume, bool loop, Vector3 position, float minRadius, float radius)
    {
        return AudioManager.instance.Play(clip, volume, loop, minRadius, radius, position);
    }

    public static AudioSource PlayRandom(params AudioClip[] clips)
    {
        // Random.Range with int bounds excludes the upper bound, so with 3 clips the index is 0, 1
        // or 2; with an empty array Range returns 0 and the indexing throws.
        return PlayClip(clips[UnityEngine.Random.Range(0, clips.Length)]);
    }

    public static AudioSource PlayBackgroundMusic(AudioClip clip)
    {
        // Passes the current musicVolume as the clip volume, and PlayBackgroundMusic multiplies it
        // by musicVolume again, e.g. 0.5 ends up as 0.25 on the source.
        return AudioManager.instance.PlayBackgroundMusic(clip, AudioManager.instance.musicVolume);
    }

    public static AudioSource PlayBackgroundMusic(AudioClip clip, float volume, bool loop = true)
    {
        return AudioManager.instance.PlayBackgroundMusic(clip, volume, loop);
    }

    public static AudioSource PlayBackgroundMusicRandom(float volume, params AudioClip[] clips)
    {
        // Same index rule as PlayRandom; the chosen clip loops because PlayBackgroundMusic's
        // default loop value is used.
        return PlayBackgroundMusic(clips[UnityEngine.Random.Range(0, clips.Length)], volume);
    }

    public static void Pause()
    {
        // Pause and Resume act on pooled effect sources and registered custom sources, not on
        // background music, which has its own pause and resume below.
        AudioManager.instance.Pause();
    }

    public static void Resume()
    {
        AudioManager.instance.Resume();
    }

    public static void Stop()
    {
        // Recycles pooled effect sources but leaves background music and custom sources playing.
        AudioManager.instance.Stop();
    }

    public static void PauseBackgroundMusic()
    {
        AudioManager.instance.PauseBackgroundMusic();
    }

    public static void ResumeBackgroundMusic()
    {
        AudioManager.instance.ResumeBackgroundMusic();
    }

    public static void StopBackgroundMusic()
    {
        AudioManager.instance.StopBackgroundMusic();
    }

}
