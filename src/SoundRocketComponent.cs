/*
 * Starts the rocket sound on enable and stops that same returned action on disable.
 */
using UnityEngine;

public class SoundRocketComponent : MonoBehaviour
{
    AudioAction music;

    void OnEnable()
    {
        music = MusicManager.RocketSound();
    }

    void OnDisable()
    {
        music.Stop();
    }
}
