// Stand-in for Unity's engine (UnityEngine.Events): UnityAction delegates and UnityEvent listener lists, and the editor's UnityEventTools that the start's scene builders wire prefabs with; written from the game's callers.
using System;
using System.Collections.Generic;
using System.Reflection;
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

        // Listeners set in Unity's editor (UnityEventTools): serialized with their target, so an
        // Instantiate copy calls the method on the copy of its target.
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        [Serializable]
        private class PersistentCall
        {
            public Object target;
            public MethodInfo method;
        }

        internal void AddPersistent(Delegate call)
        {
            m_PersistentCalls.Add(new PersistentCall { target = (Object)call.Target, method = call.Method });
        }

        // Runs the persistent calls on live targets first, as Unity does (a method with no parameter
        // takes none of the event's arguments).
        protected void InvokePersistent(params object[] args)
        {
            foreach (PersistentCall p in m_PersistentCalls.ToArray())
                if (p.target != null)
                    p.method.Invoke(p.target, BindingFlags.DoNotWrapExceptions, null, p.method.GetParameters().Length == 0 ? null : args, null);
        }

        // Copy first, so a listener may add or remove listeners while the event runs.
        protected Delegate[] Snapshot() => Listeners.ToArray();

        protected void AddDelegate(Delegate d) { if (d != null) Listeners.Add(d); }

        public void RemoveAllListeners() { Listeners.Clear(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddDelegate(call);

        public void Invoke()
        {
            InvokePersistent();
            foreach (Delegate d in Snapshot()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddDelegate(call);

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (Delegate d in Snapshot()) ((UnityAction<T0>)d)(arg0);
        }
    }
}

namespace UnityEditor.Events
{
    // Unity's editor API that wires a listener into a scene or prefab (the start's builders stand in for the editor).
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEngine.Events.UnityEvent e, UnityEngine.Events.UnityAction call) => e.AddPersistent(call);

        public static void AddVoidPersistentListener(UnityEngine.Events.UnityEventBase e, UnityEngine.Events.UnityAction call) => e.AddPersistent(call);
    }
}
