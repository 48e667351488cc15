/*
 * Plays _mainSound at volume 1 each time the object is enabled, passing onMusic through.
 */
using UnityEngine;

public class SoundOnEnableComponent : MonoBehaviour
{
    public Audio.Action _mainSound;

    public bool onMusic;

    void OnEnable()
    {
        MusicManager.PlayAudio(_mainSound, 1, onMusic);
    }
}
