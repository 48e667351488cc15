// Stand-in for UnityEngine.Events: UnityEvent keeps the listeners added by code and calls them on Invoke.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Kept outside the event's fields, so a copy made by Instantiate starts without the listeners added by code,
        // as in Unity.
        static readonly ConditionalWeakTable<UnityEventBase, List<Delegate>> s_Listeners = new ConditionalWeakTable<UnityEventBase, List<Delegate>>();

        List<Delegate> Calls { get { return s_Listeners.GetOrCreateValue(this); } }

        protected void Add(Delegate listener) { Calls.Add(listener); }
        protected void Remove(Delegate listener) { Calls.Remove(listener); }

        // A copy, so a listener may add or remove listeners while the event runs.
        protected Delegate[] Listeners { get { return Calls.ToArray(); } }

        public void RemoveAllListeners() { Calls.Clear(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }

        public void Invoke()
        {
            foreach (Delegate d in Listeners) ((UnityAction)d)();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Listeners) ((UnityAction<T0>)d)(arg0);
        }
    }
}
