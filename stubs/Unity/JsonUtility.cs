// Stand-in for UnityEngine.JsonUtility and ISerializationCallbackReceiver: JSON by the engine's
// serialization rules (see Serialization.cs). Only serialized fields are written, never properties;
// a null string is written as "", a null list or array as [], a null [Serializable] object as {},
// an enum as its number and an engine object as {"instanceID":n}. Reading leaves fields whose key
// is missing as they are, ignores unknown keys, and never leaves a string, list, array or nested
// object null. System.Text.Json does the parsing and writing.
using System;
using System.Collections;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    /// <summary>
    /// This stub has only ToJson and FromJson&lt;T&gt; as public members. Unity's JsonUtility also
    /// has a public FromJson(string, Type) and FromJsonOverwrite, which fills an object the caller
    /// already has instead of building a new one.
    /// </summary>
    public static class JsonUtility
    {
        private const int MaxDepth = 10;

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var type = obj.GetType();
            if (!IsObjectType(type)) return "{}";
            using var stream = new MemoryStream();
            var options = new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            using (var writer = new Utf8JsonWriter(stream, options)) WriteObject(writer, obj, type, 0);
            return System.Text.Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        private static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException($"Cannot deserialize JSON to new instances of type '{type.Name}.'");
            if (!IsObjectType(type))
                throw new ArgumentException("JSON must represent an object type.");
            var target = Create(type);
            using (var document = Parse(json)) target = ReadObject(document.RootElement, target, type, 0);
            return target;
        }

        /// <summary>The object at the top need not be [Serializable], as in Unity; its nested objects must.</summary>
        private static bool IsObjectType(Type type)
            => !type.IsPrimitive && !type.IsEnum && type != typeof(string) && type != typeof(decimal) && !type.IsArray
               && !Serialization.IsList(type) && !type.IsAbstract && !type.IsInterface && !typeof(Delegate).IsAssignableFrom(type);

        private static JsonDocument Parse(string json)
        {
            try { return JsonDocument.Parse(json); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        private static void WriteObject(Utf8JsonWriter writer, object obj, Type type, int depth)
        {
            (obj as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            writer.WriteStartObject();
            if (depth < MaxDepth)
                foreach (var field in Serialization.SerializedFields(type))
                {
                    writer.WritePropertyName(field.Name);
                    WriteValue(writer, field.GetValue(obj), field.FieldType, depth + 1);
                }
            writer.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter writer, object value, Type type, int depth)
        {
            if (type == typeof(string)) { writer.WriteStringValue((string)value ?? ""); return; }
            if (type.IsEnum) { writer.WriteNumberValue(Convert.ToInt64(value)); return; }
            if (type == typeof(bool)) { writer.WriteBooleanValue((bool)value); return; }
            if (type == typeof(float)) { writer.WriteNumberValue((float)value); return; }
            if (type == typeof(double)) { writer.WriteNumberValue((double)value); return; }
            if (type == typeof(decimal)) { writer.WriteNumberValue((decimal)value); return; }
            if (type == typeof(ulong)) { writer.WriteNumberValue((ulong)value); return; }
            if (type == typeof(char)) { writer.WriteNumberValue((char)value); return; }
            if (type.IsPrimitive) { writer.WriteNumberValue(Convert.ToInt64(value)); return; }
            if (typeof(Object).IsAssignableFrom(type))
            {
                var o = (Object)value;
                writer.WriteStartObject();
                writer.WriteNumber("instanceID", o ? o.GetInstanceID() : 0);
                writer.WriteEndObject();
                return;
            }
            if (type.IsArray || Serialization.IsList(type))
            {
                var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                writer.WriteStartArray();
                if (value != null)
                    foreach (var item in (IEnumerable)value) WriteValue(writer, item, element, depth);
                writer.WriteEndArray();
                return;
            }
            WriteObject(writer, value ?? Create(type), type, depth);
        }

        private static object ReadObject(JsonElement json, object target, Type type, int depth)
        {
            if (json.ValueKind == JsonValueKind.Object && depth < MaxDepth)
                foreach (var field in Serialization.SerializedFields(type))
                {
                    if (!json.TryGetProperty(field.Name, out var element)) continue;
                    if (typeof(Object).IsAssignableFrom(field.FieldType)) continue;
                    field.SetValue(target, ReadValue(element, field.GetValue(target), field.FieldType, depth + 1));
                }
            (target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return target;
        }

        private static object ReadValue(JsonElement json, object current, Type type, int depth)
        {
            try
            {
                if (type == typeof(string))
                    return json.ValueKind == JsonValueKind.String ? json.GetString() : json.ValueKind == JsonValueKind.Null ? "" : json.GetRawText();
                if (type == typeof(bool))
                    return json.ValueKind == JsonValueKind.True || json.ValueKind == JsonValueKind.Number && json.GetDouble() != 0;
                if (type.IsEnum)
                    return json.ValueKind == JsonValueKind.Number ? Enum.ToObject(type, json.GetInt64()) : current;
                if (type.IsPrimitive || type == typeof(decimal))
                {
                    if (json.ValueKind != JsonValueKind.Number) return current;
                    if (type == typeof(float) || type == typeof(double) || type == typeof(decimal)) return Convert.ChangeType(json.GetDouble(), type);
                    return json.TryGetInt64(out var whole) ? Convert.ChangeType(whole, type) : Convert.ChangeType(Math.Truncate(json.GetDouble()), type);
                }
                if (type.IsArray || Serialization.IsList(type))
                {
                    var elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                    var list = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(elementType));
                    if (json.ValueKind == JsonValueKind.Array)
                        foreach (var item in json.EnumerateArray())
                            list.Add(typeof(Object).IsAssignableFrom(elementType) ? null : ReadValue(item, DefaultOf(elementType), elementType, depth));
                    if (!type.IsArray) return list;
                    var array = Array.CreateInstance(elementType, list.Count);
                    list.CopyTo(array, 0);
                    return array;
                }
                var target = current ?? Create(type);
                return ReadObject(json, target, type, depth);
            }
            catch (FormatException) { return current; }
            catch (OverflowException) { return current; }
            catch (InvalidOperationException) { return current; }
        }

        private static object DefaultOf(Type type) => type.IsValueType ? Activator.CreateInstance(type) : null;

        private static object Create(Type type)
        {
            var created = type.IsValueType || type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            return created;
        }
    }
}
