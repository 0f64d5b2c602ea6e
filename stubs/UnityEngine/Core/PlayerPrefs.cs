// Stand-in for Unity's PlayerPrefs: kept in memory and written to a file under Application.persistentDataPath on Save.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Nothing here throws this; Unity throws it in a web build when a set would take the prefs
    /// past their storage limit.
    /// </summary>
    public class PlayerPrefsException : Exception { public PlayerPrefsException(string error) : base(error) { } }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] p = line.Split('\t');
                        if (p.Length < 3) continue;
                        string key = Uri.UnescapeDataString(p[1]), value = Uri.UnescapeDataString(p[2]);
                        s_Values[key] = p[0] == "i" ? int.Parse(value) : p[0] == "f" ? float.Parse(value, System.Globalization.CultureInfo.InvariantCulture) : (object)value;
                    }
                return s_Values;
            }
        }

        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value ?? "";
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();

        /// <summary>
        /// Only a call to Save writes the file; Unity also writes the prefs to disk on quit without
        /// one, which this class does not do on its own.
        /// </summary>
        public static void Save()
        {
            var lines = new List<string>();
            foreach (var pair in Values)
            {
                string type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                string value = pair.Value is float f ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : pair.Value.ToString();
                lines.Add(type + "\t" + Uri.EscapeDataString(pair.Key) + "\t" + Uri.EscapeDataString(value));
            }
            File.WriteAllLines(FilePath, lines);
        }
    }
}
