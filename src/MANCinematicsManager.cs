/*
 * Runs the intro cinematic as a level manager. The player car drives itself with revive disabled
 * and the HUD hidden, and the camera starts shifted back and eases onto the player. Music fades in
 * after a short delay. Skipping, or the player's death followed by the family-lost screen, both
 * end in NextStep, which logs the tutorial step and loads the garage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using static ProgressCokies;
using UnityEngine.SceneManagement;
using Lorvizo.Audio;

public class MANCinematicsManager : MANBaseManager 
{
    public float cameraShift = 15f;
    float TimeUpMusic = 1.5f;

    void Awake()
    {
        MANLevelBuilder.taskId = -1;

        Debug.Log("cinematic start");
        StartCoroutine(StartMusic());
    }

    /// <summary>
    /// Calls base with the default tutorial flag, then routes both player death and the skip button
    /// toward NextStep.
    /// </summary>
    protected override void SetManagers(bool tutorial = false)
    {
        base.SetManagers();
        LogicHUDController.Instance.DisableHud();
        _playerManager.playerControlls.onActorDead += OnDeadPlayer;
        _playerManager.SetUpStats(0, -1, 0, 0);
        MANInputBackManager.Instance.DestroyAll();
        _playerManager.disableRevive = true;
        LogicHUDController.Instance.SkipCinimatic(NextStep);
    }

    IEnumerator ShowSkipCinematic()
    {
        yield return new WaitForSeconds(2.5f);
        LogicHUDController.Instance.ActiveSkipCinematic = true;
    }

    /// <summary>
    /// Waits 1.5 s of scaled time, then fades music from 0 to the saved volume over 1.5 s of
    /// unscaled time.
    /// </summary>
    IEnumerator StartMusic()
    {
        yield return new WaitForSeconds(1.5f);
        AudioManager.instance.musicVolume = 0;
        float currentTime = 0;
        MusicManager.SetGameMusic();
        while (currentTime < TimeUpMusic)
        {
            currentTime += Time.unscaledDeltaTime;
            AudioManager.instance.musicVolume = Mathf.Lerp(0, progressGame.musicVolume, currentTime / TimeUpMusic);
            yield return new WaitForEndOfFrame();
        }
            
    }

    void OnDeadPlayer()
    {
        StartCoroutine(DeadTransition());
    }

    /// <summary>
    /// Music fades over 2 s of unscaled time alongside the 2 s scaled wait. Afterwards the music is
    /// stopped and the volume setting is put back to the saved level, so later scenes play at
    /// normal volume.
    /// </summary>
    IEnumerator DeadTransition()
    {
        StartCoroutine(DampingVolume());
        yield return new WaitForSeconds(2);
        LogicHUDController.Instance.ActiveSkipCinematic = false;
        MusicManager.StopAllMusic();
        AudioManager.instance.musicVolume = progressGame.musicVolume;
        
        LogicHUDController.Instance.SetFamilyLost(NextStep);
    }

    void NextStep()
    {
        GlobalGame.Instance.LogEvent("Tutorial", new Dictionary<string, object>
            {
                { "step_name", "Cinematics" },
            });
        MANGameManager.LoadScene(MANGameManager.eScenes.GarageScene, true, true);
    }

    /// <summary>
    /// Lerps from the starting volume to 0 across 2 s, so 0.8 becomes 0.4 at 1 s.
    /// </summary>
    IEnumerator DampingVolume()
    {
        float time = 0;
        var startvalue = AudioManager.instance.musicVolume;

        while (time < 2)
        {
            yield return null;
            time += Time.unscaledDeltaTime;
            AudioManager.instance.musicVolume = Mathf.Lerp(startvalue, 0, time / 2);
        }
    }

    protected override void OnStart()
    {
        base.OnStart();

        _started = true;
    }

    public override void CreatePlayerCar()
    {
        _player = (GameObject)Instantiate(Resources.Load(ConfigLoader.CarUpgrade.PatchTutorialCar));
        _player.transform.position = _startPoint.position;
        playerControlls = _player.GetComponent<CONPlayerControlls>();
        SetCameraAndPlayer();
    }

    protected override void SetCameraAndPlayer()
    {
        playerControlls.autoAccelerating = true;

        StartCoroutine(CamerDrag());
    }

    /// <summary>
    /// Declines every revive request, matching the disabled revive.
    /// </summary>
    protected override void OnReviveRequest()
    {
        _playerManager.ReviveDecide(false);

    }

    public override void GamePause()
    {
        base.GamePause();
        
    }

    /// <summary>
    /// The camera snaps with an offset of -cameraShift and lerps it back to 0 over 11 s; at the
    /// default 15 it reads -7.5 at 5.5 s. Then the skip button appears, and timeSmooth falls from
    /// 0.4 to 0 at 1/15 per second, about 6 s.
    /// </summary>
    IEnumerator CamerDrag()
    {
        _cameraControlls.timeSmooth = 0.4f;
        float begin = _cameraControlls.addDirection = -cameraShift;
        _cameraControlls.Target = _player.transform;
        _cameraControlls.SnapToPosition();
        playerControlls.autoAccelerating = true;
        float maxTime = 11f;

        float time = 0;
        var dist = _player.transform.position - _cameraControlls.transform.position;
        
        while (time < maxTime)
        {
            time += Time.deltaTime;
            _cameraControlls.addDirection = Mathf.Lerp(begin, 0, time / maxTime);
            yield return new WaitForEndOfFrame();
        }
        LogicHUDController.Instance.ActiveSkipCinematic = true;
        while (_cameraControlls.timeSmooth > 0)
        {
            _cameraControlls.timeSmooth = Mathf.Clamp01(_cameraControlls.timeSmooth - Time.deltaTime / 15f);
            yield return null;
        }
    }
}
