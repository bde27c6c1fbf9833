// Stand-in for the editor's scene authoring: a scene made in the editor gives each script the
// objects its inspector fields name. Wire does that for a script built by a host: every serialized
// reference still unassigned gets a blank object of its type (a child object for a component, a new
// asset for a scriptable object), and arrays that the script sized are filled the same way. The
// host may hand the scene's shared assets in, by type: those are used in place of blank ones. The
// fields of the engine's own components are left as they are.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Host
    {
        /// <summary>
        /// Fills the component's unassigned serialized references, and theirs, with the shared asset
        /// of that type when the host has one, else with blank objects.
        /// </summary>
        public static T Wire<T>(T component, Func<Type, Object> sharedAssets = null) where T : Component
        {
            WireObject(component, component.transform, 0, sharedAssets);
            return component;
        }

        private static void WireObject(object target, Transform parent, int depth, Func<Type, Object> shared)
        {
            if (depth > 6) return;
            foreach (var field in Serialization.SerializedFields(target.GetType()))
            {
                // The engine's own components keep their optional references as the host sets them.
                if (field.DeclaringType.Assembly == typeof(Host).Assembly) continue;
                var type = field.FieldType;
                var value = field.GetValue(target);
                if (type.IsArray && value is Array array && IsWirable(type.GetElementType()))
                {
                    for (int i = 0; i < array.Length; i++)
                        if (IsMissing(array.GetValue(i)))
                            array.SetValue(CreateBlank(type.GetElementType(), $"{field.Name} {i}", parent, depth, shared), i);
                }
                else if (IsWirable(type) && IsMissing(value))
                {
                    field.SetValue(target, shared?.Invoke(type) ?? CreateBlank(type, field.Name, parent, depth, shared));
                }
                else if (value != null && Serialization.IsComposite(type))
                {
                    WireObject(value, parent, depth + 1, shared);
                    if (type.IsValueType) field.SetValue(target, value);
                }
                else if (value is IList list && type.IsArray && Serialization.IsComposite(type.GetElementType()))
                {
                    for (int i = 0; i < list.Count; i++)
                        if (list[i] != null)
                        {
                            var element = list[i];
                            WireObject(element, parent, depth + 1, shared);
                            list[i] = element;
                        }
                }
            }
        }

        private static bool IsMissing(object value) => value == null || value is Object o && !o;

        private static bool IsWirable(Type type)
            => !type.IsAbstract && (typeof(GameObject) == type || typeof(Component).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type));

        private static Object CreateBlank(Type type, string name, Transform parent, int depth, Func<Type, Object> shared)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var asset = ScriptableObject.CreateInstance(type);
                asset.name = name;
                WireObject(asset, parent, depth + 1, shared);
                return asset;
            }
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            if (type == typeof(GameObject)) return go;
            var component = type == typeof(Transform) ? go.transform : type == typeof(RectTransform) ? go.AddComponent<RectTransform>() : go.AddComponent(type);
            WireObject(component, go.transform, depth + 1, shared);
            return component;
        }
    }
}
