// ZensaVio device stand-in: the data file it plays from. Lines are key=value; a line starting
// with '#' is a comment; include=FILE reads another data file first (its keys can be overridden
// by later lines). A file named in a value is taken relative to the data file it is written in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace ZensaVioDevice
{
    public class DeviceData
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();
        readonly Dictionary<string, string> folders = new Dictionary<string, string>();

        public DeviceData(string path)
        {
            Load(Path.GetFullPath(path));
        }

        void Load(string path)
        {
            foreach (var raw in File.ReadAllLines(path))
            {
                var line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.Length == 0 || line.StartsWith("#") || eq < 1)
                {
                    continue;
                }
                string key = line.Substring(0, eq).Trim(), value = line.Substring(eq + 1).Trim();
                if (key == "include")
                {
                    Load(Path.Combine(Path.GetDirectoryName(path), value));
                }
                else
                {
                    values[key] = value;
                    folders[key] = Path.GetDirectoryName(path);
                }
            }
        }

        public string Str(string key, string def = "") => values.TryGetValue(key, out var v) && v.Length > 0 ? v : def;

        public bool Has(string key) => Str(key).Length > 0;

        public double Num(string key, double def = 0) =>
            double.TryParse(Str(key), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : def;

        public int Int(string key, int def = 0) => (int)Num(key, def);

        /// <summary>Comma separated numbers, e.g. "120,45,0".</summary>
        public int[] Ints(string key) =>
            Str(key).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => (int)double.Parse(s.Trim(), CultureInfo.InvariantCulture)).ToArray();

        /// <summary>Hex bytes, spaces allowed, e.g. "00 0D FF".</summary>
        public byte[] Hex(string key) => Bytes(Str(key));

        public static byte[] Bytes(string hex)
        {
            hex = hex.Replace(" ", "");
            var b = new byte[hex.Length / 2];
            for (int i = 0; i < b.Length; i++)
            {
                b[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return b;
        }

        /// <summary>A file named by a key, relative to the data file that set the key.</summary>
        public string PathOf(string key) => Path.Combine(folders[key], Str(key));
    }
}
