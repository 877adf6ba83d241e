// Stand-in for UnityEngine.PlayerPrefs: kept in a text file whose path is the GAME_PREFS setting.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, which keeps prefs in a platform store such as the registry or a plist, this
    /// stub holds them in a dictionary read lazily from a UTF-8 text file of tab-separated type
    /// letter, key and value lines, rewritten whole on Save.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static bool dirty;
        static string path;

        /// <summary>The prefs file: GAME_PREFS, or prefs.txt in the local application data folder.</summary>
        public static string FilePath {
            get {
                if (path == null) {
                    path = Environment.GetEnvironmentVariable("GAME_PREFS");
                    if (string.IsNullOrEmpty(path))
                        path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "zombie-defence", "prefs.txt");
                }
                return path;
            }
            // Setting the path writes pending changes to the old file and makes the next read load
            // from the new one; Unity has no such property.
            set { Flush(); path = value; values = null; }
        }

        static Dictionary<string, object> Values {
            get {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (File.Exists(FilePath)) {
                    foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8)) {
                        string[] p = line.Split('\t');
                        if (p.Length != 3) continue;
                        string key = Unescape(p[1]), v = Unescape(p[2]);
                        if (p[0] == "i") values[key] = int.Parse(v, CultureInfo.InvariantCulture);
                        else if (p[0] == "f") values[key] = float.Parse(v, CultureInfo.InvariantCulture);
                        else values[key] = v;
                    }
                }
                return values;
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        static string Unescape(string s) {
            StringBuilder b = new StringBuilder();
            for (int i = 0; i < s.Length; i++) {
                if (s[i] == '\\' && i + 1 < s.Length) {
                    char c = s[++i];
                    b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                } else b.Append(s[i]);
            }
            return b.ToString();
        }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { object v; return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
        public static void SetInt(string key, int value) { Values[key] = value; dirty = true; }
        public static void SetFloat(string key, float value) { Values[key] = value; dirty = true; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; dirty = true; }
        public static void Save() { dirty = true; Flush(); }

        internal static void Flush() {
            if (!dirty || values == null) return;
            dirty = false;
            string dir = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(FilePath));
            Directory.CreateDirectory(dir);
            StringBuilder b = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in values) {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string v = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                b.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
            }
            File.WriteAllText(FilePath, b.ToString(), Encoding.UTF8);
        }

        internal static void Reload() { values = null; dirty = false; }
    }
}
