// Stand-in for Xamarin.Essentials (package not usable here: its netstandard build throws).
// Preferences: key/value pairs kept in one file a shared name, under LocalApplicationData.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly object gate = new object();

        static string FilePath(string sharedName) =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                         "Preferences", (string.IsNullOrEmpty(sharedName) ? "default" : sharedName) + ".txt");

        static Dictionary<string, string> Load(string sharedName)
        {
            var path = FilePath(sharedName);
            var values = new Dictionary<string, string>();
            if (File.Exists(path))
                foreach (var line in File.ReadAllLines(path))
                {
                    var tab = line.IndexOf('\t');
                    if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                }
            return values;
        }

        static void Save(string sharedName, Dictionary<string, string> values)
        {
            var path = FilePath(sharedName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Unlike the platform store the real library uses, the pairs go to a plain text file,
            // one per line, and every Set or Clear rewrites the whole file; backslashes, tabs and
            // line breaks are escaped, so a key splits from its value at the first tab.
            File.WriteAllLines(path, values.Select(p => Escape(p.Key) + "\t" + Escape(p.Value)));
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        static string Unescape(string s)
        {
            var b = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    var c = s[++i];
                    b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else b.Append(s[i]);
            }
            return b.ToString();
        }

        static T Get<T>(string key, T defaultValue, string sharedName, Func<string, T> parse)
        {
            lock (gate)
            {
                var values = Load(sharedName);
                if (key == null || !values.TryGetValue(key, out var text) || text == null) return defaultValue;
                try { return parse(text); } catch (FormatException) { return defaultValue; }
            }
        }

        static void Write(string key, string value, string sharedName)
        {
            lock (gate)
            {
                var values = Load(sharedName);
                if (value == null) values.Remove(key); else values[key] = value;
                Save(sharedName, values);
            }
        }

        static readonly CultureInfo inv = CultureInfo.InvariantCulture;

        public static void Clear(string sharedName = null) { lock (gate) Save(sharedName, new Dictionary<string, string>()); }

        public static string Get(string key, string defaultValue, string sharedName = null) => Get(key, defaultValue, sharedName, s => s);
        public static bool Get(string key, bool defaultValue, string sharedName = null) => Get(key, defaultValue, sharedName, bool.Parse);
        public static int Get(string key, int defaultValue, string sharedName = null) => Get(key, defaultValue, sharedName, s => int.Parse(s, inv));
        public static long Get(string key, long defaultValue, string sharedName = null) => Get(key, defaultValue, sharedName, s => long.Parse(s, inv));
        public static double Get(string key, double defaultValue, string sharedName = null) => Get(key, defaultValue, sharedName, s => double.Parse(s, inv));
        public static float Get(string key, float defaultValue, string sharedName = null) => Get(key, defaultValue, sharedName, s => float.Parse(s, inv));
        public static DateTime Get(string key, DateTime defaultValue, string sharedName = null) => Get(key, defaultValue, sharedName, s => DateTime.FromBinary(long.Parse(s, inv)));

        public static void Set(string key, string value, string sharedName = null) => Write(key, value, sharedName);
        public static void Set(string key, bool value, string sharedName = null) => Write(key, value.ToString(), sharedName);
        public static void Set(string key, int value, string sharedName = null) => Write(key, value.ToString(inv), sharedName);
        public static void Set(string key, long value, string sharedName = null) => Write(key, value.ToString(inv), sharedName);
        public static void Set(string key, double value, string sharedName = null) => Write(key, value.ToString("R", inv), sharedName);
        public static void Set(string key, float value, string sharedName = null) => Write(key, value.ToString("R", inv), sharedName);
        public static void Set(string key, DateTime value, string sharedName = null) => Write(key, value.ToBinary().ToString(inv), sharedName);
    }
}
