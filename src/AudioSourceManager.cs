/*
 * Scales an AudioSource by the global sound volume setting and ties playback to the game state.
 * Awake stops the source unless the game is in the Game state. Update pauses it whenever the state
 * is anything else and unpauses it once on returning. The volume is recorded and reapplied the
 * same way as in the box manager.
 */
using UnityEngine;

public class AudioSourceManager : MonoBehaviour {

    private AudioSource _mainSource;
    private bool isActive;
    private float _startVol;
    private float _prevVol;
    
	// Use this for initialization
	void Awake () {
        _mainSource = GetComponent<AudioSource>();
        if (MANGameManager.CurrentState != MANGameManager.eStates.Game)
            _mainSource.Stop();
        // The flag marks playback as active. If Awake ran outside Game, the first Update pauses
        // the source and clears the flag.
        isActive = true;

        _startVol = _prevVol = _mainSource.volume;
        _mainSource.volume = _startVol * ProgressCokies.progressGame.soundVolume;
    }

	void Update () {
        if (MANGameManager.CurrentState != MANGameManager.eStates.Game)
        {
            _mainSource.Pause();
            isActive = false;
            return;
        }
        // UnPause is called once per return to the Game state, not on every frame.
        if (isActive == false)
        {
            isActive = true;
            _mainSource.UnPause();
        }
        // Volume changes arrive one frame late, because _prevVol holds last frame's expected
        // value.
        if (_prevVol != _mainSource.volume)
        {
            _mainSource.volume = _startVol * ProgressCokies.progressGame.soundVolume;
        }
        _prevVol = ProgressCokies.progressGame.soundVolume * _startVol;
	}

}
