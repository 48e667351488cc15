/*
 * Repeatedly plays one positional sound at the object's position. Each play waits a random time
 * between minTimeWait and maxTimeWait. Disabling the component stops only the latest play if it is
 * still running.
 */
using UnityEngine;
using System;
using SCR.Debugging;

public class PlayRandomSoundAffterTime : MonoBehaviour
{
    public Audio.Action TypeSound;
    public float minTimeWait;
    public float maxTimeWait;
    public float minRadius = 10;
    public float maxRadius = 500;

    float _currentWaitTime=0;
    AudioAction _action;
    string strAction;
    public void Awake()
    {
        _currentWaitTime = UnityEngine.Random.Range(minTimeWait, maxTimeWait);
        // The action key is converted once here rather than on every play.
        strAction = TypeSound.StringValue();
    }

    public void Update()
    {
        _currentWaitTime -= Time.deltaTime;
        if (_currentWaitTime <= 0)
        {
            // Picks the next wait before playing. Any time overshot below zero is dropped.
            _currentWaitTime = UnityEngine.Random.Range(minTimeWait, maxTimeWait);
           _action= MusicManager.OnPlayType(strAction, transform.position, minRadius,maxRadius);
        }
    }

    public void OnDisable()
    {
        if (_action != null)
        {
            if (_action.isPlaying)
            {
                _action.Stop();
            }
        }
    }
}
