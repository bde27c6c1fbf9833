// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvents whose listeners run in the
// order they were added. A listener is removed by the same delegate (same target and method).
// Persistent listeners, the ones the editor joins (UnityEditor.Events.UnityEventTools), are serialized
// as a target object and a method name, so an instantiated copy calls the method on the copy's own
// object; they run before the listeners added at run time, which are never copied.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] private List<Delegate> listeners;

        protected List<Delegate> Listeners => listeners ??= new List<Delegate>();

        protected void Add(Delegate call) => Listeners.Add(call);

        protected void Remove(Delegate call)
        {
            int index = Listeners.FindIndex(l => l.Equals(call));
            if (index >= 0) Listeners.RemoveAt(index);
        }

        public void RemoveAllListeners() => Listeners.Clear();

        protected Delegate[] Snapshot() => Listeners.ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        internal void AddPersistentCall(Object target, string methodName) => m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName });

        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);

        public void Invoke()
        {
            foreach (var call in m_PersistentCalls.ToArray())
                if (call.target) call.target.GetType().GetMethod(call.methodName).Invoke(call.target, null);
            foreach (UnityAction call in Snapshot()) call();
        }

        [Serializable]
        private class PersistentCall
        {
            public Object target;
            public string methodName;
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Snapshot()) call(arg0);
        }
    }
}

namespace UnityEditor.Events
{
    /// <summary>The editor's joining of a UnityEvent to a method of a scene or prefab object.</summary>
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEngine.Events.UnityEvent unityEvent, UnityEngine.Events.UnityAction call)
            => unityEvent.AddPersistentCall((UnityEngine.Object)call.Target, call.Method.Name);
    }
}
