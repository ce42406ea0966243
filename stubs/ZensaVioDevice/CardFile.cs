// ZensaVio device stand-in: the driver card file the DTCO sends for "36 06", made up at run time
// (no real data). It holds the elementary files the app reads, each as tag (file id, 00 data or
// 01 signature), length (2 bytes) and value, in the driver card layout: 0504 activities (oldest
// and newest record pointers, then the cyclic buffer of daily records: previous and own length,
// date, presence counter, distance, activity changes), 0505 vehicles used (count, 31-byte
// records), 0506 places (count, 10-byte records). A day's activities follow from its date.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace ZensaVioDevice
{
    static class CardFile
    {
        public static byte[] Build(DateTime now, int days, string vrn, int nation, double odometerKm)
        {
            days = Math.Max(2, days);
            var records = new List<byte[]>();
            var vehicles = new List<byte[]>();
            var places = new List<byte[]>();
            int odometer = Math.Max(0, (int)odometerKm - days * 600);
            for (int k = 0; k < days; k++)
            {
                var day = now.Date.AddDays(k + 1 - days);
                var changes = Activities(day).Where(c => day.AddMinutes(c.Key) <= now).ToList();
                int driving = 0;
                for (int i = 0; i < changes.Count; i++)
                {
                    int end = i + 1 < changes.Count ? changes[i + 1].Key : (int)Math.Min(1440, (now - day).TotalMinutes);
                    driving += changes[i].Value == 3 ? end - changes[i].Key : 0;
                }
                int km = driving * 70 / 60;
                var record = Cat(Dtco.U16(0), Dtco.U16(12 + 2 * changes.Count), Dtco.U32(Unix(day)), Bcd(k + 1), Dtco.U16(km),
                    changes.SelectMany(c => Dtco.U16(c.Value << 11 | c.Key)).ToArray());
                if (records.Count > 0)
                {
                    Array.Copy(Dtco.U16(records.Last().Length), record, 2);
                }
                records.Add(record);
                if (driving > 0)
                {
                    long first = Unix(day.AddMinutes(changes[1].Key)), last = Unix(day.AddMinutes(changes.Last().Key));
                    vehicles.Add(Cat(U24(odometer), U24(odometer + km), Dtco.U32(first), Dtco.U32(last), new[] { (byte)nation, (byte)1 },
                        Dtco.Text(vrn, 13), Bcd(k + 1)));
                    places.Add(Cat(Dtco.U32(first), new[] { (byte)0, (byte)nation, (byte)0 }, U24(odometer)));
                    places.Add(Cat(Dtco.U32(last), new[] { (byte)1, (byte)nation, (byte)0 }, U24(odometer + km)));
                    odometer += km;
                }
            }
            // The cyclic buffer has wrapped: the newer half of the days is at its start.
            int half = days / 2;
            var buffer = records.Skip(half).Concat(records.Take(half)).SelectMany(r => r).ToArray();
            int oldest = records.Skip(half).Sum(r => r.Length), newest = records.Skip(half).Take(days - half - 1).Sum(r => r.Length);
            return Cat(
                Ef(0x0504, Cat(Dtco.U16(oldest), Dtco.U16(newest), buffer)),
                Ef(0x0505, Cat(Dtco.U16(vehicles.Count), vehicles.SelectMany(v => v).ToArray())),
                Ef(0x0506, Cat(new[] { (byte)places.Count }, places.SelectMany(p => p).ToArray())));
        }

        /// <summary>Minute of the day and activity (0 rest, 1 available, 2 work, 3 driving) of each change.</summary>
        static List<KeyValuePair<int, int>> Activities(DateTime day)
        {
            var r = new Random((int)(day.Ticks / TimeSpan.TicksPerDay));
            var list = new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(0, 0) };
            int t = 300 + r.Next(180);
            void Add(int act, int minutes)
            {
                list.Add(new KeyValuePair<int, int>(t, act));
                t += minutes;
            }
            Add(2, 15 + r.Next(30));
            for (int b = 2 + r.Next(2); b > 0; b--)
            {
                Add(3, 60 + r.Next(120));
                Add(b % 2, 30 + r.Next(30));
            }
            Add(2, 15 + r.Next(30));
            Add(0, 0);
            return list;
        }

        /// <summary>The data of one elementary file and its 128-byte signature (here the data's SHA-1, repeated).</summary>
        static byte[] Ef(int id, byte[] data)
        {
            var hash = SHA1.Create().ComputeHash(data);
            return Cat(new[] { (byte)(id >> 8), (byte)id, (byte)0 }, Dtco.U16(data.Length), data, new[] { (byte)(id >> 8), (byte)id, (byte)1 }, Dtco.U16(128),
                Enumerable.Range(0, 128).Select(i => hash[i % hash.Length]).ToArray());
        }

        static byte[] Bcd(int v) => new[] { (byte)(v / 1000 % 10 << 4 | v / 100 % 10), (byte)(v / 10 % 10 << 4 | v % 10) };

        static byte[] U24(int v) => new[] { (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        static long Unix(DateTime utc) => (long)(utc - new DateTime(1970, 1, 1)).TotalSeconds;

        static byte[] Cat(params byte[][] parts) => parts.SelectMany(p => p).ToArray();
    }
}
