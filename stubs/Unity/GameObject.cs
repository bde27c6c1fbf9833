// Stand-in for UnityEngine.GameObject: a named object in a hierarchy holding components. Adding a
// component to an active live object wakes it (Awake, OnEnable); activation and deactivation run
// OnEnable and OnDisable down the hierarchy, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> ComponentList = new List<Component>();
        private bool active = true;
        internal SceneRecord SceneRecord;
        internal bool IsAsset { get; private set; }

        public Transform transform { get; private set; }
        /// <summary>
        /// Any value is kept here; Unity accepts only layers 0 to 31 and logs an error for others.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here, while Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false, components) { }

        internal GameObject(string name, bool asset, params Type[] components)
        {
            this.name = name;
            IsAsset = asset;
            bool rect = components != null && components.Any(t => typeof(RectTransform).IsAssignableFrom(t));
            transform = rect ? new RectTransform() : new Transform();
            transform.Attach(this);
            ComponentList.Add(transform);
            if (!asset)
            {
                SceneRecord = SceneManager.RecordForNewObjects;
                Host.Register(this);
            }
            if (components != null)
                foreach (var type in components)
                    if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
        }

        public GameObject gameObject => this;

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal bool IsLive => !IsAsset && !IsDestroyed;

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool wasActive = activeInHierarchy;
            active = value;
            bool isActive = activeInHierarchy;
            if (wasActive == isActive || !IsLive || Host.Building) return;
            if (isActive) WakeHierarchy();
            else SleepHierarchy();
        }

        /// <summary>Awake and OnEnable on the components of this object and of its active children.</summary>
        internal void WakeHierarchy()
        {
            if (!activeInHierarchy) return;
            WakeOwnComponents();
            foreach (var child in transform.Children.ToArray())
                if (child.gameObject.activeSelf) child.gameObject.WakeHierarchy();
        }

        internal void WakeOwnComponents()
        {
            foreach (var c in ComponentList.ToArray())
                if (c is Behaviour b && activeInHierarchy) b.Wake();
        }

        internal void SleepHierarchy()
        {
            foreach (var c in ComponentList.ToArray())
                if (c is Behaviour b) b.Sleep();
            foreach (var child in transform.Children.ToArray())
                if (child.gameObject.activeSelf) child.gameObject.SleepHierarchy();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var needed in new[] { require.m_Type0, require.m_Type1 })
                    if (needed != null && GetComponent(needed) == null && !needed.IsAbstract) AddComponent(needed);
            if (typeof(RectTransform).IsAssignableFrom(type))
            {
                UseRectTransform();
                return transform;
            }
            if (typeof(EventSystems.UIBehaviour).IsAssignableFrom(type)) UseRectTransform();
            var component = (Component)Activator.CreateInstance(type, true);
            component.Attach(this);
            Serialization.FillDefaults(component);
            ComponentList.Add(component);
            if (component is Behaviour b && IsLive && !Host.Building && activeInHierarchy) b.Wake();
            return component;
        }

        /// <summary>UI objects carry a RectTransform in place of the plain Transform.</summary>
        internal void UseRectTransform()
        {
            if (transform is RectTransform) return;
            var old = transform;
            var rect = new RectTransform();
            rect.Attach(this);
            rect.CopyFrom(old);
            ComponentList[ComponentList.IndexOf(old)] = rect;
            transform = rect;
        }

        internal void AddClonedComponent(Component component)
        {
            if (component is Transform t)
            {
                ComponentList[ComponentList.IndexOf(transform)] = t;
                transform = t;
            }
            else ComponentList.Add(component);
            component.Attach(this);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (var c in ComponentList)
                if (type.IsInstanceOfType(c) && !c.IsDestroyed) return c;
            return null;
        }

        public T[] GetComponents<T>() => ComponentList.Where(c => !c.IsDestroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
            => InChildren(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();

        public T GetComponentInParent<T>(bool includeInactive = false) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) found.AddRange(t.gameObject.GetComponents<T>());
            return found.ToArray();
        }

        /// <summary>This object and its descendants, depth first, skipping inactive ones unless asked.</summary>
        internal IEnumerable<GameObject> InChildren(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in transform.Children.ToArray())
                foreach (var g in child.gameObject.InChildren(includeInactive)) yield return g;
        }

        /// <summary>
        /// Matches the whole name only; Unity also takes a path, such as a parent name, a slash and
        /// a child name.
        /// </summary>
        public static GameObject Find(string name)
            => Host.gameObjects.FirstOrDefault(g => !g.IsDestroyed && g.activeInHierarchy && g.name == name);

        /// <summary>An object put under a prefab becomes part of that asset: it is no longer live.</summary>
        internal void MakeAsset()
        {
            if (IsAsset) return;
            if (activeInHierarchy && !Host.Building) SleepHierarchy();
            IsAsset = true;
            SceneRecord = null;
            Host.gameObjects.Remove(this);
            foreach (var child in transform.Children) child.gameObject.MakeAsset();
        }

        internal void MoveToScene(SceneRecord record)
        {
            SceneRecord = record;
            foreach (var child in transform.Children) child.gameObject.MoveToScene(record);
        }

        internal void DestroyNow()
        {
            if (IsDestroyed) return;
            var all = InChildren(true).ToList();
            if (activeInHierarchy && IsLive) SleepHierarchy();
            foreach (var go in all)
                foreach (var c in go.ComponentList.ToArray())
                    if (c is Behaviour b) b.Destroyed();
            transform.SetParentRaw(null);
            foreach (var go in all)
            {
                foreach (var c in go.ComponentList) c.IsDestroyed = true;
                go.IsDestroyed = true;
                Host.gameObjects.Remove(go);
            }
        }

        internal void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                b.Sleep();
                b.Destroyed();
            }
            c.IsDestroyed = true;
            ComponentList.Remove(c);
        }
    }
}
