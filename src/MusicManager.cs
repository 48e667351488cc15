/*
 * Plays and stops the game's sounds and music through static calls to Audio.PlayAction and
 * AudioManager.instance. Looping or stoppable sounds keep the AudioAction handle they return in a
 * static field, so the matching Stop method can reach the same instance later. The hp, fuel and
 * time flags make the in-game warning loops start once, and only while MANGameManager.CurrentState
 * is Game. The two talk cooldown flags are cleared by a 3-second coroutine running on
 * AudioManager.instance. StopAllMusic and FinishStopMusic stop those coroutines, so they also
 * clear the cooldown flags themselves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MEC;
using CnControls;
using System;
using Lorvizo.Audio;
using Random = UnityEngine.Random;
using SCR.Debugging;

public class MusicManager:MonoBehaviour
{
    #region VARIABLES
    /// <summary>
    /// True while the timer loop started by SetNowTime is active. It is cleared by StopTimer,
    /// DisableAudioEfectToFinish, FinishStopMusic and StopAllMusic, which lets the next SetNowTime
    /// start the loop again.
    /// </summary>
    private static bool time;
    private static bool sGarage;
    private static bool sSaloon;
    private static bool sMap;
    private static bool sVideo;

    /// <summary>
    /// Set by SetNowHp and SetNowFuel. FinishStopMusic also reads them to decide whether hpAudio or
    /// fuelAudio was ever assigned and needs stopping.
    /// </summary>
    public static bool hp;
    public static bool fuel;
    public static bool fireCross;

    private static AudioAction fuelAudio;
    private static AudioAction hpAudio;
    private static AudioAction gameAudio; 
    private static AudioAction MarkerGarage;
    private static AudioAction MarkerSaloon; 
    private static AudioAction MarkerMap;
    private static AudioAction MarkerVideo;
    private static AudioAction MarkerPlayMap; 
    private static AudioAction timeAudio;
    private static AudioAction guiAudio;
    private static AudioAction crossFire;
    private static AudioAction SaloonNoise;

    private static AudioAction BriefingMusic;
    private static AudioAction GarageEffect;
    private static AudioAction ShopMusic;
    private static AudioAction transition;
    private static AudioAction bikeTalk;
    private static AudioAction kamikadzeTask;
    private static AudioAction bossTalk;
    private static AudioAction mapBackMusic;

    public static bool IsSaloon = false;

    public static bool isPause = false;

    /// <summary>
    /// Talk cooldowns. One is set when a bike or kamikaze line plays, and ChangeBikeInitSound
    /// clears it about 3 seconds later.
    /// </summary>
    static bool initSoundBikePlay = false;
    static bool initSoundKamikadzePlay = false;
    private static AudioAction CarMotorInGarage;
    private static AudioAction TickUpgrade;
    private static AudioAction DialText;
    private static AudioAction ChargesFinishStat;

    /// <summary>
    /// Action key passed to the string overload of PlayAction in OnBikeTalk.
    /// </summary>
    private const string TALKBIKE = "TalkBike";
    private static AudioAction backSaloon;
    private static AudioAction garageback;
    #endregion

    #region SOUND FX
    public static void SoundPreloader()
    {
        Audio.PlayAction(Audio.Action.SoundPreloader, true);
    }
    public static void SetButtonMusic()
    {
        Audio.PlayAction(Audio.Action.OnButtonClick, false);
    }
    public static void SetButtonBackMusic()
    {
        Audio.PlayAction(Audio.Action.OnButtonClickBack, false);
    }
    public static void SetStartMotor()
    {
        Audio.PlayAction(Audio.Action.OnStartMotor, false);
    }
    public static void MetalClickToCar()
    {
        Audio.PlayAction(Audio.Action.SoundClickToMetalCar, false);
    }

    public static void MotorNewLoopPasive()
    {
        Audio.PlayAction(Audio.Action.OnLoopMotor, true);
    }

    /// <summary>
    /// Starts only while the handle is null, so repeated calls do not stack motor sounds.
    /// StopGarageMotor nulls the handle, which allows a later restart.
    /// </summary>
    public static void MotorGarageCar()
    {
        if (CarMotorInGarage == null)
        {
            CarMotorInGarage = Audio.PlayAction(Audio.Action.SoundMotorGarage, true);
        }
    }


    public static void SoundRewardInSaloon()
    {
        Audio.PlayAction(Audio.Action.SoundRewardInSaloon, false);
    }

    public static void SoundRewardInBox()
    {
        Audio.PlayAction(Audio.Action.SoundRewardInBox, false);
    }

    /// <summary>
    /// Checks the action's own isPlaying rather than the stored handle. TickUpgrade is kept only so
    /// StopTimeUpgrade can stop it.
    /// </summary>
    public static void SoundTimeUpgrade()
    {
        if (!Audio.GetAction(Audio.Action.SoundTimeUpgrade).isPlaying)
        {
            TickUpgrade = Audio.PlayAction(Audio.Action.SoundTimeUpgrade, true);
        }
    }
    public static void StartGarageEffect()
    {
        try
        {
        }
        catch { }
    }

    public static void StopGarageEffect()
    {
      if(GarageEffect!=null)  GarageEffect.Stop();
        GarageEffect = null;
    }

    public static void StopTimeUpgrade()
    {
        if (TickUpgrade != null)  TickUpgrade.Stop();
        TickUpgrade = null;
    }
    public static void StopGarageMotor()
    {
        if (CarMotorInGarage != null) CarMotorInGarage.Stop();
        CarMotorInGarage =null;
    }
    /// <summary>
    /// The handle is cleared only by StopTextDial. After the dial sound ends on its own, further
    /// calls play nothing until StopTextDial has run.
    /// </summary>
    public static void TextSaloonDial()
    {
        if (DialText == null)
        {
            DialText = Audio.PlayAction(Audio.Action.SoundTextDial, false);
        }
    }

    public static void StopTextDial()
    {
        if (DialText != null) DialText.Stop();
        DialText = null;
    }

    public static void StartButtonMap()
    {
        Audio.PlayAction(Audio.Action.SoundStartButton, false);
    }

    public static void SetGameMusic()
    {
        gameAudio = Audio.PlayAction(Audio.Action.GameMusic, false);
    }
    public static void OnSaloonOpenDoor()
    {
        Audio.PlayAction(Audio.Action.OnSaloonEnter, false);
    }
    public static void OnGarageEnter()
    {
        Audio.PlayAction(Audio.Action.OnGarageEnter, false);
    }
    public static void SeIsClickButtonPlus(bool value)
    {
        if (value)
        {
            Audio.PlayAction(Audio.Action.OnBayClickPlus, false);
        }
        else
        {
            Audio.PlayAction(Audio.Action.OnBayClickMinus, false);

        }
    }
    public static void AddSoundCoins()
    {
        Audio.PlayAction(Audio.Action.SoundCoinsAdd, false);
    }

    public static void ClickBadBox()
    {
        Audio.PlayAction(Audio.Action.SoundBadBoxClick, false);
    }
    public static void SetWindowOpenShop()
    {
        Audio.PlayAction(Audio.Action.OnShopWindowOpen, false);
    }
    public static void ChestDown()
    {
        Audio.PlayAction(Audio.Action.OnSpawnBox, false);
    }
    public static void ChestShake()
    {
        Audio.PlayAction(Audio.Action.SoundShakeBox, false);
    }

    public static void SetNoiseSaloon()
    {
        SaloonNoise = Audio.PlayAction(Audio.Action.OnNoiseSaloon, true);
    }
    public static void BriefindSound()
    {
        Audio.PlayAction(Audio.Action.SoundBriefingMusic, false);

    }
    /// <summary>
    /// Stops the AudioManager background music as a whole, since no handle is kept for the briefing
    /// sound.
    /// </summary>
    public static void StopBriefing()
    {
        AudioManager.instance.StopBackgroundMusic();
    }

    /// <summary>
    /// Expects SetNoiseSaloon to have run first, because SaloonNoise is used without a null check.
    /// It also stops the saloon background music through SetStopSaloonMusic.
    /// </summary>
    public static void SetDisableSaloonNoise()
    {
        SaloonNoise.Stop();
        SetStopSaloonMusic();
    }

    /// <summary>
    /// StopAllMusic runs first, which also resets the warning flags and talk cooldowns. The
    /// interface music handle is kept for OnDisableFireCrossmenu.
    /// </summary>
    public static void SetInterfaceMusic()
    {
        StopAllMusic();
        guiAudio = Audio.PlayAction(Audio.Action.InterfaceMusic, true);
    }
    public static void SetStartUpgrade()
    {
        Audio.PlayAction(Audio.Action.OnStartUpgrade, false);
    }

    /// <summary>
    /// Returns the handle so the caller can stop or query the rocket sound.
    /// </summary>
    public static AudioAction RocketSound()
    {
      return Audio.PlayAction(Audio.Action.OnSoundRocketStart, false);
    }

    public static void AddBluePrintFinish()
    {
        Audio.PlayAction(Audio.Action.OnFinishBluePrint, false);

    }
    public static void PlayAudio(Audio.Action audio, float volumeSound = 1f, bool isBack = false)
    {
        Audio.PlayAction(audio, false);
    }

    public static void PlayAudio(string audio, float volumeSound, bool isBack = false)
    {
        Audio.PlayAction(audio, false);
    }
    #endregion

    #region AUDIO FX GAME

    public static void PlayChargesFinishStat()
    {
        Audio.PlayAction(Audio.Action.SoundChargesFinishStat, false);
    }

    public static void SetNowRocket()
    {
        Audio.PlayAction(Audio.Action.OnNowRocket, false);
    }
    /// <summary>
    /// Callers may invoke this repeatedly: the hp flag limits it to one loop until StopHp,
    /// FinishStopMusic or a stop-all clears the flag. Outside the Game state nothing plays and the
    /// flag stays false.
    /// </summary>
    public static void SetNowHp()
    {
        if (!hp && MANGameManager.CurrentState == MANGameManager.eStates.Game)
        {
            hpAudio = Audio.PlayAction(Audio.Action.OnNowHp, true);
            hp = true;
        }
    }

    public static void BoosterFuelSound()
    {
        Audio.PlayAction(Audio.Action.SoundBoosterFuel, false);
    }

    /// <summary>
    /// OnDeactiveMarkerMap stops the marker but keeps the handle. The isPlaying test here is what
    /// lets the marker start again.
    /// </summary>
    public static void SetPlayMarkerInMap()
    {
        if (MarkerPlayMap == null || !MarkerPlayMap.isPlaying)
        {
            MarkerPlayMap = Audio.PlayAction(Audio.Action.OnMarkerMap, true);
        }
       

    }
    public static void OnDeactiveMarkerMap()
    {
        if (MarkerPlayMap != null && MarkerPlayMap.isPlaying)
            MarkerPlayMap.Stop();
    }
    public static void OnFireCrossmenu()
    {
        crossFire = Audio.PlayAction(Audio.Action.OnFire, true);
    }
    /// <summary>
    /// The fire loop is stopped and forgotten only if it is still playing. guiAudio is stopped
    /// unconditionally, so SetInterfaceMusic must have run before this.
    /// </summary>
    public static void OnDisableFireCrossmenu()
    {
        if (crossFire != null && crossFire.isPlaying)
        {
            crossFire.Stop();
            crossFire = null;
        }
        guiAudio.Stop();
    }
    public static void CameraClick()
    {
        Audio.PlayAction(Audio.Action.SoundCamera, false);
    }
    public static void SetNowFuel()
    {
        if (!fuel && MANGameManager.CurrentState == MANGameManager.eStates.Game)
        {
            fuelAudio = Audio.PlayAction(Audio.Action.OnNowFuel, true);
            fuel = true;
        }
    }
    public static void SetNowTime()
    {
        if (!time && MANGameManager.CurrentState == MANGameManager.eStates.Game)
        {
            timeAudio = Audio.PlayAction(Audio.Action.OnTimer, true);
            
            time = true;
        }
    }
   /// <summary>
   /// The flag is reset only when a timer handle exists. If SetNowTime never played, the flag is
   /// already false.
   /// </summary>
   public static void StopTimer()
    {
        if (timeAudio != null)
        {
            time = false;
            timeAudio.Stop();
        }
    }

    /// <summary>
    /// Plays at a world position with radii 10 and 100. It shares initSoundBikePlay with
    /// OnBikeJump, so either call blocks both for the cooldown.
    /// </summary>
    public static void OnBikeTalk(Vector3 position)
    {
        if (initSoundBikePlay) return;
        initSoundBikePlay = true;
        Audio.PlayAction(TALKBIKE,position, 10, 100, false);
        Lorvizo.Audio.AudioManager.instance.StartCoroutine(ChangeBikeInitSound());
    }

    public static void OnBikeJump()
    {
        if (initSoundBikePlay) return;
        initSoundBikePlay = true;
        bikeTalk= Audio.PlayAction(Audio.Action.TalkJumpBike, false);
        Lorvizo.Audio.AudioManager.instance.StartCoroutine(ChangeBikeInitSound());
    }

    /// <summary>
    /// Adds the scaled Time.deltaTime once per frame until 3 seconds have passed, then clears the
    /// flag chosen by bike. At 60 fps that is about 180 frames, and the wait stalls while
    /// Time.timeScale is zero.
    /// </summary>
    private static IEnumerator ChangeBikeInitSound(bool bike = true)
    {
        float currentTime = 0;
        while (currentTime < 3)
        {
            currentTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        if (bike) initSoundBikePlay = false;
        else initSoundKamikadzePlay = false;

    }

    public static void OnTalkKamikadze()
    {
        // && binds tighter than ||, so the call is skipped if the previous kamikaze line is still
        // playing or the cooldown is active.
        if (kamikadzeTask != null && kamikadzeTask.isPlaying || initSoundKamikadzePlay) return;
        initSoundKamikadzePlay = true;
       kamikadzeTask= Audio.PlayAction(Audio.Action.TalkBike, false);
        Lorvizo.Audio.AudioManager.instance.StartCoroutine(ChangeBikeInitSound(false));
    }
    public static void OnTask()
    {
        Audio.PlayAction(Audio.Action.OnTask, false);
    }

    public static void SetFinishUpgrade()
    {
        Audio.PlayAction(Audio.Action.OnFinishUpgrade, false);
    }
    public static void SetOpenBox()
    {
        Audio.PlayAction(Audio.Action.OnOpenBox, false);
    }
    public static void SetFlyCard()
    {
        Audio.PlayAction(Audio.Action.OnTransitionWindow, false);
    }
    /// <summary>
    /// Plays the same action as SetFlyCard but will not start a second copy while one is still
    /// playing.
    /// </summary>
    public static void SetTransitionWindow()
    {
        if (transition == null || !transition.isPlaying)
            transition = Audio.PlayAction(Audio.Action.OnTransitionWindow, false);
    }
    #endregion



    #region MUSIC FX

    public static void SetShotGun(Audio.Action action, float soundVolume = 0)
    {
        // Audio.Action.None means the weapon has no sound, and it is skipped.
        if (action == Audio.Action.None) return;

        Audio.PlayAction(action, false);
    }

    /// <summary>
    /// Looks up the named action and plays only its first clip straight through
    /// AudioManager.instance.Play, bypassing PlayAction.
    /// </summary>
    public static void SetShotGun(string action, float soundVolume = 0)
    {
        if (string.IsNullOrEmpty(action)) return;

        AudioManager.instance.Play(Audio.GetAction(action).clips[0].clip, 1,false);
    }

    /// <summary>
    /// Positional variant with radii 10 and 500.
    /// </summary>
    public static void SetShotGun(string action, Vector3 position, float soundVolume = 0)
    {
        if (string.IsNullOrEmpty(action)) return;
        Audio.PlayAction(action, position, 10,500, false);
    }

    public static void SetShopMusic()
    {
        ShopMusic= Audio.PlayAction(Audio.Action.SoundShopInterface, false);
    }
    public static void StopShopMusic()
    {
        if (ShopMusic != null) ShopMusic.Stop();
        ShopMusic = null;
    }

    public static void SetMusicWinGame()
    {
        
        Audio.PlayAction(Audio.Action.SoundWinGame, false);
    }

    public static AudioAction OnPlayType(string type,Vector3 position,float minRadius,float maxRadius)
    {
        return Audio.PlayAction(type,position,minRadius,maxRadius,false);
    }

    public static void OnBayShop(int value = 0)
    {
        Audio.PlayAction(Audio.Action.OnBuyShop, false);
    }
    public static void OnOpenMap()
    {
        Audio.PlayAction(Audio.Action.OnMapEnter, false);
    }
    /// <summary>
    /// Returns the length of the first clip of the sound that SetChangeCar plays for the same
    /// index, so callers can wait for it. For example, cars = 2 gives the tank clip length. Any
    /// index outside 0–4 falls through to 1.5 seconds.
    /// </summary>
    public static float GetChangeCar(int cars)
    {
        switch (cars)
        {
            case 0: return Audio.GetAction(Audio.Action.OnChangeCarJeep).clips[0].clip.length;
            case 1: return Audio.GetAction(Audio.Action.OnChangeCarViper).clips[0].clip.length;
            case 2: return Audio.GetAction(Audio.Action.OnChangeCarTank).clips[0].clip.length;
            case 3: return Audio.GetAction(Audio.Action.OnChangeCarBaggy).clips[0].clip.length;
            case 4: return Audio.GetAction(Audio.Action.OnChangeCarTank).clips[0].clip.length;


        }
        return 1.5f;
    }

    /// <summary>
    /// Indices outside 0–4 play nothing.
    /// </summary>
    public static void SetChangeCar(int cars)
    {
        switch (cars)
        {
            case 0: Audio.PlayAction(Audio.Action.OnChangeCarJeep, false); break;
            case 1: Audio.PlayAction(Audio.Action.OnChangeCarViper, false); break;
            case 2: Audio.PlayAction(Audio.Action.OnChangeCarTank, false); break;
            case 3: Audio.PlayAction(Audio.Action.OnChangeCarBaggy, false); break;
            case 4: Audio.PlayAction(Audio.Action.OnChangeCarTank, false); break;
        }
    }
    public static void NitroSound(Vector3 position)
    {
        Audio.PlayAction(Audio.Action.NitroSound.StringValue(), position,10,50, false);
    }
    /// <summary>
    /// 0 to 3 select missile, armor, engine and fuel. Other values play nothing.
    /// </summary>
    public static void SetUpgrade(int upgrade)
    {
        switch (upgrade)
        {
            case 0: Audio.PlayAction(Audio.Action.OnUpgradeMissile, false); break;
            case 1: Audio.PlayAction(Audio.Action.OnUpgradeArmor, false); break;
            case 2: Audio.PlayAction(Audio.Action.OnUpgradeEngine, false); break;
            case 3: Audio.PlayAction(Audio.Action.OnUpgradeFuel, false); break;
        }
    }

    public static void SetSoundFinish(bool win)
    {
        if (win)
        {
            Audio.PlayAction(Audio.Action.OnFinishWin, false);
        }
        else
        {
            Audio.PlayAction(Audio.Action.OnFinishLose, false);
        }
    }

    /// <summary>
    /// Pairs with SetSoundFinish: it gives the length of the first clip of the same win or lose
    /// action.
    /// </summary>
    public static float LenghtFinishSound(bool win)
    {
        if (win)
        {
            return Audio.GetAction(Audio.Action.OnFinishWin).clips[0].clip.length;
        }
        else
        {
            return Audio.GetAction(Audio.Action.OnFinishLose).clips[0].clip.length;
        }

    }

    public static void SaloonMusicBack()
    {
        backSaloon=Audio.PlayAction(Audio.Action.SaloonMusic, false);
    }

    /// <summary>
    /// Stops only if the sound is playing. The handle is kept, so the next SaloonMusicBack call
    /// replaces it.
    /// </summary>
    public static void SetStopSaloonMusic()
    {
        if (backSaloon != null && backSaloon.isPlaying)
        {
            backSaloon.Stop();
        }
    }

    #endregion

    /// <summary>
    /// Stops all manager sounds and the background music and clears the warning flags. Unlike
    /// FinishStopMusic, it leaves the talk cooldowns and coroutines alone.
    /// </summary>
    public static void DisableAudioEfectToFinish()
    {
        AudioManager.instance.Stop();
        time = false;
        hp = false;
        fuel = false;
        AudioManager.instance.StopBackgroundMusic();
    }


    /// <summary>
    /// isPause mirrors the manager state for other code. Resume reverses both pauses.
    /// </summary>
    public static void Pause()
    {
        isPause = true;
        AudioManager.instance.Pause();
        AudioManager.instance.PauseBackgroundMusic();
    }

    public static void SoundFinishStat()
    {
        Audio.PlayAction(Audio.Action.SoundFinishTickSum, false);
    }

    public static float GetLenghtFinishSound()
    {
        return Audio.GetAction(Audio.Action.SoundFinishTickSum).clips[0].clip.length;

    }

    public static void Resume()
    {
        isPause = false;
        AudioManager.instance.Resume();
        AudioManager.instance.ResumeBackgroundMusic();
    }
    /// <summary>
    /// Mutes without touching the saved settings. SoundVolume restores the levels from
    /// ProgressCokies.progressGame.
    /// </summary>
    public static void SoundZero()
    {
        AudioManager.instance.soundVolume = 0f;
        AudioManager.instance.musicVolume = 0f;
    }
    public static void SoundVolume()
    {
        AudioManager.instance.soundVolume = ProgressCokies.progressGame.soundVolume;
        AudioManager.instance.musicVolume = ProgressCokies.progressGame.musicVolume;
    }

    public static void StopGui()
    {
        if (AudioManager.instance != null && AudioManager.instance.isBackgroundMusicPlaying)
        {
            AudioManager.instance.StopBackgroundMusic();
        }
    }

    /// <summary>
    /// The flag is cleared even without a handle, so the next SetNowFuel can start the warning
    /// again.
    /// </summary>
    public static void StopFuel()
    {
        if (fuelAudio != null)
        {
            fuelAudio.Stop();
        }
        fuel = false;
    }

    public static void StopHp()
    {
        if (hpAudio != null)
        {
            hpAudio.Stop();
        }
        hp = false;
    }

    /// <summary>
    /// Each call overwrites the handle, so StopMapBackMusic can reach only the most recent map
    /// music.
    /// </summary>
    public static void MapBackMusic()
    {
        mapBackMusic = Audio.PlayAction(Audio.Action.MapMusic, true);
    }

    public static void StopMapBackMusic()
    {
        if (mapBackMusic != null)
        {
            mapBackMusic.Stop();
        }
    }

    public static void GarageBackMusic()
    {
        garageback = Audio.PlayAction(Audio.Action.GarageMusic, false);
    }
    public static void StopBackGarage()
    {
        if (garageback != null) garageback.Stop();
    }
    public static void FinishStopMusic()
    {
        AudioManager.instance.StopBackgroundMusic();

        if (timeAudio!= null)
        {
            timeAudio.Stop();
        }
        time = false;

        // hp being true means SetNowHp assigned hpAudio. That is why the flag, not a null check,
        // guards the Stop call, and the same holds for fuel below.
        if (hp)
        {
            hpAudio.Stop();
        }
        hp = false;

        if (fuel)
        {
            fuelAudio.Stop();
           
        }
        fuel = false;

        AudioManager.instance.Stop();
        // Killing the manager's coroutines also kills any pending ChangeBikeInitSound. The
        // cooldown flags are therefore reset here, or they would stay set.
        AudioManager.instance.StopAllCoroutines();
        initSoundBikePlay = false;
        initSoundKamikadzePlay = false;
    }

    /// <summary>
    /// Resets the flags without stopping the stored handles one by one, and relies on
    /// AudioManager.instance.Stop and StopBackgroundMusic. As in FinishStopMusic, the cooldowns are
    /// reset because their coroutines are stopped.
    /// </summary>
    public static void StopAllMusic()
    {
        time = false;
        hp = false;
        fuel = false;

        AudioManager.instance.StopAllCoroutines();
        initSoundBikePlay = false;
        initSoundKamikadzePlay = false;
        AudioManager.instance.Stop();
        AudioManager.instance.StopBackgroundMusic();

    }
}
