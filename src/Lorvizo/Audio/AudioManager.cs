/*
 * Runs all sound playback on one persistent GameObject that creates itself on first access.
 * Effects draw an AudioSource from a pool: a stack of 50 pre-made disabled sources that grows on
 * demand. A drawn source plays and is tracked in allClips until Update sees it finished and pushes
 * it back. External sources registered through the AudioSourceObject callback are kept in
 * customClips, so they share the sound volume and pause state. Background music owns one pooled
 * source outside allClips and is scaled by musicVolume. Each tracked entry stores a base volume,
 * and its source volume is that base times the matching global volume.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Lorvizo.Audio
{

    public class AudioManager : MonoBehaviour
    {
        /// <summary>
        /// Value type pairing a source with its base volume; lists hold copies, and List.Remove
        /// finds an entry by comparing both fields.
        /// </summary>
        private struct AudioAction
        {
            public AudioSource source;
            public float volume;
        }

        public bool paused
        {
            get
            {
                return p_paused;
            }
            set
            {
                // Setting the flag also pauses or resumes every tracked effect; with sound
                // disabled, Pause and Resume return early and only the flag changes.
                p_paused = value;
                if (value)
                {
                    Pause();
                }
                else
                {
                    Resume();
                }
            }
        }

        public bool pausedBackground
        {
            get
            {
                return p_pausedBackground;
            }
            set
            {
                p_pausedBackground = value;
                if (value)
                {
                    PauseBackgroundMusic();
                }
                else
                {
                    ResumeBackgroundMusic();
                }
            }
        }

        public float soundVolume
        {
            get
            {
                return p_soundVolume;
            }
            set
            {
                p_soundVolume = value;
                // Rescales every tracked effect from its stored base volume, e.g. base 0.5 with a
                // new volume of 0.8 gives 0.4. The base itself is kept, so repeated changes do not
                // compound.
                List<AudioAction> actions = new List<AudioAction>(allClips);
                actions.AddRange(customClips);
                foreach (var action in actions)
                {
                    action.source.volume = action.volume * p_soundVolume;
                }
            }
        }
        public float musicVolume
        {
            get
            {
                return p_musicVolume;
            }
            set
            {
                p_musicVolume = value;
                // A null source here means no background track has been started yet, so there is
                // nothing to rescale.
                if (backgroundMusic.source != null)
                {
                    backgroundMusic.source.volume = p_musicVolume * backgroundMusic.volume;
                }
            }
        }

        public bool soundEnabled
        {
            get
            {
                return _enabledSound;
            }
            set
            {
                _enabledSound = value;
                if (!_enabledSound)
                {
                    // Disabling sound stops and recycles pooled effects; Play then returns null
                    // until sound is enabled again.
                    Stop();
                }
            }
        }

        public bool musicEnabled
        {
            get
            {
                return _enabledMusic;
            }
            set
            {
                _enabledMusic = value;
                if (!_enabledMusic)
                {
                    // Turning music off pauses rather than stops, so turning it back on resumes
                    // the same track.
                    PauseBackgroundMusic();
                }
                else
                {
                    ResumeBackgroundMusic();
                }
            }
        }

        public bool isBackgroundMusicPlaying
        {
            get
            {
                if (backgroundMusic.source == null)
                    return false;
                if (backgroundMusic.source.isPlaying)
                    return true;
                return false;
            }
        }

        private AudioAction backgroundMusic;
        private List<AudioAction> allClips = new List<AudioAction>();
        private List<AudioAction> customClips = new List<AudioAction>();
        private Stack<AudioAction> stack = new Stack<AudioAction>();
        private GameObject stackObj;

        private float p_soundVolume = 1;
        private float p_musicVolume = 1;
        private bool p_paused = false;
        private bool p_pausedBackground = false;

        private bool _enabledSound = true;
        private bool _enabledMusic = true;

        public void OnDestroy()
        {
            isDestroyed = true;
        }
        /// <summary>
        /// Static, so once the manager is destroyed the instance getter returns null for the rest
        /// of the run instead of building a new one.
        /// </summary>
        public static bool isDestroyed = false;

        private static AudioManager _instance;

        public static AudioManager instance
        {
            get
            {
                if (isDestroyed)
                    return null;
                if (_instance == null)
                {
                    var go = new GameObject("_audio controller");
                    _instance = go.AddComponent<AudioManager>();
                    // The registration callback is installed once, when the singleton is built.
                    AudioSourceObject.audioSourceAdded = AudioSourceAdded;
                    _instance.Create();
                }
                return _instance;
            }
        }
        
        /// <summary>
        /// Called by AudioSourceObject when a source registers or unregisters. The source's current
        /// volume becomes its base, so 0.8 with sound volume 0.5 is set to 0.4. Removal finds the
        /// entry by source reference and ignores sources that were never registered.
        /// </summary>
        public static void AudioSourceAdded(AudioSource audioSource, bool added)
        {
            if (added)
            {
                AudioAction aa = new AudioAction();
                aa.source = audioSource;
                aa.volume = audioSource.volume;
                aa.source.volume = audioSource.volume * instance.soundVolume;
                instance.customClips.Add(aa);
            }
            else
            {
                var index = instance.customClips.FindIndex((w) => w.source == audioSource);
                if(index != -1)
                    instance.customClips.RemoveAt(index);
            }
        }

        private void Create()
        {
            // Survives scene loads, which also keeps coroutines hosted here running; the added
            // AudioListener makes this object the point sounds are heard from.
            DontDestroyOnLoad(gameObject);
            gameObject.AddComponent<AudioListener>();

            stackObj = new GameObject("_sounds");
            stackObj.transform.SetParent(transform);
            // Pre-builds 50 disabled sources so early plays need no allocation; GetFreeSource adds
            // more when the stack runs dry.
            for (int i = 0; i < 50; i++)
            {
                GameObject sourceObj = new GameObject("AudioAction");
                sourceObj.transform.parent = stackObj.transform;
                AudioSource source = sourceObj.AddComponent<AudioSource>();
                source.playOnAwake = false;
                source.enabled = false;

                AudioAction action = new AudioAction();
                action.source = source;
                action.volume = 1;
                stack.Push(action);
            }
        }

        private void Update()
        {
            // Iterates a copy because entries are removed from allClips inside the loop.
            List<AudioAction> actions = new List<AudioAction>(allClips);
            foreach (var action in actions)
            {
                AudioSource source = action.source;
                try
                {
                    // A finished source has stopped with its time back at 0. A paused source keeps
                    // a nonzero time, so it stays tracked instead of being recycled.
                    if (!source.isPlaying && source.time == 0)
                    {
                        allClips.Remove(action);
                        // Disabled and with its clip removed before it goes back to the pool.
                        source.enabled = false;
                        source.clip = null;
                        stack.Push(action);
                    }
                }
                catch(Exception e)
                {
                    // Rethrows with the source's name added to the message.
                    throw new MissingReferenceException(source.name + "  " + e.Message);
                }
            }
        }

        private AudioAction GetFreeSource()
        {
            // An empty pool grows by one new source, which is pushed and then popped straight away
            // below.
            if (stack.Count == 0)
            {
                GameObject sourceObj = new GameObject("Audio Action");
                sourceObj.transform.parent = stackObj.transform;
                AudioSource source = sourceObj.AddComponent<AudioSource>();
                source.playOnAwake = false;

                AudioAction action = new AudioAction();
                action.source = source;
                action.volume = 1;
                stack.Push(action);
            }
            var act = stack.Pop();
            // A pooled source whose object was destroyed is replaced by a new AudioSource added
            // directly to the _sounds container.
            if (act.source == null)
            {
                act.source = stackObj.AddComponent<AudioSource>();
                act.source.playOnAwake = false;
                act.source.enabled = false;
            }
            return act;
        }

        public AudioSource Play(AudioClip clip, float volume, bool loop)
        {
            // Returns null when sound is disabled, so callers must accept a null source.
            if (!_enabledSound)
                return null;
            var audioAction = GetFreeSource();
            // Resets position and sets spatialBlend to 0, so a source last used for a positional
            // sound now plays fully 2D.
            audioAction.source.transform.localPosition = Vector3.zero;
            audioAction.source.spatialBlend = 0;
            audioAction.source.clip = clip;
            audioAction.volume = volume;
            audioAction.source.volume = volume * soundVolume;
            audioAction.source.loop = loop;
            audioAction.source.enabled = true;
            // Tracked before playing so pause, resume, stop and volume changes reach it; Update
            // recycles it once it ends.
            allClips.Add(audioAction);
            audioAction.source.Play();
            return audioAction.source;
        }

        public AudioSource Play(AudioClip clip, float volume, bool loop, float minRadius, float radius, Vector3 position)
        {
            if (!_enabledSound)
                return null;
            var audioAction = GetFreeSource();
            audioAction.source.transform.position = position;
            audioAction.source.minDistance = minRadius;
            audioAction.source.maxDistance = radius;
            // spatialBlend 1 makes the source fully 3D, attenuated by distance between minRadius
            // and radius from position.
            audioAction.source.spatialBlend = 1;
            audioAction.source.clip = clip;
            audioAction.volume = volume;
            audioAction.source.volume = volume * soundVolume;
            audioAction.source.loop = loop;
            audioAction.source.enabled = true;
            allClips.Add(audioAction);
            audioAction.source.Play();
            return audioAction.source;
        }

        public void Pause()
        {
            if (!_enabledSound)
                return;
            p_paused = true;
            List<AudioAction> actions = new List<AudioAction>(allClips);
            actions.AddRange(customClips);
            foreach (var action in actions)
            {
                action.source.Pause();
            }
        }

        public void Resume()
        {
            if (!_enabledSound)
                return;
            List<AudioAction> actions = new List<AudioAction>(allClips);
            actions.AddRange(customClips);
            foreach (var action in actions)
            {
                // Only sources whose own GameObject is active are unpaused.
                if (action.source.gameObject.activeSelf)
                    action.source.UnPause();
            }
            p_paused = false;
        }

        public void Stop()
        {
            // Affects pooled effects only; custom sources and background music keep playing. The
            // paused flag is cleared because no pooled effect remains to resume.
            List<AudioAction> actions = new List<AudioAction>(allClips);
            foreach (var action in actions)
            {
                action.source.Stop();
                action.source.enabled = false;
                action.source.clip = null;
                stack.Push(action);
                allClips.Remove(action);
            }
            p_paused = false;
        }

        public AudioSource PlayBackgroundMusic(AudioClip clip, float volume, bool loop = true)
        {
            if (backgroundMusic.source != null && backgroundMusic.source.clip != null && backgroundMusic.source.enabled)
            {
                // Asking for the track already loaded on the enabled music source returns that
                // source unchanged, compared by clip name. It neither restarts nor takes the new
                // volume or loop value.
                if (backgroundMusic.source.clip.name == clip.name)
                {
                    return backgroundMusic.source;
                }
                else
                {
                    StopBackgroundMusic();
                }
            }
            if (backgroundMusic.source == null)
            {
                // The background source is taken from the pool once and reused for every later
                // track; it is never pushed back.
                backgroundMusic = GetFreeSource();
            }
            backgroundMusic.source.clip = clip;
            backgroundMusic.volume = volume;
            backgroundMusic.source.volume = volume * musicVolume;
            backgroundMusic.source.loop = loop;
            backgroundMusic.source.enabled = true;
            // With music disabled the source is prepared but silent; ResumeBackgroundMusic starts
            // it once music is enabled again.
            if (_enabledMusic)
            {
                backgroundMusic.source.Play();
            }
            p_pausedBackground = false;
            return backgroundMusic.source;
        }

        public void PauseBackgroundMusic()
        {
            if (backgroundMusic.source == null)
                return;
            if (backgroundMusic.source.isPlaying)
                backgroundMusic.source.Pause();
            // The flag is set even when nothing was playing, e.g. for a track prepared while music
            // was disabled.
            p_pausedBackground = true;
        }

        public void ResumeBackgroundMusic()
        {
            // Resuming is refused while music is disabled, so the musicEnabled setter must turn
            // music on first.
            if (!_enabledMusic)
                return;
            if (backgroundMusic.source == null)
                return;
            if (!backgroundMusic.source.isPlaying)
                backgroundMusic.source.Play();
            p_pausedBackground = false;
        }

        public void StopBackgroundMusic()
        {
            if (backgroundMusic.source == null)
                return;
            backgroundMusic.source.Stop();
            // Disabled but kept in backgroundMusic, so the next PlayBackgroundMusic call reuses
            // this source.
            backgroundMusic.source.enabled = false;
            p_pausedBackground = false;
        }
    }
}
