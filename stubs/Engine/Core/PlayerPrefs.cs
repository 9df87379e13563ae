// Stand-in for Unity's PlayerPrefs: string values kept in <persistent data folder>/PlayerPrefs.txt.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_Values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        internal static void Reset() { lock (typeof(PlayerPrefs)) s_Values = null; }

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        int i = line.IndexOf('=');
                        if (i > 0) s_Values[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
                    }
                return s_Values;
            }
        }

        public static string GetString(string key) { return GetString(key, ""); }

        public static string GetString(string key, string defaultValue)
        {
            lock (typeof(PlayerPrefs)) { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
        }

        public static void SetString(string key, string value)
        {
            // Every set writes the file at once, where Unity keeps changes in memory until Save or
            // quit.
            lock (typeof(PlayerPrefs)) { Values[key] = value ?? ""; Save(); }
        }

        public static void DeleteAll()
        {
            lock (typeof(PlayerPrefs)) { Values.Clear(); Save(); }
        }

        public static void Save()
        {
            lock (typeof(PlayerPrefs))
            {
                var lines = new List<string>();
                foreach (var kv in Values) lines.Add(Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value));
                File.WriteAllLines(FilePath, lines.ToArray());
            }
        }
    }
}
