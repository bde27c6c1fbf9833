// Stand-in for the editor's scene authoring: a scene made in the editor gives each script the
// objects its inspector fields name. Wire does that for a script built by a host: every serialized
// reference still unassigned gets a blank object of its type (a child object for a component, a new
// asset for a scriptable object), and arrays that the script sized are filled the same way.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Host
    {
        /// <summary>Fills the component's unassigned serialized references, and theirs, with blank objects.</summary>
        public static T Wire<T>(T component) where T : Component
        {
            WireObject(component, component.transform, 0);
            return component;
        }

        private static void WireObject(object target, Transform parent, int depth)
        {
            if (depth > 6) return;
            foreach (var field in Serialization.SerializedFields(target.GetType()))
            {
                var type = field.FieldType;
                var value = field.GetValue(target);
                if (type.IsArray && value is Array array && IsWirable(type.GetElementType()))
                {
                    for (int i = 0; i < array.Length; i++)
                        if (IsMissing(array.GetValue(i)))
                            array.SetValue(CreateBlank(type.GetElementType(), $"{field.Name} {i}", parent, depth), i);
                }
                else if (IsWirable(type) && IsMissing(value))
                {
                    field.SetValue(target, CreateBlank(type, field.Name, parent, depth));
                }
                else if (value != null && Serialization.IsComposite(type))
                {
                    WireObject(value, parent, depth + 1);
                    if (type.IsValueType) field.SetValue(target, value);
                }
                else if (value is IList list && type.IsArray && Serialization.IsComposite(type.GetElementType()))
                {
                    for (int i = 0; i < list.Count; i++)
                        if (list[i] != null)
                        {
                            var element = list[i];
                            WireObject(element, parent, depth + 1);
                            list[i] = element;
                        }
                }
            }
        }

        private static bool IsMissing(object value) => value == null || value is Object o && !o;

        private static bool IsWirable(Type type)
            => !type.IsAbstract && (typeof(GameObject) == type || typeof(Component).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type));

        private static Object CreateBlank(Type type, string name, Transform parent, int depth)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var asset = ScriptableObject.CreateInstance(type);
                asset.name = name;
                WireObject(asset, parent, depth + 1);
                return asset;
            }
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            if (type == typeof(GameObject)) return go;
            var component = type == typeof(Transform) ? go.transform : type == typeof(RectTransform) ? go.AddComponent<RectTransform>() : go.AddComponent(type);
            WireObject(component, go.transform, depth + 1);
            return component;
        }
    }
}
