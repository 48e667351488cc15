/*
 * Runs the tutorial level. Awake starts the music fade-in, which waits for musicBegin, and marks
 * the level started. SetManagers sets up an auto-accelerating player and starts two coroutines:
 * one scales time down while a tip is shown, and one pans the camera from the intro animation to
 * the player. After that the player's health is watched; dropping to MinHp, death or skipping the
 * cinematic leads through NextStep to the garage scene. Tips are shown by SetTutorial and marked
 * passed by CheckTutorial when the matching input message arrives through OnEventValue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MANTutorialManager : MANBaseManager
{
    public bool animationStartEnded;
    public bool musicBegin;
    public Animator animator;

    void Awake()
    {
        MANLevelBuilder.taskId = -1;
        StartCoroutine(StartMusic());
        OnStart();
    }

    
    public float cameraShift = 15f;
    /// <summary>
    /// The tutorial argument is ignored; the base is always called with true.
    /// </summary>
    protected override void SetManagers(bool tutorial = false)
    {
        base.SetManagers(true);
        _playerManager.playerControlls.onActorDead += new CONDamageActor.DeadActor(OnDeadPlayer);
        LogicHUDController.Instance.ShowChangeWeapon(false);
        MANInputBackManager.Instance.DestroyAll();
        _playerManager.disableRevive = true;
        _playerManager.playerControlls.infiniteFuel = true;
        LogicHUDController.Instance.ChangeControls(CarControllSwitch.ControllType.Joystick);
        // Skipping the cinematic goes straight to NextStep, which loads the garage.
        LogicHUDController.Instance.SkipCinimatic(NextStep);
        LogicHUDController.Instance.SetTutorialHUD();
        StartCoroutine(CheckSlowmotion());
        StartCoroutine(CheckForEndAnimation());
        LogicHUDController.Instance.SetCanvasAlpha(0);
    }

    IEnumerator ShowSkipCinematic()
    {
        yield return new WaitForSeconds(2.5f);
        LogicHUDController.Instance.ActiveSkipCinematic = true;
    }

    float TimeUpMusic = 1.5f;
    /// <summary>
    /// Waits for musicBegin, then raises music volume from 0 to the saved volume over TimeUpMusic
    /// unscaled seconds, so the fade runs even at time scale 0. With 1.5 s, after 0.75 s the volume
    /// is at half.
    /// </summary>
    IEnumerator StartMusic()
    {
        while (!musicBegin)
            yield return new WaitForEndOfFrame();

        Lorvizo.Audio.AudioManager.instance.musicVolume = 0f;
        float currentTime = 0f;
        MusicManager.SetGameMusic();
        while(currentTime < TimeUpMusic)
        {
            currentTime += Time.unscaledDeltaTime;
            Lorvizo.Audio.AudioManager.instance.musicVolume = Mathf.Lerp(0f, ProgressCokies.progressGame.musicVolume, currentTime / TimeUpMusic);
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator CheckSlowmotion()
    {
        float timeTutorialShow = 0f;
        while (true)
        {
            // With no tip shown the target is MAXTIMESCALE; for the first 2 s a tip is shown it is
            // 0.1, and after that 0.
            float needTimeScale = showTutorial ? timeTutorialShow > 2f ? 0f : 0.1f : MAXTIMESCALE;
            // Each frame closes a fraction, unscaled deltaTime times 2, of the gap; at 60 fps that
            // is about 3%, so the scale approaches the target gradually.
            TimeScale = Mathf.Lerp(TimeScale, needTimeScale, Time.unscaledDeltaTime * 2f);
            if (showTutorial) timeTutorialShow += Time.unscaledDeltaTime;
            else timeTutorialShow = 0f;
            // The lerp never reaches 0 exactly, so values below 0.005 snap to a full stop.
            if (TimeScale < 0.005f) TimeScale = 0f;
            
            yield return new WaitForEndOfFrame();
        }
    }

    void OnDeadPlayer()
    {
        StartCoroutine(DeadTransition());
    }

    /// <summary>
    /// The volume fade runs alongside the wait. WaitForSeconds uses scaled time, so the 2 s wait
    /// stretches while the game is slowed. The saved volume is restored after stopping the music so
    /// later music plays at normal level.
    /// </summary>
    IEnumerator DeadTransition()
    {
        StartCoroutine(DampingVolume());
        yield return new WaitForSeconds(2f);
        LogicHUDController.Instance.ActiveSkipCinematic = false;
        MusicManager.StopAllMusic();
        Lorvizo.Audio.AudioManager.instance.musicVolume = ProgressCokies.progressGame.musicVolume;
        LogicHUDController.Instance.SetFamilyLost(NextStep);
    }

    void NextStep()
    {
        GlobalGame.Instance.LogEvent("Tutorial", new Dictionary<string, object>() { { "step_name", "Cinematics" } });
        PreloaderGUI.Instance.timeTint = 800f;
        MANGameManager.LoadScene(MANGameManager.eScenes.GarageScene, true, true);
    }

    /// <summary>
    /// Fades music from its current volume to 0 over 2 unscaled seconds.
    /// </summary>
    IEnumerator DampingVolume()
    {
        float time = 0f;
        float startvalue = Lorvizo.Audio.AudioManager.instance.musicVolume;
        while(time < 2f)
        {
            yield return null;
            time += Time.unscaledDeltaTime;
            Lorvizo.Audio.AudioManager.instance.musicVolume = Mathf.Lerp(startvalue, 0f, time / 2f);
        }
    }

    /// <summary>
    /// While the intro animation runs, the camera's per-frame velocity is measured. When
    /// animationStartEnded is set, the animator is disabled so this code moves the camera. The
    /// camera keeps its last x speed, eased toward 15 while it is still behind the player's
    /// NeedPoint. The target is biased 2 units right, and the loop ends once the camera is more
    /// than 2 units past it on x. Only then does the camera follow the player and spawning start.
    /// </summary>
    IEnumerator CheckForEndAnimation()
    {
        Vector3 vel = Vector3.zero;
        Vector3 prevPosition = _cameraControlls.transform.position;
        while(!animationStartEnded)
        {
            prevPosition = _cameraControlls.transform.position;
            yield return new WaitForEndOfFrame();
            vel = (_cameraControlls.transform.position - prevPosition) / Time.deltaTime; 
        }
        if(animator)
            animator.enabled = false;
        Vector3 need = _cameraControlls.NeedPoint(playerControlls.transform.position);
        Vector3 dir = need - _cameraControlls.transform.position;
        
        while (dir.x > -2f)
        {
            _cameraControlls.transform.position += (dir + Vector3.right*2).normalized * vel.x * Time.deltaTime;
            if(dir.x > 0f)
                vel.x = Mathf.Lerp(vel.x, 15f, Time.deltaTime / 2f);
            yield return null;
            need = _cameraControlls.NeedPoint(playerControlls.transform.position);
            dir = need - _cameraControlls.transform.position;
            dir.z = 0f;
        }        
        // The player starts at half of MaxHealth with MinHp set to 500; CheckForHealth ends the
        // tutorial when health falls to MinHp.
        _playerManager.playerControlls.Health = _playerManager.playerControlls.MaxHealth * 0.5f;
        _playerManager.playerControlls.MinHp = 500f;
        StartCoroutine(CheckForHealth());
        _cameraControlls.Target = playerControlls.transform;
        _cameraControlls.timeSmooth = 0f;
        // This turns off the auto-acceleration switched on in SetCameraAndPlayer, giving throttle
        // back to the player.
        playerControlls.autoAccelerating = false;
        LogicHUDController.Instance.EnableSpawn();
    }

    IEnumerator CheckForHealth()
    {
        while (playerControlls.Health > playerControlls.MinHp)
            yield return null;

        // Enemy targets are cleared before the one-second real-time pause so nothing keeps firing
        // during the transition.
        _enemyManager.ClearTargets();
        yield return new WaitForSecondsRealtime(1f);
        StartCoroutine(DeadTransition());
    }

    /// <summary>
    /// Tips in passedTutorials are never shown again by SetTutorial.
    /// </summary>
    public List<ELLETECTutorial.eTypeTutorialTip> passedTutorials = new List<ELLETECTutorial.eTypeTutorialTip>();
    
    public ELLETECTutorial.eTypeTutorialTip currentTutorial;
    public int tutorialCharges;
    public bool wasSet;
    bool showTutorial;
    /// <summary>
    /// Changing to a different tip resets tutorialCharges, and wasSet is cleared so the next
    /// matching input counts. A tip that is already passed is recorded as current but hidden, which
    /// also stops the slowdown.
    /// </summary>
    public override void SetTutorial(ELLETECTutorial.eTypeTutorialTip tutorial, bool show)
    {
        LogicHUDController inst = LogicHUDController.Instance;
        if (!inst)
            return;

        if (currentTutorial != tutorial)
            tutorialCharges = 0;

        show = show && passedTutorials.IndexOf(tutorial) == -1;
        currentTutorial = tutorial;
        wasSet = false;
        showTutorial = show;
        inst.SetVisibleTuttorial(show, tutorial);
    }

    public override void CreatePlayerCar()
    {
        base.CreatePlayerCar();
        GameObject go = Resources.Load(ConfigLoader.CarUpgrade.PatchTutorialCar) as GameObject;
        _player = (GameObject)Instantiate(go);
        _player.transform.position = _startPoint.position;
        playerControlls = _player.GetComponent<CONPlayerControlls>();
        SetCameraAndPlayer();
    }

    public void CheckTutorial(ELLETECTutorial.eTypeTutorialTip tut)
    {        
        // Only the first matching input after SetTutorial counts, because wasSet blocks the rest.
        // The tip is marked passed, slowdown stops, two analytics events are logged and the tip is
        // hidden only when the count reaches exactly 1. Re-setting the same tip does not reset the
        // count, so a later match does nothing more.
        if (tut == currentTutorial && !wasSet)
        {
            tutorialCharges++;
            if (tutorialCharges == 1)
            {               
                passedTutorials.Add(tut);
                showTutorial = false;
                LogicHUDController hud = LogicHUDController.Instance;
                GlobalGame.Instance.LogEvent("Tutorial", new Dictionary<string, object>() { { "cinematic_", Helpers.ValueToInt(tut).ToString() } });
                Lorvizo.Analytics.AnalyticsManager.Log_Event("Tutorial", "cinematic_" + Helpers.ValueToInt(tut).ToString(), string.Empty);

                if (!hud)
                    return;
                hud.SetVisibleTuttorial(false, tut);
            }
            wasSet = true;
        }
    }

    public override void OnEventValue(string message)
    {
        base.OnEventValue(message);
        // Maps HUD input messages to tips, with "Turel" standing for ChangeWeapon; any other
        // message only reaches the base handler.
        switch(message)
        {
            case "Rocket":
                CheckTutorial(ELLETECTutorial.eTypeTutorialTip.Rocket);
                break;

            case "Turel":
                CheckTutorial(ELLETECTutorial.eTypeTutorialTip.ChangeWeapon);
                break;

            case "Gas":
                CheckTutorial(ELLETECTutorial.eTypeTutorialTip.Acceleration);
                break;

            case "Break":
                CheckTutorial(ELLETECTutorial.eTypeTutorialTip.BrakeSpeed);
                break;
        }
    } 

    protected override void OnStart()
    {
        // Only marks the level started; it is called directly from Awake.
        _started = true;        
    }

    protected override void SetCameraAndPlayer()
    {
        // This override only turns on auto-acceleration; the camera gets the player as its target
        // later, at the end of CheckForEndAnimation.
        playerControlls.autoAccelerating = true;
    }

    protected override void OnReviveRequest()
    {
        // Every revive request is declined.
        _playerManager.ReviveDecide(false);
    }

    public override void GamePause()
    {
        base.GamePause();
    }
}
