// Stand-in for UnityEngine.PlayerPrefs: keys with an int or float value, kept in
// playerprefs.json in the persistent data folder. Save (and quitting) writes the file; the values
// are read again from it when the persistent folder changes or after Host.Reset, as when the player
// starts again.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "playerprefs.json";
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private static string loadedFrom;

        static PlayerPrefs()
        {
            Host.Resetting += () => loadedFrom = null;
        }

        /// <summary>The file the values are kept in.</summary>
        private static string FilePath => Path.Combine(Application.persistentDataPath, FileName);

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;

        public static void SetInt(string key, int value) => Values[key] = value;

        public static void SetFloat(string key, float value) => Values[key] = value;

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void Save()
        {
            var path = FilePath;
            // Nothing is written unless the values were last loaded from this same path, so a Save
            // after the persistent folder changes, with no read or set since, writes no file;
            // Unity's Save writes the changed preferences to disk whatever was read.
            if (loadedFrom != path) return;
            using var stream = File.Create(path);
            using var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true });
            writer.WriteStartObject();
            foreach (var pair in values)
            {
                writer.WriteStartObject(pair.Key);
                switch (pair.Value)
                {
                    case int i: writer.WriteNumber("int", i); break;
                    case float f: writer.WriteNumber("float", f); break;
                }
                writer.WriteEndObject();
            }
            writer.WriteEndObject();
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                var path = FilePath;
                if (loadedFrom != path) Load(path);
                return values;
            }
        }

        private static void Load(string path)
        {
            values.Clear();
            loadedFrom = path;
            if (!File.Exists(path)) return;
            using var document = JsonDocument.Parse(File.ReadAllText(path));
            foreach (var entry in document.RootElement.EnumerateObject())
            {
                if (entry.Value.ValueKind != JsonValueKind.Object) continue;
                foreach (var typed in entry.Value.EnumerateObject())
                {
                    switch (typed.Name)
                    {
                        case "int": values[entry.Name] = typed.Value.GetInt32(); break;
                        case "float": values[entry.Name] = typed.Value.GetSingle(); break;
                    }
                }
            }
        }
    }
}
