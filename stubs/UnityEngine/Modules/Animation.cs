// Stand-in for Unity's animation: Animator and Animation keep their parameters and the state played; nothing is
// animated, a CrossFade is a transition that lasts until the next Play, and clip lengths are 0. AnimationCurve evaluates its keys linearly.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }

    public struct AnimatorStateInfo
    {
        readonly string m_Name;

        internal AnimatorStateInfo(string name) { m_Name = name; }

        public float length { get { return 0f; } }

        /// <summary>
        /// Only the plain state name given to Play matches here. Unity also accepts the
        /// layer-qualified path, such as "Base Layer.Run".
        /// </summary>
        public bool IsName(string name) { return m_Name != null && m_Name == name; }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get { return null; } }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();
        string m_State, m_Next;

        public float speed = 1f;
        public RuntimeAnimatorController runtimeAnimatorController;

        /// <summary>
        /// The layer and normalizedTime arguments are ignored here, and so is the duration in
        /// CrossFade. Unity uses them to pick the layer, the start point and the blend time.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { m_State = stateName; m_Next = null; }

        // Only the name is kept, so a state played by hash has no name to match.
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) { m_State = null; }

        public void CrossFade(string stateName, float normalizedTransitionDuration) { m_Next = stateName; }

        public void SetBool(string name, bool value) { m_Parameters[name] = value; }
        public bool GetBool(string name) { return Get<bool>(name); }
        public void SetFloat(string name, float value) { m_Parameters[name] = value; }
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetInteger(string name, int value) { m_Parameters[name] = value; }
        public int GetInteger(string name) { return Get<int>(name); }

        // Without a state machine nothing consumes a trigger: it stays set until reset.
        public void SetTrigger(string name) { m_Parameters[name] = true; }
        public void ResetTrigger(string name) { m_Parameters[name] = false; }

        T Get<T>(string name)
        {
            object v;
            return m_Parameters.TryGetValue(name, out v) && v is T ? (T)v : default(T);
        }

        // Unity returns an Animator to its default state when it is disabled or its object deactivated.
        void OnDisable() { m_State = m_Next = null; }

        public void Rebind()
        {
            m_Parameters.Clear();
            m_State = m_Next = null;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(m_State); }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(m_Next); }
        public bool IsInTransition(int layerIndex) { return m_Next != null; }
        /// <summary>
        /// This is always empty here, unlike Unity, which lists the clips of the current state.
        /// </summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) { return new AnimatorClipInfo[0]; }
    }

    public class AnimationClip : Object
    {
        public float length;
    }

    public class AnimationState
    {
        public string name;
        public float speed = 1f;
        public float time;
        public float length;
        internal bool playing;
    }

    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();

        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                // An unknown name creates a state here. In Unity the indexer gives null when the
                // component has no clip of that name. Because of this, Play below returns true for
                // any name.
                if (!m_States.TryGetValue(name, out s)) m_States[name] = s = new AnimationState { name = name };
                return s;
            }
        }

        public bool Play(string animation)
        {
            foreach (AnimationState s in m_States.Values) s.playing = false;
            this[animation].playing = true;
            return true;
        }

        public bool IsPlaying(string name) { AnimationState s; return m_States.TryGetValue(name, out s) && s.playing; }

        public void Stop() { foreach (AnimationState s in m_States.Values) { s.playing = false; s.time = 0f; } }

        public void Stop(string name)
        {
            AnimationState s = this[name];
            s.playing = false;
            s.time = 0f;
        }

        /// <summary>
        /// This does nothing, since no state has clips to sample.
        /// </summary>
        public void Sample() { }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Curve;

        public AnimationCurve() : this(new Keyframe[0]) { }
        public AnimationCurve(params Keyframe[] keys) { m_Curve = keys; }

        public Keyframe[] keys { get { return m_Curve; } set { m_Curve = value; } }

        // Linear between keys, held at the first and last key outside them.
        public float Evaluate(float time)
        {
            if (m_Curve == null || m_Curve.Length == 0) return 0f;
            Keyframe[] k = (Keyframe[])m_Curve.Clone();
            Array.Sort(k, (a, b) => a.time.CompareTo(b.time));
            if (time <= k[0].time) return k[0].value;
            for (int i = 1; i < k.Length; i++)
            {
                if (time <= k[i].time)
                {
                    float span = k[i].time - k[i - 1].time;
                    return span <= 0f ? k[i].value : Mathf.Lerp(k[i - 1].value, k[i].value, (time - k[i - 1].time) / span);
                }
            }
            return k[k.Length - 1].value;
        }
    }
}
