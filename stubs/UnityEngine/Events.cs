// Stand-in for Unity's engine (UnityEngine.Events): UnityAction delegates and UnityEvent listener lists; written from the game's callers.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Listeners added from code, in the order they were added. Kept outside the instance's fields,
        // so a copy of the event (Instantiate) starts without them, as in Unity.
        private static readonly ConditionalWeakTable<UnityEventBase, List<Delegate>> s_Listeners =
            new ConditionalWeakTable<UnityEventBase, List<Delegate>>();

        private List<Delegate> Listeners => s_Listeners.GetValue(this, _ => new List<Delegate>());

        protected void AddDelegate(Delegate d) { if (d != null) Listeners.Add(d); }

        // Copy first, so a listener may add or remove listeners while the event runs.
        protected Delegate[] Snapshot() => Listeners.ToArray();

        public void RemoveAllListeners() { Listeners.Clear(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddDelegate(call);

        public void Invoke()
        {
            foreach (Delegate d in Snapshot()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddDelegate(call);

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Snapshot()) ((UnityAction<T0>)d)(arg0);
        }
    }
}
