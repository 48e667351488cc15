// Stand-in for Unity's player loop: messages (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable,
// OnDestroy), coroutines, Invoke, deferred Destroy and Time. RunFrames(n) is the one call that runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        sealed class InvokeEntry { public MonoBehaviour owner; public string name; public double at; public double repeat; }

        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly List<KeyValuePair<double, Object>> s_TimedDestroys = new List<KeyValuePair<double, Object>>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        static int s_Tick;

        // Per frame: Time advances, then what was destroyed or loaded since the last frame settles, then
        // Start, FixedUpdate (as many steps as the frame's scaled time holds), Update, Invokes and coroutines, LateUpdate,
        // end-of-frame coroutines, Destroy.
        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Time.Advance();
                s_Tick++;
                ProcessDestroys();
                SceneManager.ProcessOperations();
                RunStarts();
                // Fixed steps are run for all the scaled time the frame holds, with no upper
                // bound. Unity caps the time one frame may feed to FixedUpdate by
                // Time.maximumDeltaTime. For example, with timeScale 100 a frame here advances
                // 100/30 s, about 3.33 s, giving about 166 FixedUpdate steps of 0.02 s.
                while (Time.fixedDeltaTime > 0f && Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1e-6)
                {
                    Time.s_FixedTime += Time.fixedDeltaTime;
                    Time.s_InFixed = true;
                    try { Broadcast("FixedUpdate"); StepCoroutines(2); }
                    finally { Time.s_InFixed = false; }
                }
                RunStarts();
                Broadcast("Update");
                RunInvokes();
                StepCoroutines(0);
                Broadcast("LateUpdate");
                StepCoroutines(1);
                ProcessDestroys();
                s_Behaviours.RemoveAll(b => b.m_Destroyed);
                s_Coroutines.RemoveAll(c => c.m_Done);
            }
        }

        // Forgets every object without calling OnDestroy, and resets scenes, Time, Resources and PlayerPrefs.
        public static void Reset()
        {
            foreach (GameObject go in s_Objects) Forget(go);
            foreach (MonoBehaviour b in s_Behaviours) Forget(b.gameObject);
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_DestroyQueue.Clear();
            s_TimedDestroys.Clear();
            s_Tick = 0;
            SceneManager.Reset();
            Resources.Reset();
            Time.Reset();
            PlayerPrefs.Reset();
        }

        static void Forget(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (Component c in go.m_Components) c.m_Destroyed = true;
        }

        // Brings each component of go and its children to the state its activation asks for:
        // Awake once active, OnEnable/OnDisable as active-and-enabled changes, coroutines stopped on deactivation.
        internal static void Refresh(GameObject go)
        {
            bool active = go.activeInHierarchy;
            foreach (Component c in go.m_Components.ToArray())
                if (!c.m_Destroyed && c.m_GameObject == go) UpdateState(c, active);
            foreach (Transform child in go.transform.m_Children.ToArray()) Refresh(child.gameObject);
        }

        internal static void UpdateState(Component c, bool active)
        {
            var b = c as Behaviour;
            if (!active)
            {
                if (b != null && b.m_OnEnableCalled) { b.m_OnEnableCalled = false; Send(b, "OnDisable"); }
                var mb = c as MonoBehaviour;
                if (mb != null) foreach (Coroutine co in mb.m_Coroutines.ToArray()) Stop(co);
                return;
            }
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Send(c, "Awake");
                if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy) return;
            }
            if (b == null || b.m_Enabled == b.m_OnEnableCalled) return;
            b.m_OnEnableCalled = b.m_Enabled;
            Send(b, b.m_Enabled ? "OnEnable" : "OnDisable");
        }

        static void RunStarts()
        {
            bool started = true;
            while (started)
            {
                started = false;
                foreach (MonoBehaviour b in s_Behaviours.ToArray())
                {
                    if (b.m_Started || !b.m_OnEnableCalled || b.m_Destroyed) continue;
                    b.m_Started = started = true;
                    var routine = Send(b, "Start") as IEnumerator;
                    if (routine != null) b.StartCoroutine(routine);
                }
            }
        }

        static void Broadcast(string message)
        {
            // Behaviours are called in s_Behaviours list order, which NewComponent fills by
            // appending. Unity instead orders them by script execution order, such as
            // DefaultExecutionOrder, which is not consulted here.
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
                if (b.m_Started && b.m_OnEnableCalled && !b.m_Destroyed) Send(b, message);
        }

        // Message lookup: public or private instance methods named so (0 or 1 parameter), declared in the
        // object's class or its bases up to the engine's own base classes. Cached per type.
        static MethodInfo Method(Type type, string name)
        {
            Dictionary<string, MethodInfo> methods;
            if (!s_Methods.TryGetValue(type, out methods)) s_Methods[type] = methods = new Dictionary<string, MethodInfo>();
            MethodInfo found;
            if (methods.TryGetValue(name, out found)) return found;
            for (Type t = type; found == null && !IsCore(t); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == 0) { found = m; break; }
                    if (n == 1 && found == null) found = m;
                }
            methods[name] = found;
            return found;
        }

        internal static bool IsCore(Type t)
        {
            return t == null || t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(Component)
                || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform);
        }

        // An engine message (no argument); returns what the method returns.
        internal static object Send(object target, string name)
        {
            MethodInfo m = Method(target.GetType(), name);
            return m == null || m.GetParameters().Length != 0 ? null : Invoke(target, m, null);
        }

        internal static object Call(object target, string name, object arg)
        {
            MethodInfo m = Method(target.GetType(), name);
            return m == null ? null : Invoke(target, m, m.GetParameters().Length == 0 ? null : new[] { arg });
        }

        internal static bool Message(object target, string name, object arg)
        {
            MethodInfo m = Method(target.GetType(), name);
            if (m == null) return false;
            Invoke(target, m, m.GetParameters().Length == 0 ? null : new[] { arg });
            return true;
        }

        static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Routine = routine, m_Method = method };
            co.m_Stack.Push(routine);
            owner.m_Coroutines.Add(co);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void Stop(Coroutine co)
        {
            co.m_Done = true;
            co.m_Owner.m_Coroutines.Remove(co);
        }

        // Runs the coroutine to its next yield. A yielded IEnumerator (CustomYieldInstruction included) runs nested.
        static void Step(Coroutine co)
        {
            co.m_Tick = s_Tick;
            while (!co.m_Done)
            {
                if (co.m_Stack.Count == 0)
                {
                    Stop(co);
                    foreach (Coroutine waiter in s_Coroutines.ToArray())
                        if (!waiter.m_Done && waiter.m_Wait == co) Step(waiter);
                    return;
                }
                IEnumerator e = co.m_Stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Stop(co); return; }
                if (co.m_Done) return;
                if (!more) { co.m_Stack.Pop(); continue; }
                object y = e.Current;
                var inner = y as IEnumerator;
                if (inner != null) { co.m_Stack.Push(inner); continue; }
                co.m_Wait = y;
                co.m_Phase = y is WaitForEndOfFrame ? 1 : y is WaitForFixedUpdate ? 2 : 0;
                var seconds = y as WaitForSeconds;
                if (seconds != null) co.m_Until = Time.s_Time + seconds.m_Seconds;
                return;
            }
        }

        static void StepCoroutines(int phase)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done || co.m_Phase != phase || phase == 0 && co.m_Tick == s_Tick) continue;
                object w = co.m_Wait;
                if (w is WaitForSeconds && Time.s_Time + 1e-6 < co.m_Until) continue;
                if (w is Coroutine && !((Coroutine)w).m_Done) continue;
                if (w is AsyncOperation && !((AsyncOperation)w).isDone) continue;
                Step(co);
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string name, float time, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { owner = owner, name = name, at = Time.s_Time + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string name)
        {
            s_Invokes.RemoveAll(e => e.owner == owner && (name == null || e.name == name));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string name)
        {
            return s_Invokes.Exists(e => e.owner == owner && (name == null || e.name == name));
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(e) || Time.s_Time + 1e-6 < e.at) continue;
                if (e.repeat > 0) e.at += e.repeat;
                else s_Invokes.Remove(e);
                if (e.owner.m_Destroyed) { s_Invokes.Remove(e); continue; }
                // Message also calls a method that takes one parameter, passing null to it.
                // Unity's Invoke and InvokeRepeating call only methods without parameters and log
                // that the method couldn't be called otherwise.
                if (!Message(e.owner, e.name, null)) Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called.");
            }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t > 0f) s_TimedDestroys.Add(new KeyValuePair<double, Object>(Time.s_Time + t, obj));
            else if (!s_DestroyQueue.Contains(obj)) s_DestroyQueue.Add(obj);
        }

        static void ProcessDestroys()
        {
            foreach (KeyValuePair<double, Object> d in s_TimedDestroys.ToArray())
                if (d.Key <= Time.s_Time + 1e-6) { s_TimedDestroys.Remove(d); s_DestroyQueue.Add(d.Value); }
            while (s_DestroyQueue.Count > 0)
            {
                Object o = s_DestroyQueue[0];
                s_DestroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            var go = o as GameObject;
            var c = o as Component;
            if (go != null) { Disable(go); Kill(go); }
            else if (c is Transform) Debug.LogError("Can't destroy Transform component of '" + c.name + "'. Destroy the game object instead.");
            else if (c != null) { Close(c); c.m_GameObject.m_Components.Remove(c); }
            else
            {
                if (o is ScriptableObject) { Send(o, "OnDisable"); Send(o, "OnDestroy"); }
                o.m_Destroyed = true;
            }
        }

        static void Disable(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                var b = c as Behaviour;
                if (b != null && b.m_OnEnableCalled) { b.m_OnEnableCalled = false; Send(b, "OnDisable"); }
            }
            foreach (Transform child in go.transform.m_Children.ToArray()) Disable(child.gameObject);
        }

        static void Kill(GameObject go)
        {
            if (go.m_Destroyed) return;
            foreach (Component c in go.m_Components.ToArray()) Close(c);
            foreach (Transform child in go.transform.m_Children.ToArray()) Kill(child.gameObject);
            go.transform.Attach(null);
            go.m_Destroyed = true;
            s_Objects.Remove(go);
        }

        static void Close(Component c)
        {
            if (c.m_Destroyed) return;
            var b = c as Behaviour;
            if (b != null && b.m_OnEnableCalled) { b.m_OnEnableCalled = false; Send(b, "OnDisable"); }
            if (c.m_Awoken) Send(c, "OnDestroy");
            var mb = c as MonoBehaviour;
            if (mb != null) { foreach (Coroutine co in mb.m_Coroutines.ToArray()) Stop(co); CancelInvoke(mb, null); }
            c.m_Destroyed = true;
        }
    }

    public static class Time
    {
        /// <summary>
        /// Every frame counts as exactly 1/30 s of unscaled time, so deltaTime, unscaledDeltaTime,
        /// unscaledTime and realtimeSinceStartup follow the frame count rather than the wall clock
        /// as in Unity. WaitForSecondsRealtime therefore waits whole frames too: 0.1 s ends on the
        /// third frame after the yield.
        /// </summary>
        internal const float Frame = 1f / 30f;
        internal static double s_Time, s_Unscaled, s_FixedTime, s_LevelLoad;
        internal static bool s_InFixed;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        public static float deltaTime { get { return s_InFixed ? fixedDeltaTime : Frame * timeScale; } }
        public static float unscaledDeltaTime { get { return Frame; } }
        /// <summary>
        /// This is always the frame's scaled time. Unity returns fixedTime when Time.time is read
        /// inside FixedUpdate. Here FixedUpdate code sees the time of the frame being run, which
        /// can be ahead of the fixed step being simulated.
        /// </summary>
        public static float time { get { return (float)s_Time; } }
        public static float unscaledTime { get { return (float)s_Unscaled; } }
        public static float realtimeSinceStartup { get { return (float)s_Unscaled; } }
        public static float timeSinceLevelLoad { get { return (float)(s_Time - s_LevelLoad); } }

        internal static void Advance()
        {
            frameCount++;
            s_Unscaled += Frame;
            s_Time += Frame * timeScale;
        }

        internal static void Reset()
        {
            s_Time = s_Unscaled = s_FixedTime = s_LevelLoad = 0;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_Method;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal double m_Until;
        internal int m_Phase, m_Tick;
        internal bool m_Done;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_Until;
        public WaitForSecondsRealtime(float time) { m_Until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup + 1e-6f < m_Until; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Action m_Action;
        internal bool m_Sync;
        float m_Progress;
        bool m_Done;

        public bool isDone { get { return m_Done; } }
        public float progress { get { return m_Progress; } internal set { m_Progress = value; } }
        public bool allowSceneActivation { get; set; } = true;

        internal void Complete() { m_Done = true; m_Progress = 1f; }
    }
}
