// Stand-in for Unity's PlayerPrefs (UnityEngine), written for this game's build; not Unity's code.
// The preferences live in one text file in a folder the stand-in's caller may choose, read when
// first needed and written again on every change: one key a line, "type<TAB>key<TAB>value", with
// backslash, tab and line breaks escaped and floats in the invariant culture.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Each SetInt, SetFloat and SetString, and each DeleteKey that finds its key, rewrites the
    /// whole file at once, unlike Unity, which keeps changes in memory until PlayerPrefs.Save is
    /// called or the application quits.
    /// </summary>
    public sealed class PlayerPrefs
    {
        private const string file_name = "playerprefs.txt";

        private static string prefs_folder = Path.Combine(Path.Combine(Path.GetTempPath(), "UnityStandIn"), "PlayerPrefs");
        private static Dictionary<string, KeyValuePair<char, string>> values;

        /// <summary>NOT PART OF UNITY: the folder of the preferences file; setting it reads that folder's file next time.</summary>
        public static string folder
        {
            get { return prefs_folder; }
            set
            {
                prefs_folder = value;
                values = null;
            }
        }

        /// <summary>NOT PART OF UNITY: the preferences file.</summary>
        public static string path
        {
            get { return Path.Combine(prefs_folder, file_name); }
        }

        public static void SetInt(string key, int value)
        {
            Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            int result;
            string s = Get(key, 'i');
            return s != null && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            float result;
            string s = Get(key, 'f');
            return s != null && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, 's', value ?? "");
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            string s = Get(key, 's');
            return s ?? defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Values().ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            if (Values().Remove(key))
            {
                Write();
            }
        }

        /// <summary>The value stored under the key with this type, or null (a value of another type reads as missing, as in Unity).</summary>
        private static string Get(string key, char type)
        {
            KeyValuePair<char, string> entry;
            if (key != null && Values().TryGetValue(key, out entry) && entry.Key == type)
            {
                return entry.Value;
            }
            return null;
        }

        private static void Set(string key, char type, string value)
        {
            if (key == null)
            {
                return;
            }
            Values()[key] = new KeyValuePair<char, string>(type, value);
            Write();
        }

        private static Dictionary<string, KeyValuePair<char, string>> Values()
        {
            if (values != null)
            {
                return values;
            }
            values = new Dictionary<string, KeyValuePair<char, string>>();
            try
            {
                if (File.Exists(path))
                {
                    foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
                    {
                        string[] parts = line.Split('\t');
                        if (parts.Length == 3 && parts[0].Length == 1)
                        {
                            values[Unescape(parts[1])] = new KeyValuePair<char, string>(parts[0][0], Unescape(parts[2]));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("PlayerPrefs: could not read " + path + ": " + e.Message);
            }
            return values;
        }

        private static void Write()
        {
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, KeyValuePair<char, string>> entry in Values())
            {
                text.Append(entry.Value.Key).Append('\t').Append(Escape(entry.Key)).Append('\t').Append(Escape(entry.Value.Value)).Append('\n');
            }
            try
            {
                Directory.CreateDirectory(prefs_folder);
                File.WriteAllText(path, text.ToString(), new UTF8Encoding(false));
            }
            catch (Exception e)
            {
                Debug.LogError("PlayerPrefs: could not write " + path + ": " + e.Message);
            }
        }

        private static string Escape(string s)
        {
            StringBuilder b = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                switch (c)
                {
                    case '\\':
                        b.Append("\\\\");
                        break;
                    case '\t':
                        b.Append("\\t");
                        break;
                    case '\n':
                        b.Append("\\n");
                        break;
                    case '\r':
                        b.Append("\\r");
                        break;
                    default:
                        b.Append(c);
                        break;
                }
            }
            return b.ToString();
        }

        private static string Unescape(string s)
        {
            StringBuilder b = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    b.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else
                {
                    b.Append(c);
                }
            }
            return b.ToString();
        }
    }
}
