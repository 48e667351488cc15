// Stand-in for Unity's audio: AudioSource, AudioClip, AudioListener. No sound is made; a source plays its clip for
// the clip's length in real time (or until stopped when looping).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }

    public class AudioSource : Behaviour
    {
        bool m_Playing, m_Paused;
        float m_StartTime, m_PausedAt;

        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public float spatialBlend;
        public float minDistance = 1f;
        public float maxDistance = 500f;

        public AudioClip lastOneShot { get; private set; }

        float Elapsed { get { return ((m_Paused ? m_PausedAt : Time.unscaledTime) - m_StartTime) * System.Math.Abs(pitch); } }

        public bool isPlaying
        {
            get { return m_Playing && !m_Paused && clip != null && (loop || Elapsed < clip.length); }
        }

        public float time
        {
            get { return m_Playing && clip != null ? (loop && clip.length > 0f ? Elapsed % clip.length : Mathf.Min(Elapsed, clip.length)) : 0f; }
            set { m_StartTime = (m_Paused ? m_PausedAt : Time.unscaledTime) - value / System.Math.Max(System.Math.Abs(pitch), 1e-6f); }
        }

        public void Play()
        {
            m_Playing = true;
            m_Paused = false;
            m_StartTime = Time.unscaledTime;
        }

        public void Stop() { m_Playing = m_Paused = false; }

        public void Pause()
        {
            if (!m_Playing || m_Paused) return;
            m_Paused = true;
            m_PausedAt = Time.unscaledTime;
        }

        public void UnPause()
        {
            if (!m_Paused) return;
            m_StartTime += Time.unscaledTime - m_PausedAt;
            m_Paused = false;
        }

        /// <summary>
        /// This only records the clip and ignores volumeScale. Nothing is timed for the one-shot,
        /// so isPlaying and time are unaffected.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { lastOneShot = clip; }
    }
}
