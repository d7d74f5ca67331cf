// Stands in for UnityEngine's PlayerPrefs (kept in DataPath/PlayerPrefs.json), Random and LayerMask.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        /// <summary>
        /// Loaded from the JSON file on first use. Every value is stored as a type letter, a colon
        /// and the text, such as "i:42", so Get can reject a key saved under another type.
        /// </summary>
        internal static Dictionary<string, string> data;

        static string FilePath { get { return Path.Combine(EngineHost.Folder(EngineHost.DataPath), "PlayerPrefs.json"); } }

        static Dictionary<string, string> Data
        {
            get
            {
                if (data == null)
                    data = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                return data;
            }
        }

        static string Get(string key, char type)
        {
            return Data.TryGetValue(key, out var v) && v[0] == type ? v.Substring(2) : null;
        }

        /// <summary>
        /// Writes the file on every Set, unlike Unity, which keeps changes in memory until Save or
        /// quit.
        /// </summary>
        static void Set(string key, char type, string value) { Data[key] = type + ":" + value; Save(); }

        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Data)); }
        public static bool HasKey(string key) { return Data.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }
        public static void DeleteAll() { Data.Clear(); Save(); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { var v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
        public static void SetInt(string key, int value) { Set(key, 'i', value.ToString(CultureInfo.InvariantCulture)); }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { var v = Get(key, 'f'); return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture); }
        public static void SetFloat(string key, float value) { Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture)); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, 's') ?? defaultValue; }
        public static void SetString(string key, string value) { Set(key, 's', value); }
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        static int m_Seed;

        public static int seed { get { return m_Seed; } set { m_Seed = value; rng = new System.Random(value); } }
        public static void InitState(int seed) { Random.seed = seed; }

        /// <summary>
        /// NextDouble never reaches 1, so 1 is never returned here, unlike Unity, whose value
        /// includes 1.
        /// </summary>
        public static float value { get { return (float)rng.NextDouble(); } }
        /// <summary>
        /// For the same reason max itself is never returned, unlike Unity's float Range, which
        /// includes both ends.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
        public static int Range(int min, int max) { return min >= max ? min : rng.Next(min, max); }

        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    var v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                while (true)
                {
                    var v = insideUnitSphere;
                    if (v.sqrMagnitude > 1E-06f) return v.normalized;
                }
            }
        }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask m) { return m.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }

        public static int NameToLayer(string layerName) { return EngineHost.layers.TryGetValue(layerName, out var i) ? i : -1; }

        public static string LayerToName(int layer)
        {
            foreach (var p in EngineHost.layers) if (p.Value == layer) return p.Key;
            return "";
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }
}
