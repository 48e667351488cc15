/*
 * Gives the player vehicle an engine sound made of three AudioSources, for start, loop and stop,
 * built from Audio action clips and registered with AudioManager. They are registered when created
 * and unregistered on disable. Each frame the pitch follows the player's acceleration input and
 * the game's time scale. A switch into reverse or braking plays the stop clip, then the
 * start-to-loop sequence again.
 */
using System.Collections;
using UnityEngine;

using Lorvizo.Audio;

public class CONSoundPlayerController : MonoBehaviour
{
    /// <summary>
    /// These are SmoothDamp smoothing times: 1.2 s when easing the pitch down at zero or negative
    /// input, and 0.7 s when rising under acceleration.
    /// </summary>
    private const float SPEEDPITCHINGDOWN = 1.2f;
    private const float SPEEDPITCHINGUP = 0.7f;
    private const float PITCHPASSIVE = 0.5f;
    private const float PITCHBACK = 0.6f;

    public static bool pause = false;

    private CONPlayerControlls _playerControlls;
    private int _prevAcceleration;
    private AudioSource _start;
    private AudioSource _loop;
    private AudioSource _break;
    private float pitchSound;
    private float _pitchVelocity;
    private bool _paused = false;


    private void Awake()
    {
        _playerControlls = GetComponent<CONPlayerControlls>();
        Create();
    }

    /// <summary>
    /// Resets the pitch to 1 and plays the start clip followed by the loop.
    /// </summary>
    public void SetStart()
    {
        pitchSound = 1;
        StartCoroutine(StartGas());
    }

    private void Create()
    {
        AttachSound(Audio.Action.OnStartMotor, out _start, false);
        AttachSound(Audio.Action.OnLoopMotor, out _loop, true);
        AttachSound(Audio.Action.OnStopMotor, out _break, false);
    }

    void OnDisable()
    {
        if (!Application.isPlaying)
            return;

        AudioManager.AudioSourceAdded(_start, false);
        AudioManager.AudioSourceAdded(_loop, false);
        AudioManager.AudioSourceAdded(_break, false);
    }

    /// <summary>
    /// Takes the first clip of the action. The source starts disabled with playOnAwake set, so
    /// enabling it later is what starts playback.
    /// </summary>
    private void AttachSound(Audio.Action action, out AudioSource source, bool loop)
    {
        source = gameObject.AddComponent<AudioSource>();
        AudioAction audioAction = Audio.GetAction(action);
        source.clip = audioAction.clips[0].clip;
        source.volume = audioAction.clips[0].volume;
        source.loop = loop;
        source.enabled = false;
        source.playOnAwake = true;
        AudioManager.AudioSourceAdded(source, true);
    }

    private IEnumerator StartGas()
    {
        _start.enabled = true;
        _loop.enabled = _break.enabled = false;

        yield return new WaitForSeconds(_start.clip.length);

        _start.enabled = false;
        _loop.enabled = true;
    }

    private IEnumerator BreakGas()
    {
        // The stop clip plays only when the engine loop is pitched above 0.8. It uses the loop's
        // pitch, then restarts the engine sequence once it ends.
        if (_loop.pitch > 0.8f)
        {
            _break.pitch = _loop.pitch;
            _start.enabled = _loop.enabled = false;
            _break.enabled = true;

            yield return new WaitForSeconds(_break.clip.length);

            _break.enabled = false;

            StartCoroutine(StartGas());
        }
    }

    private void Update()
    {
        // When the game is paused through a zero time scale, pitch and state stay frozen.
        if (Time.timeScale == 0)
            return;
        int acceleration = _playerControlls.CurrentAcceleration;

        CheckPitch(acceleration);
        CheckState(acceleration);
    }

    private void CheckState(int acceleration)
    {
        // The stop sound triggers only on the frame the input changes to -1, not while it stays
        // there.
        if (_prevAcceleration != acceleration)
        {
            if (acceleration == -1)
            {
                StartCoroutine(BreakGas());
            }
        }

        _prevAcceleration = _playerControlls.CurrentAcceleration;
    }

    /// <summary>
    /// The target pitch factor is 1 when accelerating, 0.6 in reverse and 0.5 when idle. coof
    /// scales with time scale, from 0.1 at timeScale 0 to 1 at timeScale 1; at 0.5 it is 0.55. The
    /// smoothed value is multiplied by coof again, so a slowed game lowers pitch twice.
    /// </summary>
    private void CheckPitch(int acceleration)
    {
        float pitchPart = 1;
        if (acceleration < 0)
        {
            pitchPart = PITCHBACK;
        }
        else if (acceleration == 0)
        {
            pitchPart = PITCHPASSIVE;
        }

        float coof = 0.1f + Time.timeScale * 0.9f;
        pitchSound = Mathf.SmoothDamp(pitchSound, pitchPart * coof, ref _pitchVelocity, acceleration <= 0 ? SPEEDPITCHINGDOWN : SPEEDPITCHINGUP);

        _start.pitch = _loop.pitch = _break.pitch = pitchSound * coof;
    }
}
