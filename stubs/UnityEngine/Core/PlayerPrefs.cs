// Stand-in for the Unity engine (headless): PlayerPrefs persisted as a JSON file in the persistent data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;
        static string loadedFrom;

        internal static string FilePath => Path.Combine(Headless.PersistentDataPath, "playerprefs.json");

        static Dictionary<string, object> Data
        {
            get
            {
                var f = FilePath;
                if (data != null && loadedFrom == f) return data;
                data = new Dictionary<string, object>(); loadedFrom = f;
                if (!File.Exists(f)) return data;
                try
                {
                    using var doc = JsonDocument.Parse(File.ReadAllText(f));
                    foreach (var p in doc.RootElement.EnumerateObject())
                        data[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString()
                            : p.Value.TryGetInt32(out var i) && !p.Value.GetRawText().Contains('.') ? i : (object)p.Value.GetSingle();
                }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs file unreadable: " + e.Message); }
                return data;
            }
        }

        public static void Save()
        {
            var d = Data;
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            var tmp = FilePath + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(d));
            File.Move(tmp, FilePath, true);
        }
        /// <summary>
        /// Every set writes the file at once, and DeleteKey and DeleteAll save too, while Unity
        /// keeps changes in memory until Save is called or the application quits.
        /// </summary>
        static void Set(string key, object v) { Data[key] = v; Save(); }

        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Data.TryGetValue(key, out var v) ? v is float f ? f : v is int i ? i : defaultValue : defaultValue;
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }
        public static void DeleteAll() { Data.Clear(); Save(); }
        internal static void Reload() => data = null;
    }
}
