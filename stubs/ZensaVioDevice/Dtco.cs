// ZensaVio device stand-in: the DTCO tachograph behind the adapter. It answers the K-line and
// download payloads (KWP): reads 22 DID -> 62 DID data, writes 2E -> 6E, routine control 31 ->
// 71 (remote HMI session and pairing from DTCO 3.0, manual entry, eject, countries, specific
// conditions, activity, printouts, warnings), DTCO keys BB -> FB with the LCD (FD02) of the
// DTCO menu (its transitions read from the app's menu graph file, its LCD rows from the data
// file), 19 -> 59, 10 -> 50 (session), and the driver card download 36 06 in 255-byte 76
// frames, each asked for by 83 76 + counter. Anything else gets 7F SID code. Values are encoded
// the way the app's decoders read them (DTCOHelper, BaseViewModel, ...); the state (cards,
// activities, pairings, clock, faults) changes with what the app sends.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace ZensaVioDevice
{
    /// <summary>
    /// Simulates the tachograph by dispatching each request on its first byte in Request to the
    /// read, write, routine, key and download handlers, which return the service byte plus 0x40
    /// with data, or 7F, the service and a code. The handlers share one mutable state: the two card
    /// slots, activities and their start times, clock and local offsets, faults, pairings, the HMI
    /// session flags, the menu position and the built card file. Connected clears the HMI flags and
    /// the card file on each new connection and starts the timer for a card inserted later, which
    /// Request moves into slot 1 once that time has passed. From version 3.0, routines with type 01
    /// are refused until F014 has authenticated and F011 has opened the session, and each must
    /// carry a checksum made with the session id. Frames 83 76 are answered only after 36 06 has
    /// built the card file on the same connection.
    /// </summary>
    public class Dtco
    {
        class Card
        {
            public string Number, Nation, Surname, Firstname;
            public int NationCode;
        }

        const int KEY_DOWN = 5, KEY_UP = 6, KEY_BACK = 7, KEY_OK = 8, PRINT = 0x5002, NO_DATA = 0x5000;
        static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");
        static readonly Random random = new Random();

        public DeviceData Data { get; }
        readonly int version, build;
        readonly Card[] cards = new Card[2];
        readonly int[] activity = new int[2];
        readonly DateTime[] activitySince = new DateTime[2];
        readonly List<byte> faults;
        TimeSpan clockOffset;
        int localHourRaw, localMinuteRaw;
        bool outOfScope, ferry;
        bool manualEntryPending;
        DateTime inserted, withdrawn, insertAt;
        Card later;

        readonly Dictionary<string, string> pairings = new Dictionary<string, string>();
        /// <summary>Where the DTCO keeps its pairings ("card=session" lines) while it is off, or null.</summary>
        readonly string pairingsFile;
        string pendingCard, hmiSession;
        uint ts74, ts30, pairToken;
        bool hmiAuthenticated, hmiOpen;

        byte[] cardFile;
        int ttlBlock;

        /// <summary>Menu state -> key -> the states the key leads to (successors, then predecessors).</summary>
        readonly Dictionary<int, Dictionary<int, List<int>>> menu = new Dictionary<int, Dictionary<int, List<int>>>();
        /// <summary>The states left since the standard display, oldest first.</summary>
        readonly List<int> history = new List<int>();
        int menuState, dayOffset;
        bool printUtc = true;

        public Dtco(DeviceData data, string pairingsFile = null)
        {
            Data = data;
            this.pairingsFile = pairingsFile;
            if (pairingsFile != null && File.Exists(pairingsFile))
            {
                foreach (var line in File.ReadAllLines(pairingsFile).Where(l => l.Contains("=")))
                {
                    pairings[line.Split('=')[0]] = line.Split('=')[1];
                }
            }
            var v = data.Str("dtco_version", "4.1.46").Split('.');
            version = int.Parse(v[0]) * 10 + int.Parse(v[1]);
            build = v.Length > 2 ? int.Parse(v[2]) : 0;
            for (int s = 0; s < 2; s++)
            {
                string p = "driver" + (s + 1) + "_";
                if (data.Has(p + "card"))
                {
                    cards[s] = new Card
                    {
                        Number = data.Str(p + "card"),
                        Nation = data.Str(p + "nation", "D"),
                        NationCode = Convert.ToInt32(data.Str(p + "nation_code", "0D"), 16),
                        Surname = data.Str(p + "surname"),
                        Firstname = data.Str(p + "firstname"),
                    };
                }
                activity[s] = data.Int(p + "activity");
                activitySince[s] = Now.AddMinutes(-data.Int(p + "activity_min"));
            }
            int offset = data.Has("utc_offset_min") ? data.Int("utc_offset_min") : (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMinutes;
            localHourRaw = 125 + offset / 60;
            localMinuteRaw = 125 + offset % 60;
            faults = data.Hex("faults").ToList();
            if (data.Has("driver1_insert_s"))
            {
                later = cards[0];
                cards[0] = null;
            }
            Inserted();
            if (data.Has("menu"))
            {
                LoadMenu(data.PathOf("menu"));
            }
            Program.Log($"DTCO {version / 10}.{version % 10}.{build}, card 1: {cards[0]?.Number ?? "none"}, card 2: {cards[1]?.Number ?? "none"}");
        }

        DateTime Now => DateTime.UtcNow + clockOffset;

        /// <summary>A new connection of the app: the remote HMI session has to be authenticated again.</summary>
        public void Connected()
        {
            hmiAuthenticated = hmiOpen = false;
            cardFile = null;
            if (Data.Has("utc_clock") && clockOffset == TimeSpan.Zero)
            {
                clockOffset = DateTime.ParseExact(Data.Str("utc_clock"), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) - DateTime.UtcNow;
            }
            if (later != null && insertAt == default(DateTime))
            {
                insertAt = DateTime.UtcNow.AddSeconds(Data.Num("driver1_insert_s"));
            }
        }

        /// <summary>The driver card came into slot 1 (manual_entry, withdrawn_hours apply to it).</summary>
        void Inserted()
        {
            inserted = Now;
            withdrawn = inserted.AddHours(-Data.Num("withdrawn_hours", 12));
            manualEntryPending = Data.Int("manual_entry") == 1 && cards[0] != null;
        }

        public byte[] Request(byte[] req)
        {
            if (later != null && insertAt != default(DateTime) && DateTime.UtcNow >= insertAt)
            {
                cards[0] = later;
                later = null;
                Inserted();
                Program.Log($"card {cards[0].Number} inserted into slot 1");
            }
            switch (req[0])
            {
                case 0x22: return req.Length == 3 ? Read(req[1] << 8 | req[2]) : Neg(0x22, 0x13);
                case 0x2E: return Write(req);
                case 0x31: return Routine(req);
                case 0xBB: return Key(req);
                case 0x19: return Cat(0x59, 0x02, 0xFD);
                case 0x10: return req.Length == 2 ? Cat(0x50, req[1]) : Neg(0x10, 0x13);
                case 0x36: return StartDownload(req);
                case 0x83: return NextDownload(req);
                default: return Neg(req[0], 0x11);
            }
        }

        // ---------------------------------------------------------------- reads and writes

        byte[] Read(int did)
        {
            int slot = did == 0xF917 || did == 0xF932 || did == 0xFE05 || did == 0xF933 || did == 0xF904 || did == 0xF928 ? 1 : 0;
            var card = cards[slot];
            switch (did)
            {
                case 0xF930:
                case 0xF933: return Pos(did, card != null ? 1 : 0);
                case 0xF903:
                case 0xF904: return Pos(did, activity[slot]);
                case 0xF927:
                case 0xF928: return Pos(did, U16((int)(Now - activitySince[slot]).TotalMinutes));
                case 0xF916:
                case 0xF917: return card == null ? Neg(0x22, 0x22) : Pos(did, Text(card.Nation, 3), Text(card.Number, 16));
                case 0xF931:
                case 0xF932: return card == null ? Neg(0x22, 0x22) : Pos(did, Cat(1), Text(card.Surname, 35), Cat(1), Text(card.Firstname, 35));
                case 0xFE04:
                case 0xFE05: return Pos(did, FullCardId(slot));
                case 0xF97E: return Pos(did, Cat(1), Text(Data.Str("vrn"), 13));
                case 0xF190: return Pos(did, Text(Data.Str("vin"), 17));
                case 0xF18C: return Pos(did, Text(Data.Str("ecu_serial"), Data.Str("ecu_serial").Length));
                case 0xF194: return Pos(did, 0, version / 10, version % 10);
                case 0xF195: return Pos(did, 0, 0, 0, build / 10 << 4 | build % 10);
                case 0xF90B: return Pos(did, Time());
                case 0xFE13: return Pos(did, Data.Int("remote_control", 1));
                case 0xF936: return Pos(did, outOfScope ? 1 : 0);
                case 0xF902: return Pos(did, Data.Int("speed"), 0);
                case 0xF905: return Pos(did, Data.Int("speed") > 0 ? 1 : 0);
                case 0xFE00: return Pos(did, 1);
                case 0xFD14:
                case 0xFD15:
                case 0xFD16: return Pos(did, 0, 1);
                case 0xFD01: return Pos(did, U16((int)Math.Round(Data.Num("voltage_a1") * 10)), U16((int)Math.Round(Data.Num("voltage_a2") * 10)));
                case 0xFD02: return Lcd();
                case 0xF938: return card == null ? Neg(0x22, 0x22) : Pos(did, U16(Data.Int("cumulated_driving")));
                case 0xFD8D:
                    return card == null ? Neg(0x22, 0x22) : Pos(did, Data.Ints("counter16").Take(15).SelectMany(U16).ToArray(),
                        U16((Data.Int("reduced_rests") & 7) << 3 | Data.Int("extended_days") & 7));
                case 0xFD8E:
                    var q1 = Data.Ints("quarirex1");
                    return card == null ? Neg(0x22, 0x22) : Pos(did, U16(q1[0]), Cat(q1[1]));
                case 0xFD8F:
                    var q2 = Data.Ints("quarirex2");
                    return card == null ? Neg(0x22, 0x22) : Pos(did, q2.Take(7).SelectMany(U16).ToArray(), Cat(q2[7], q2[8]), U16(q2[9]), U16(q2[10]));
                case 0xFD48: return Pos(did, new[] { "FD09", "F003", "FD7D.0", "FE70" }.Where(p => Data.Has("can." + p)).SelectMany(p => Cat(0, Convert.ToInt32(p.Substring(0, 2), 16), Convert.ToInt32(p.Substring(2, 2), 16))).ToArray());
                case 0xFD49: return Can(did, "FD09");
                case 0xFD4A: return Can(did, "F003");
                case 0xFD4B:
                    ttlBlock = (ttlBlock + 1) % 4;
                    return Can(did, "FD7D." + (ttlBlock + 3) % 4);
                case 0xFD4C: return Can(did, "FE70");
                case 0xF912: return Pos(did, U32((long)Math.Round(Data.Num("odometer_km") * 200)));
                case 0xF913: return Pos(did, U32((long)Math.Round(Data.Num("trip_km") * 200)));
                case 0xF95A: return Pos(did, U16((int)Math.Round(Data.Num("engine_rpm") * 8)));
                case 0xFDA0: return Pos(did, U16((int)Math.Round(Data.Num("ims_speed") * 8)));
                default: return Neg(0x22, 0x31);
            }
        }

        byte[] Can(int did, string pgn) => Data.Has("can." + pgn) ? Pos(did, Data.Hex("can." + pgn)) : Neg(0x22, 0x31);

        /// <summary>Card type (1 = driver card), issuing nation, card number; no card: 00 and FF.</summary>
        byte[] FullCardId(int slot)
        {
            var c = cards[slot];
            return c == null ? Cat(0).Concat(Enumerable.Repeat((byte)0xFF, 17)).ToArray() : Cat(Cat(1, c.NationCode), Text(c.Number, 16));
        }

        /// <summary>
        /// J1939 time and date: seconds x4, minutes, hours, month, day x4 (+1 per 6 h), year - 1985,
        /// local minute offset + 125, local hour offset + 125.
        /// </summary>
        byte[] Time()
        {
            var t = Now;
            return Cat(t.Second * 4, t.Minute, t.Hour, t.Month, (t.Day - 1) * 4 + 1 + t.Hour / 6, t.Year - 1985, localMinuteRaw, localHourRaw);
        }

        byte[] Write(byte[] req)
        {
            int did = req.Length >= 4 ? req[1] << 8 | req[2] : 0;
            if (did == 0xF90D)
            {
                localMinuteRaw = req[3];
                Program.Log($"local time offset now {localHourRaw - 125} h {localMinuteRaw - 125} min");
            }
            else if (did == 0xFE07 && req.Length == 11)
            {
                try
                {
                    var t = new DateTime(req[8] + 1985, req[6], (req[7] + 3) / 4, req[5], req[4], req[3] / 4, DateTimeKind.Utc);
                    clockOffset = t - DateTime.UtcNow;
                    localMinuteRaw = req[9];
                    localHourRaw = req[10];
                    Program.Log($"UTC time set to {t:yyyy-MM-dd HH:mm:ss}");
                }
                catch (ArgumentException)
                {
                    return Neg(0x2E, 0x31);
                }
            }
            else
            {
                return Neg(0x2E, 0x31);
            }
            return Cat(0x6E, req[1], req[2]);
        }

        // ---------------------------------------------------------------- routine control

        byte[] Routine(byte[] req)
        {
            if (version < 22)
            {
                return Neg(0x31, 0x11);
            }
            if (req.Length < 4)
            {
                return Neg(0x31, 0x13);
            }
            int type = req[1], id = req[2] << 8 | req[3];
            var args = req.Skip(4).ToArray();
            if (id >= 0xF011 && id <= 0xF014)
            {
                return version < 30 ? Neg(0x31, 0x31) : Hmi(type, id, req, args);
            }
            if (version >= 30 && type == 1)
            {
                // From DTCO 3.0 a remote command needs the open HMI session and ends with the
                // DTCO time stamp and the checksum made with the session id.
                if (!hmiOpen)
                {
                    return Neg(0x31, 0x22);
                }
                if (!Signed(req, hmiSession))
                {
                    Program.Log("command checksum does not match the session");
                    return Neg(0x31, 0x35);
                }
                args = args.Take(args.Length - 8).ToArray();
            }
            int slot = Arg(args, 0);
            bool noCard = slot > 1 || cards[slot] == null;
            switch (id)
            {
                case 0xF000: return ManualEntry(type, args);
                case 0xF001:
                    if (noCard)
                    {
                        return Neg(0x31, 0x22);
                    }
                    Program.Log($"card {cards[slot].Number} ejected from slot {slot + 1}, country {Arg(args, 1):X2}, print mode {Arg(args, 3):X2}");
                    Eject(slot);
                    return Pos71(type, id);
                case 0xF002:
                    if (type == 3)
                    {
                        return Pos71(type, id, faults.ToArray());
                    }
                    faults.Clear();
                    Program.Log("warnings acknowledged");
                    return Pos71(type, id);
                case 0xF003:
                    if (noCard)
                    {
                        return Neg(0x31, 0x22);
                    }
                    Program.Log($"{(Arg(args, 1) == 0 ? "begin" : "end")} country {Arg(args, 2):X2} region {Arg(args, 3):X2} entered for slot {slot + 1}");
                    return Pos71(type, id);
                case 0xF004:
                    int condition = Arg(args, 0);
                    if (condition < 1 || condition > 4)
                    {
                        return Neg(0x31, 0x31);
                    }
                    outOfScope = condition == 1 || (outOfScope && condition != 2);
                    ferry = condition == 3 || (ferry && condition != 4);
                    Program.Log($"specific condition {condition}: out of scope {outOfScope}, ferry/train {ferry}");
                    return Pos71(type, id);
                case 0xF005:
                    int act = Arg(args, 1);
                    if (noCard)
                    {
                        return Neg(0x31, 0x22);
                    }
                    if (act > 2 || Data.Int("speed") > 0)
                    {
                        return Neg(0x31, 0x31);
                    }
                    SetActivity(slot, act);
                    return Pos71(type, id);
                case 0xF010: return Printout(type, args);
                default: return Neg(0x31, 0x31);
            }
        }

        /// <summary>
        /// Remote HMI session (DTCO 3.0 and later). F013 pairs the card: the DTCO shows a token and
        /// answers two values; the app makes the session id from them and the token the driver
        /// types. F014 authenticates with card, time stamp and checksum; F011 reads (03) and opens
        /// (01) the session, F012 closes it.
        /// </summary>
        byte[] Hmi(int type, int id, byte[] req, byte[] args)
        {
            string card = cards[0] == null ? null : Program.Hex(FullCardId(0));
            string sent = args.Length >= 18 ? Program.Hex(args.Take(18).ToArray()) : "";
            switch (type << 16 | id)
            {
                case 0x1F013:
                    if (card == null || sent != card)
                    {
                        return Neg(0x31, 0x22);
                    }
                    pendingCard = card;
                    ts74 = Random32();
                    ts30 = Random32();
                    pairToken = Data.Has("hmi_token") ? Convert.ToUInt32(Data.Str("hmi_token"), 16) : Random32();
                    Program.Log($"DTCO display: pairing token {pairToken:X8}");
                    return Pos71(type, id, Cat(0), U32(ts74), U32(ts30));
                case 0x1F014:
                    if (card == null)
                    {
                        return Neg(0x31, 0x22);
                    }
                    var known = new List<string>();
                    if (pairings.TryGetValue(card, out var paired))
                    {
                        known.Add(paired);
                    }
                    if (pendingCard == card)
                    {
                        known.Add(SessionId(ts74, ts30, pairToken));
                    }
                    string sid = sent == card && args.Length == 26 ? known.FirstOrDefault(k => Signed(req, k)) : null;
                    if (sid == null)
                    {
                        Program.Log("HMI authentication refused (wrong token or unknown session)");
                        return Neg(0x31, 0x35);
                    }
                    pairings[card] = hmiSession = sid;
                    if (pairingsFile != null)
                    {
                        File.WriteAllLines(pairingsFile, pairings.Select(pair => pair.Key + "=" + pair.Value));
                    }
                    pendingCard = null;
                    hmiAuthenticated = true;
                    Program.Log("HMI session authenticated");
                    return Pos71(type, id);
                case 0x3F011: return Pos71(type, id, Cat(hmiOpen ? 0x10 : 0x00));
                case 0x1F011:
                    if (!hmiAuthenticated)
                    {
                        return Neg(0x31, 0x22);
                    }
                    hmiOpen = true;
                    return Pos71(type, id);
                case 0x1F012:
                    hmiOpen = false;
                    return Pos71(type, id);
                default: return Neg(0x31, 0x12);
            }
        }

        /// <summary>
        /// Manual entry (F000). Results 03 00: 7F3124 while entries are due, else 20 (stored);
        /// 02 00: status (10 = entries due), last withdrawal and insertion (seconds); 01 00: still
        /// due. Start 01: slot, count, count x (time, activity), 01, start time, 00, country, region.
        /// </summary>
        byte[] ManualEntry(int type, byte[] args)
        {
            int sub = Arg(args, 0);
            if (type == 3)
            {
                if (sub == 3)
                {
                    return manualEntryPending ? Neg(0x31, 0x24) : Pos71(type, 0xF000, Cat(3, 0x20));
                }
                if (cards[0] == null || sub < 1 || sub > 2)
                {
                    return Neg(0x31, sub < 1 || sub > 2 ? 0x31 : 0x22);
                }
                int status = manualEntryPending ? 0x10 : 0x00;
                return sub == 1 ? Pos71(type, 0xF000, Cat(1, status)) : Pos71(type, 0xF000, Cat(2, status), U32(Unix(withdrawn)), U32(Unix(inserted)));
            }
            int count = Arg(args, 1);
            if (sub > 1 || cards[sub] == null || !manualEntryPending)
            {
                return Neg(0x31, 0x22);
            }
            if (args.Length != 2 + 5 * count + 8)
            {
                return Neg(0x31, 0x13);
            }
            for (int i = 0; i < count; i++)
            {
                var at = DateTimeOffset.FromUnixTimeSeconds((uint)(args[2 + 5 * i] << 24 | args[3 + 5 * i] << 16 | args[4 + 5 * i] << 8 | args[5 + 5 * i]));
                Program.Log($"manual entry {i + 1}: {at:yyyy-MM-dd HH:mm} UTC activity {args[6 + 5 * i]}");
            }
            manualEntryPending = false;
            return Pos71(type, 0xF000);
        }

        /// <summary>
        /// Printouts (F010). 01 type: the days that can be printed (oldest, newest, seconds);
        /// 02 type time [day]: print; results: printer status 00.
        /// </summary>
        byte[] Printout(int type, byte[] args)
        {
            if (type == 3)
            {
                return Pos71(type, 0xF010, Cat(0));
            }
            int kind = Arg(args, 1), driver = kind >= 1 && kind <= 6 ? (kind - 1) % 2 : -1;
            if (driver >= 0 && cards[driver] == null)
            {
                return Neg(0x31, 0x22);
            }
            var today = Now.Date;
            switch (Arg(args, 0))
            {
                case 1: return Pos71(type, 0xF010, Cat(1, kind), U32(Unix(today.AddDays(1 - Data.Int("card_days", 7)))), U32(Unix(today)));
                case 2:
                    Program.Log($"printing type {kind:X2}, time {Arg(args, 2):X2}{(args.Length > 3 ? ", day " + Program.Hex(args.Skip(3).ToArray()) : "")}");
                    return Pos71(type, 0xF010, Cat(2));
                default: return Neg(0x31, 0x31);
            }
        }

        void Eject(int slot)
        {
            cards[slot] = null;
            if (slot == 0)
            {
                manualEntryPending = hmiAuthenticated = hmiOpen = false;
            }
        }

        void SetActivity(int slot, int act)
        {
            activity[slot] = act;
            activitySince[slot] = Now;
            Program.Log($"driver {slot + 1} activity now {act}");
        }

        static string SessionId(uint ts74, uint ts30, uint token)
        {
            return (ts74 ^ token).ToString("x8") + (ts30 ^ token).ToString("x8");
        }

        /// <summary>The last 4 bytes are the CRC of the bytes before them followed by the session id.</summary>
        static bool Signed(byte[] req, string sessionId)
        {
            if (sessionId == null || req.Length < 12)
            {
                return false;
            }
            var body = req.Take(req.Length - 4).Concat(DeviceData.Bytes(sessionId));
            uint sum = (uint)(req[req.Length - 4] << 24 | req[req.Length - 3] << 16 | req[req.Length - 2] << 8 | req[req.Length - 1]);
            return Crc32(body) == sum;
        }

        /// <summary>CRC-32 as the app's CRC class with Parameters.CRC32: reflected 04C11DB7, init 0, no final XOR.</summary>
        static uint Crc32(IEnumerable<byte> data)
        {
            uint crc = 0;
            foreach (var b in data)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                {
                    crc = (crc & 1) != 0 ? crc >> 1 ^ 0xEDB88320 : crc >> 1;
                }
            }
            return crc;
        }

        static uint Random32()
        {
            lock (random)
            {
                return (uint)random.Next(1 << 16) << 16 | (uint)random.Next(1 << 16);
            }
        }

        // ---------------------------------------------------------------- keys and LCD

        /// <summary>Keys BB 01 xx: 01/04 activity driver 1/2, 02/03 eject, 05 down, 06 up, 07 back, 08 ok.</summary>
        byte[] Key(byte[] req)
        {
            int key = req.Length == 3 && req[1] == 1 ? req[2] : 0;
            switch (key)
            {
                case 1:
                case 4:
                    int slot = key == 1 ? 0 : 1;
                    if (activity[slot] != 3)
                    {
                        SetActivity(slot, activity[slot] == 2 ? 1 : activity[slot] == 1 ? 0 : 2);
                    }
                    break;
                case 2:
                case 3:
                    if (cards[key - 2] != null)
                    {
                        Program.Log($"card {cards[key - 2].Number} ejected from slot {key - 1}");
                        Eject(key - 2);
                    }
                    break;
                case KEY_DOWN:
                case KEY_UP:
                case KEY_BACK:
                case KEY_OK:
                    MenuKey(key);
                    break;
                default:
                    return Neg(0xBB, 0x31);
            }
            return Cat(0xFB, 1, key);
        }

        /// <summary>
        /// The menu graph of the app (menu_state_model_data.xml): per state its successors and
        /// predecessors, each with the key (buttCmd BB01xx) that leads there. The LCD rows of a
        /// state are the data line lcd.ID=row1|row2.
        /// </summary>
        void LoadMenu(string path)
        {
            var doc = new XmlDocument();
            doc.Load(path);
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                var idNode = node.SelectSingleNode("state_id");
                if (idNode == null)
                {
                    continue;
                }
                int id = Convert.ToInt32(idNode.Attributes[0].Value, 16);
                var ways = new Dictionary<int, List<int>>();
                foreach (XmlNode way in node.SelectNodes("successors/*[@buttCmd] | predecessors/*[@buttCmd]"))
                {
                    int key = Convert.ToInt32(way.Attributes["buttCmd"].Value.Substring(4), 16);
                    if (!ways.ContainsKey(key))
                    {
                        ways[key] = new List<int>();
                    }
                    ways[key].Add(Convert.ToInt32(way.Attributes["name"].Value, 16));
                }
                menu[id] = ways;
                if (!Data.Has($"lcd.{id:X4}"))
                {
                    Program.Log($"menu state {id:X4} has no lcd.{id:X4} line");
                }
            }
        }

        string[] Rows(int state) => (Data.Str($"lcd.{state:X4}") + "|").Split('|');

        /// <summary>
        /// A key goes where the graph says; of several states (predecessors) the one left last. A
        /// key with no way out changes the day ({day}) or the time base ({utc}) of the state.
        /// </summary>
        void MenuKey(int key)
        {
            if (!menu.TryGetValue(menuState, out var ways))
            {
                return;
            }
            if (ways.TryGetValue(key, out var to))
            {
                int next = to.OrderByDescending(s => history.LastIndexOf(s)).First();
                int main = history.LastOrDefault(s => s >= 0x0200 && s <= 0x0400);
                if (next == PRINT && (main == 0x0200 && cards[0] == null || main == 0x0300 && cards[1] == null))
                {
                    next = NO_DATA;
                }
                if (next == PRINT)
                {
                    Program.Log($"printing: {Rows(history.LastOrDefault())[0]}, day {Now.Date.AddDays(dayOffset):yyyy-MM-dd}, {(printUtc ? "UTC" : "local time")}");
                }
                if (next == 0)
                {
                    history.Clear();
                }
                else
                {
                    history.Add(menuState);
                }
                dayOffset = Rows(next)[1].Contains("{day}") ? 0 : dayOffset;
                printUtc = Rows(next)[1].Contains("{utc}") || printUtc;
                menuState = next;
            }
            else if (Rows(menuState)[1].Contains("{day}"))
            {
                dayOffset = Math.Min(0, dayOffset + (key == KEY_UP ? 1 : -1));
            }
            else if (Rows(menuState)[1].Contains("{utc}"))
            {
                printUtc = !printUtc;
            }
        }

        /// <summary>
        /// 62 FD 02 and 247 bytes: the 2 x 16 LCD cells (2-byte codes, ASCII + 0x100, activity
        /// symbols 0x180 + activity) at reply bytes 123..186, the menu state (little-endian) at 193.
        /// </summary>
        byte[] Lcd()
        {
            var reply = new byte[250];
            reply[0] = 0x62;
            reply[1] = 0xFD;
            reply[2] = 0x02;
            var rows = Rows(menuState);
            var cells = Cells(rows[0]).Concat(Cells(rows[1])).ToArray();
            for (int i = 0; i < 32; i++)
            {
                reply[123 + 2 * i] = (byte)(cells[i] >> 8);
                reply[124 + 2 * i] = (byte)cells[i];
            }
            reply[193] = (byte)menuState;
            reply[194] = (byte)(menuState >> 8);
            return reply;
        }

        IEnumerable<int> Cells(string template)
        {
            var local = Now.AddHours(localHourRaw - 125).AddMinutes(localMinuteRaw - 125);
            var cells = new List<int>();
            for (int i = 0; i < template.Length; i++)
            {
                int end = template[i] == '{' ? template.IndexOf('}', i) : -1;
                string text = template[i].ToString();
                if (end > 0)
                {
                    string name = template.Substring(i + 1, end - i - 1);
                    i = end;
                    switch (name)
                    {
                        case "act1": cells.Add(0x180 + activity[0]); continue;
                        case "act2": cells.Add(0x180 + activity[1]); continue;
                        case "time": text = local.ToString("HH:mm"); break;
                        case "speed": text = Data.Int("speed").ToString().PadLeft(3); break;
                        case "card1": text = cards[0] != null ? "C" : " "; break;
                        case "card2": text = cards[1] != null ? "C" : " "; break;
                        case "day": text = Now.Date.AddDays(dayOffset).ToString("dd.MM.yy"); break;
                        case "utc": text = printUtc ? "UTC" : "local time"; break;
                    }
                }
                cells.AddRange(text.Select(c => c >= 0x20 && c < 0x7F ? 0x100 + c : 0x13F));
            }
            return cells.Concat(Enumerable.Repeat(0x120, 16)).Take(16);
        }

        // ---------------------------------------------------------------- card download

        byte[] StartDownload(byte[] req)
        {
            if (req.Length < 2 || req[1] != 6)
            {
                return Neg(0x36, 0x31);
            }
            if (cards[0] == null)
            {
                return Neg(0x36, 0x22);
            }
            cardFile = CardFile.Build(Now, Data.Int("card_days", 7), Data.Str("vrn"), Convert.ToInt32(Data.Str("country_code", "0D"), 16), Data.Num("odometer_km"));
            Program.Log($"card download: {cardFile.Length} bytes in {cardFile.Length / 251 + 1} frames, sha1 {Program.Hex(System.Security.Cryptography.SHA1.Create().ComputeHash(cardFile), "")}");
            return DownloadFrame(1);
        }

        byte[] NextDownload(byte[] req)
        {
            int n = req.Length == 4 && req[1] == 0x76 ? req[2] << 8 | req[3] : 0;
            return cardFile == null || n < 1 || n > cardFile.Length / 251 + 1 ? Neg(0x83, 0x31) : DownloadFrame(n);
        }

        /// <summary>76 06, the frame counter (from 1), then up to 251 bytes; a shorter frame is the last.</summary>
        byte[] DownloadFrame(int n) => Cat(Cat(0x76, 6, n >> 8, n), cardFile.Skip((n - 1) * 251).Take(251).ToArray());

        // ---------------------------------------------------------------- helpers

        static int Arg(byte[] args, int i) => i < args.Length ? args[i] : 0;

        static long Unix(DateTime utc) => (long)(utc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;

        static byte[] Neg(int sid, int code) => Cat(0x7F, sid, code);

        static byte[] Pos(int did, params int[] data) => Cat(Cat(0x62, did >> 8, did), Cat(data));

        static byte[] Pos(int did, params byte[][] parts) => Cat(Cat(0x62, did >> 8, did), parts.SelectMany(p => p).ToArray());

        static byte[] Pos71(int type, int id, params byte[][] parts) => Cat(Cat(0x71, type, id >> 8, id), parts.SelectMany(p => p).ToArray());

        static byte[] Cat(params int[] b) => b.Select(x => (byte)x).ToArray();

        static byte[] Cat(byte[] a, byte[] b) => a.Concat(b).ToArray();

        public static byte[] U16(int v) => Cat(v >> 8, v);

        public static byte[] U32(long v) => Cat((int)(v >> 24), (int)(v >> 16), (int)(v >> 8), (int)v);

        /// <summary>ISO-8859-1 text padded with spaces (or cut) to the given length.</summary>
        public static byte[] Text(string s, int length) => Latin1.GetBytes((s ?? "").PadRight(length).Substring(0, length));
    }
}
