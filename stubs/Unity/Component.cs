// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour. The engine's messages (Awake,
// OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy and the rest) are found by name on the
// script, private ones in base classes included, and are called in Unity's order. An exception in a
// message is logged and the loop goes on, as in the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        private GameObject owner;

        internal virtual void Attach(GameObject go) => owner = go;

        public GameObject gameObject => owner;

        public Transform transform => owner?.transform;

        public override string name
        {
            get => owner != null ? owner.name : base.name;
            set { if (owner != null) owner.name = value; else base.name = value; }
        }

        public string tag { get => owner.tag; set => owner.tag = value; }

        public T GetComponent<T>() => owner.GetComponent<T>();

        public T[] GetComponents<T>() => owner.GetComponents<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>(bool includeInactive = false) => owner.GetComponentInParent<T>(includeInactive);

        public T[] GetComponentsInParent<T>(bool includeInactive = false) => owner.GetComponentsInParent<T>(includeInactive);

        public bool CompareTag(string value) => tag == value;
    }

    public class Behaviour : Component
    {
        private bool enabledSelf = true;
        internal bool Awoken;
        internal bool EnabledCalled;

        public bool enabled
        {
            get => enabledSelf;
            set
            {
                if (enabledSelf == value) return;
                enabledSelf = value;
                if (gameObject == null || !gameObject.IsLive || !Awoken || !gameObject.activeInHierarchy) return;
                if (value) Enable();
                else Disable();
            }
        }

        public bool isActiveAndEnabled => enabledSelf && gameObject != null && gameObject.activeInHierarchy;

        /// <summary>Enabled on an active live object: the state in which the engine updates it.</summary>
        internal bool IsRunning => EnabledCalled && !IsDestroyed;

        internal void Wake()
        {
            if (IsDestroyed || !gameObject.IsLive) return;
            if (!Awoken)
            {
                Awoken = true;
                OnRegister();
                Invoke(LifecycleMethod.Awake);
                if (IsDestroyed || !gameObject.activeInHierarchy) return;
            }
            if (enabledSelf && !EnabledCalled) Enable();
        }

        internal void Sleep()
        {
            if (EnabledCalled) Disable();
            OnSleep();
        }

        private void Enable()
        {
            EnabledCalled = true;
            OnEnabled();
            Invoke(LifecycleMethod.OnEnable);
        }

        private void Disable()
        {
            EnabledCalled = false;
            Invoke(LifecycleMethod.OnDisable);
        }

        internal void Destroyed()
        {
            if (Awoken) Invoke(LifecycleMethod.OnDestroy);
            OnUnregister();
        }

        internal virtual void OnRegister() { }
        internal virtual void OnUnregister() { }
        internal virtual void OnSleep() { }
        /// <summary>Each time the component becomes enabled on an active live object: where sound and video play on awake.</summary>
        internal virtual void OnEnabled() { }

        internal void Invoke(LifecycleMethod message)
        {
            var method = LifecycleMethods.Find(GetType(), message);
            if (method == null) return;
            try
            {
                var result = method.Invoke(this, null);
                // This stub starts any message that returns an IEnumerator as a coroutine, Awake
                // included; Unity does so for Start but not for Awake.
                if (result is IEnumerator routine && this is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool Started;

        internal override void OnRegister() => Host.behaviours.Add(this);

        internal override void OnUnregister()
        {
            Host.behaviours.Remove(this);
            Coroutines.StopAll(this);
        }

        internal override void OnSleep()
        {
            // The engine stops an object's coroutines when the object is deactivated, not when the
            // script is disabled.
            if (!gameObject.activeInHierarchy) Coroutines.StopAll(this);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (gameObject == null || !gameObject.activeInHierarchy || IsDestroyed)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!", this);
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) Coroutines.Stop(routine);
        }

        public void StopAllCoroutines() => Coroutines.StopAll(this);
    }

    internal enum LifecycleMethod { Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit, OnPostRender }

    internal static class LifecycleMethods
    {
        private static readonly Dictionary<(Type, LifecycleMethod), MethodInfo> cache = new Dictionary<(Type, LifecycleMethod), MethodInfo>();

        public static MethodInfo Find(Type type, LifecycleMethod message)
        {
            if (cache.TryGetValue((type, message), out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
            {
                found = t.GetMethod(message.ToString(), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null) break;
            }
            return cache[(type, message)] = found;
        }
    }
}
