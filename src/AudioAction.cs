/*
 * Plays one configured sound event made of several clips. It either sends a clip to the music
 * channel or plays effects through Audio.PlayClip: in sequence, all at once, or one picked at
 * random. Each AudioSource it starts is recorded in sources. A sequential play keeps its running
 * coroutine in _coroutine on the AudioManager object, so Stop can halt both. Instances live inside
 * AudioActionManager and are shared by every caller that reads the same field.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Lorvizo.Audio;


[Serializable]
public class AudioAction
{
    public bool isBackground;
    private bool _loopSound;
    public PlayType playType;
    public List<AudioActionClip> clips = new List<AudioActionClip>();
    private List<AudioSource> sources = new List<AudioSource>();
    /// <summary>
    /// Enumerator of the running InTurn sequence, kept so Stop can pass the same object to
    /// StopCoroutine.
    /// </summary>
    private IEnumerator _coroutine;

    public enum PlayType
    {
        InTurn,
        AllInOnce,
        Random,
    }

    public AudioAction InvokeAction(bool loop = false)
    {
        _loopSound = loop;
        // Background actions hand one random clip to the music channel, which loops it regardless
        // of the loop argument or the clip's flag. Nothing is added to sources, so Stop and
        // isPlaying do not see it.
        if (isBackground)
        {
            AudioActionClip clip = clips[UnityEngine.Random.Range(0, clips.Count)];
            Audio.PlayBackgroundMusicRandom(clip.volume, clip.clip);
            return this;
        }
        switch (playType)
        {
            case PlayType.InTurn:
                PlayInTurn();
                break;

            case PlayType.AllInOnce:
                clips.ForEach((AudioActionClip aac) =>
                {
                    // AudioManager returns null while sound is disabled, so null entries can land
                    // in sources; Stop and isPlaying skip them.
                    sources.Add(Audio.PlayClip(aac.clip, aac.volume, aac.loop || _loopSound));
                });
                break;

            case PlayType.Random:
                AudioActionClip _clip = clips[UnityEngine.Random.Range(0, clips.Count)];
                sources.Add(Audio.PlayClip(_clip.clip, _clip.volume, _clip.loop || _loopSound));
                break;
        }
        return this;
    }

    public AudioAction InvokeAction(Vector3 position, float minRadius, float radius, bool loop = false)
    {
        _loopSound = loop;
        if (isBackground)
        {
            AudioActionClip clip = clips[UnityEngine.Random.Range(0, clips.Count)];
            Audio.PlayBackgroundMusicRandom(clip.volume, clip.clip);
            return this;
        }
        switch (playType)
        {
            case PlayType.InTurn:
                PlayInTurn(position, minRadius, radius);
                break;

            case PlayType.AllInOnce:
                clips.ForEach((AudioActionClip aac) =>
                {
                    sources.Add(Audio.PlayClip(aac.clip, aac.volume, aac.loop || _loopSound, position, minRadius, radius));
                });
                break;

            case PlayType.Random:
                AudioActionClip _clip = clips[UnityEngine.Random.Range(0, clips.Count)];
                sources.Add(Audio.PlayClip(_clip.clip, _clip.volume, _clip.loop || _loopSound, position, minRadius, radius));
                break;
        }
        return this;
    }

    public AudioAction StopAndPlay()
    {
        // Stops everything this action started before replaying, so the new play does not overlap
        // the old one; the replay always uses the non-positional overload.
        this.Stop();
        return InvokeAction();
    }

    public void Stop()
    {
        if ((_coroutine) != null)
        {
            AudioManager.instance.StopCoroutine(_coroutine);
            _coroutine = null;
        }
        foreach (AudioSource source in sources)
        {
            if(source != null) source.Stop();
        }
        sources.Clear();
    }

    private void PlayInTurn()
    {
        _coroutine = CoroutinePlay();
        // The coroutine is hosted on AudioManager.instance, whose object survives scene loads, so
        // the sequence keeps running across them.
        AudioManager.instance.StartCoroutine(_coroutine);
    }

    private void PlayInTurn(Vector3 position, float minRadius, float radius)
    {
        _coroutine = CoroutinePlay(position, minRadius, radius);
        AudioManager.instance.StartCoroutine(_coroutine);
    }

    private IEnumerator CoroutinePlay()
    {
        // A single clip plays once with the call's loop flag instead of its own, and the coroutine
        // ends at once without waiting.
        if (clips.Count == 1)
        {
            sources.Add(Audio.PlayClip(clips[0].clip, clips[0].volume, _loopSound));
        }
        else
        {
            List<AudioActionClip> playList = new List<AudioActionClip>();
            // Works on a copy, so removing finished entries leaves the configured clips list
            // untouched.
            playList.AddRange(clips.ToArray());
            while (playList.Count > 0)
            {
                var source = Audio.PlayClip(playList[0].clip, playList[0].volume, playList[0].loop);

                // A null source (sound disabled) skips that clip instead of waiting on it.
                if (source == null)
                {
                    playList.RemoveAt(0);
                    continue;
                }

                sources.Add(source);
                // Waits frame by frame until the clip ends, and keeps waiting while Audio.paused
                // is true even though a paused source reports not playing. A clip whose own loop
                // flag is set never ends, so the sequence stays on it.
                while (source.isPlaying || Audio.paused)
                {
                    yield return null;
                }
                playList.RemoveAt(0);
            }
            yield return null;
            // With looping on, a fresh coroutine starts and replaces _coroutine, so Stop still
            // finds the current one. Example: clips A and B, loop true: A plays, then B, then one
            // frame passes and A starts again.
            if (_loopSound)
                PlayInTurn();
        }
    }

    private IEnumerator CoroutinePlay(Vector3 position, float minRadius, float radius)
    {
        if (clips.Count == 1)
        {
            sources.Add(Audio.PlayClip(clips[0].clip, clips[0].volume, _loopSound, position, minRadius, radius));
        }
        else
        {
            List<AudioActionClip> playList = new List<AudioActionClip>();
            playList.AddRange(clips.ToArray());
            while (playList.Count > 0)
            {
                var source = Audio.PlayClip(playList[0].clip, playList[0].volume, playList[0].loop, position, minRadius, radius);

                if (source == null)
                {
                    playList.RemoveAt(0);
                    continue;
                }

                sources.Add(source);
                while (source.isPlaying || Audio.paused)
                {
                    yield return null;
                }
                playList.RemoveAt(0);
            }

            if (_loopSound)
                PlayInTurn(position, minRadius, radius);
        }
    }

    public AudioAction Clone()
    {
        // Each AudioActionClip is copied into a new object, so edits to the clone's clips leave
        // the original untouched. Sources, coroutine and loop state are not copied, so the clone
        // starts idle.
        AudioAction clone = new AudioAction();
        for (int i = 0; i < clips.Count; i++)
        {
            AudioActionClip clip = new AudioActionClip();
            clip.clip = clips[i].clip;
            clip.loop = clips[i].loop;
            clip.volume = clips[i].volume;
            clone.clips.Add(clip);
        }
        clone.isBackground = isBackground;
        clone.playType = playType;
        return clone;
    }

    public bool isPlaying
    {
        get
        {
            // True when any recorded source still plays; finished sources stay listed until Stop
            // clears them.
            return sources.Count > 0 && sources.FindIndex((w) => w != null && w.isPlaying) != -1;
        }
    }
}
