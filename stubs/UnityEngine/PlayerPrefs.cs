// Stand-in for Unity's PlayerPrefs (engine stand-in for running the game's scripts under .NET).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    // A store of int/float/string values, read on first use from the file named by the PLAYERPREFS_PATH
    // environment variable (default "playerprefs.txt" in the current directory) and written by Save().
    // One line per key: a type letter (i, f or s), a tab, the key, a tab, the value; backslash, tab,
    // CR and LF in keys and values are escaped as \\ \t \r \n.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> store;

        public static string FilePath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH");
                return string.IsNullOrEmpty(p) ? "playerprefs.txt" : p;
            }
        }

        // Forgets the values in memory; the next use reads the file again.
        public static void ResetState() { store = null; }

        static Dictionary<string, object> Store
        {
            get
            {
                if (store == null)
                {
                    store = new Dictionary<string, object>();
                    if (File.Exists(FilePath)) Load(File.ReadAllLines(FilePath));
                }
                return store;
            }
        }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Store.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static void SetInt(string key, int value) { Store[key] = value; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Store.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
        public static void SetFloat(string key, float value) { Store[key] = value; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Store.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static void SetString(string key, string value) { Store[key] = value ?? ""; }
        public static bool HasKey(string key) { return Store.ContainsKey(key); }
        public static void DeleteKey(string key) { Store.Remove(key); }
        public static void DeleteAll() { Store.Clear(); }

        public static void Save()
        {
            var sb = new StringBuilder();
            var keys = new List<string>(Store.Keys);
            keys.Sort(StringComparer.Ordinal);
            foreach (var key in keys)
            {
                var v = store[key];
                string type = v is int ? "i" : v is float ? "f" : "s";
                string text = v is float f ? f.ToString("R", CultureInfo.InvariantCulture)
                    : v is int i ? i.ToString(CultureInfo.InvariantCulture) : (string)v;
                sb.Append(type).Append('\t').Append(Escape(key)).Append('\t').Append(Escape(text)).Append('\n');
            }
            var dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(FilePath, sb.ToString());
        }

        static void Load(string[] lines)
        {
            foreach (var line in lines)
            {
                var parts = line.Split('\t');
                if (parts.Length != 3) continue;
                string key = Unescape(parts[1]), text = Unescape(parts[2]);
                var inv = CultureInfo.InvariantCulture;
                if (parts[0] == "i" && int.TryParse(text, NumberStyles.Integer, inv, out var i)) store[key] = i;
                else if (parts[0] == "f" && float.TryParse(text, NumberStyles.Float, inv, out var f)) store[key] = f;
                else if (parts[0] == "s") store[key] = text;
            }
        }

        static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        static string Unescape(string s)
        {
            var sb = new StringBuilder(s.Length);
            for (int k = 0; k < s.Length; k++)
            {
                char c = s[k];
                if (c == '\\' && k + 1 < s.Length)
                {
                    c = s[++k];
                    c = c == 't' ? '\t' : c == 'r' ? '\r' : c == 'n' ? '\n' : c;
                }
                sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
