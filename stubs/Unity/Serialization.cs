// Stand-in for the engine's serialization rules, shared by component creation, Instantiate and
// JsonUtility: a field is serialized when it is public or marked [SerializeField], and is not
// static, readonly, const or [NonSerialized]; plain classes are serialized only when [Serializable].
// As when the engine loads an object, serialized strings, arrays, lists and [Serializable] classes
// are never left null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serialization
    {
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        public static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var cached)) return cached;
            var fields = new List<FieldInfo>();
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            foreach (var t in chain)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Backing fields of auto-properties carry CompilerGeneratedAttribute, so they
                    // are skipped here. A property marked [field: SerializeField] is therefore
                    // never serialized, though Unity serializes its backing field.
                    if (f.IsInitOnly || f.IsNotSerialized || f.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute))) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (!IsSerializableType(f.FieldType)) continue;
                    fields.Add(f);
                }
            return fieldCache[type] = fields.ToArray();
        }

        public static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElementType(t.GetElementType());
            if (IsList(t)) return IsElementType(t.GetGenericArguments()[0]);
            if (t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>)) return false;
            return t.IsSerializable || t.Namespace?.StartsWith("UnityEngine") == true && t.IsValueType;
        }

        private static bool IsElementType(Type t) => !t.IsArray && !IsList(t) && IsSerializableType(t);

        public static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        /// <summary>A plain class or struct whose own fields the engine serializes.</summary>
        public static bool IsComposite(Type t)
            => !t.IsPrimitive && !t.IsEnum && t != typeof(string) && t != typeof(decimal) && !typeof(Object).IsAssignableFrom(t)
               && !t.IsArray && !IsList(t) && IsSerializableType(t);

        public static void FillDefaults(object target, int depth = 0)
        {
            // Nested objects are followed only to depth 7 here, which is eight levels. Unity's
            // serializer goes to a depth of 10 before it stops and warns.
            if (depth > 7) return;
            foreach (var f in SerializedFields(target.GetType()))
            {
                var value = f.GetValue(target);
                var type = f.FieldType;
                if (value == null)
                {
                    if (type == typeof(string)) value = "";
                    else if (type.IsArray) value = Array.CreateInstance(type.GetElementType(), 0);
                    else if (IsList(type)) value = Activator.CreateInstance(type);
                    else if (IsComposite(type) && !type.IsValueType && type.GetConstructor(Type.EmptyTypes) != null)
                        value = Activator.CreateInstance(type);
                    else continue;
                    if (IsComposite(type)) FillDefaults(value, depth + 1);
                    f.SetValue(target, value);
                }
                else if (IsComposite(type) && !type.IsValueType) FillDefaults(value, depth + 1);
            }
        }

        /// <summary>A copy of a serialized value, with references to objects of a cloned hierarchy moved to their clones.</summary>
        public static object Copy(object value, Type declared, Func<Object, Object> remap, int depth = 0)
        {
            if (value == null) return null;
            if (value is Object o) return remap(o);
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal) return value;
            if (depth > 7) return value;
            if (type.IsArray)
            {
                var source = (Array)value;
                var copy = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++) copy.SetValue(Copy(source.GetValue(i), type.GetElementType(), remap, depth + 1), i);
                return copy;
            }
            if (IsList(type))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) copy.Add(Copy(item, type.GetGenericArguments()[0], remap, depth + 1));
                return copy;
            }
            if (!IsComposite(type)) return value;
            var clone = type.IsValueType ? MemberwiseCopy(value) : CreateLike(type);
            foreach (var f in SerializedFields(type)) f.SetValue(clone, Copy(f.GetValue(value), f.FieldType, remap, depth + 1));
            return clone;
        }

        private static object MemberwiseCopy(object boxed) => typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(boxed, null);

        private static object CreateLike(Type type)
            => type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
    }

    /// <summary>Instantiate: a copy of an object's serialized state, made live.</summary>
    internal static class Cloner
    {
        public static Object Instantiate(Object original, Transform parent, bool worldSpace)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            switch (original)
            {
                case GameObject go:
                    return CloneHierarchy(go, parent, worldSpace, out _);
                case Component c:
                    CloneHierarchy(c.gameObject, parent, worldSpace, out var map);
                    return map[c];
                case ScriptableObject so:
                    var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                    foreach (var f in Serialization.SerializedFields(so.GetType()))
                        f.SetValue(copy, Serialization.Copy(f.GetValue(so), f.FieldType, x => x));
                    copy.name = so.name + "(Clone)";
                    Host.scriptableObjects.Add(copy);
                    copy.Call("Awake");
                    copy.Call("OnEnable");
                    return copy;
                case Material material:
                    return new Material(material) { name = material.name + "(Clone)" };
                default:
                    throw new NotSupportedException("The stand-in instantiates game objects, components, scriptable objects and materials.");
            }
        }

        private static GameObject CloneHierarchy(GameObject source, Transform parent, bool worldSpace, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>();
            var pairs = new List<(Component from, Component to)>();
            GameObject root;
            Host.buildDepth++;
            try
            {
                root = CloneObject(source, map, pairs);
                var localMap = map;
                Object Remap(Object o) => o != null && localMap.TryGetValue(o, out var mapped) ? mapped : o;
                foreach (var (from, to) in pairs)
                {
                    foreach (var f in Serialization.SerializedFields(from.GetType()))
                        f.SetValue(to, Serialization.Copy(f.GetValue(from), f.FieldType, Remap));
                    if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
                    Serialization.FillDefaults(to);
                }
                root.name = source.name + "(Clone)";
                if (parent != null) root.transform.SetParent(parent, worldSpace);
            }
            finally { Host.buildDepth--; }
            if (Host.buildDepth == 0) Host.WakeBuiltObjects();
            return root;
        }

        private static GameObject CloneObject(GameObject source, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var copy = new GameObject(source.name) { layer = source.layer, tag = source.tag };
            if (source.transform is RectTransform) copy.UseRectTransform();
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            if (source.transform is RectTransform sr && copy.transform is RectTransform cr)
            {
                cr.sizeDelta = sr.sizeDelta;
                cr.pivot = sr.pivot;
            }
            foreach (var c in source.ComponentList)
            {
                if (c is Transform || c.IsDestroyed) continue;
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.AddClonedComponent(clone);
                map[c] = clone;
                pairs.Add((c, clone));
            }
            if (!source.activeSelf) copy.SetActive(false);
            foreach (var child in source.transform.Children)
            {
                var childCopy = CloneObject(child.gameObject, map, pairs);
                childCopy.transform.SetParentRaw(copy.transform);
                childCopy.MoveToScene(copy.SceneRecord);
            }
            return copy;
        }
    }
}
