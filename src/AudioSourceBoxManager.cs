/*
 * Scales an AudioSource by the global sound volume setting. Awake records the authored volume and
 * applies the scaled value, and Update reapplies it when the source no longer matches the last
 * expected value.
 */
using UnityEngine;

public class AudioSourceBoxManager : MonoBehaviour {

    private AudioSource _mainSource;
    private bool isActive;
    private float _startVol;
    private float _prevVol;

	// Use this for initialization
	void Awake () {
        _mainSource = GetComponent<AudioSource>();

        _startVol = _prevVol = _mainSource.volume;
        _mainSource.volume = _startVol * ProgressCokies.progressGame.soundVolume;

	}

	void Update () {
        // A setting change is picked up one frame late: this frame stores the new expected value,
        // and the next frame sees the mismatch and reapplies.
        if (_prevVol != _mainSource.volume)
        {
            _mainSource.volume = _startVol * ProgressCokies.progressGame.soundVolume;
        }
        _prevVol = ProgressCokies.progressGame.soundVolume * _startVol;
	}

}
