// Stand-in for the fleet back office: its settings (settings.json, read once at start) and what it
// keeps between calls (state.json in the data folder: login tokens, vehicles, vehicle checks,
// card uploads, last card download), written after every change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FleetServer
{
    public class BrokerSettings
    {
        public string Host, VirtualHost, MessageUser, MessagePassword, DtcoUser, DtcoPassword, BackOfficeUser, BackOfficePassword;
        public int Port;
    }

    public class Vehicle
    {
        public int VehicleID;
        public string VRN, VIN, ContractEnd;

        public bool Active => DateTime.TryParse(ContractEnd, out var end) && end.Date >= DateTime.Today;
    }

    public class Settings
    {
        public int Port, CardLastDownloadDaysAgo, CardDownloadIntervalDays, CardMandatoryIntervalDays, ContractDays, TemplateID;
        public string DataFolder, Account, User, Password, DriverName, Language, AppVersion, DispatcherName;
        public List<string> DriverCards = new List<string>(), Privileges = new List<string>();
        public BrokerSettings Broker;
        public List<Vehicle> Vehicles = new List<Vehicle>();
        public List<JObject> CheckList = new List<JObject>();

        /// <summary>Bit order of OnlineUserInfo.ParsePrivilege: bit 0 Messaging up to bit 14.</summary>
        static readonly string[] PrivilegeBits = { "Messaging", "QUARIREXCounter", "QUARIREXCounterDataSend", "RemoteControl", "Calendar", "DriverCardDownload", "VehicleCheck", "Setting", "GPSPosition", "TPMS", "VDS", "DMM", "Communicator", "Mapping", "MassMemoryDownload" };

        public int PrivilegeValue => Privileges.Select(p => Array.FindIndex(PrivilegeBits, b => b.Equals(p, StringComparison.OrdinalIgnoreCase)))
                                               .Where(i => i >= 0).Aggregate(0, (v, i) => v | (1 << i));

        public bool Has(string privilege) => Privileges.Any(p => p.Equals(privilege, StringComparison.OrdinalIgnoreCase));

        public static Settings Load(string path) => JsonConvert.DeserializeObject<Settings>(File.ReadAllText(path));
    }

    public class CardUpload
    {
        public string Ticket, FileName, Account, User, DriverCard;
        public int Size, ReadInWith;
        public long Time;
    }

    public class State
    {
        public Dictionary<string, string> Tokens = new Dictionary<string, string>();
        public long LastCardDownload;
        public List<Vehicle> Vehicles;
        /// <summary>Each vehicle check as the app sent it, plus VehicleCheckID, VehicleID and Received.</summary>
        public List<JObject> Checks = new List<JObject>();
        public List<CardUpload> Uploads = new List<CardUpload>();
    }

    public class Store
    {
        public readonly Settings Settings;
        public readonly State State;
        public readonly string Folder;
        string file => Path.Combine(Folder, "state.json");

        public Store(Settings settings, string folder)
        {
            Settings = settings;
            Folder = folder;
            Directory.CreateDirectory(folder);
            State = File.Exists(file) ? JsonConvert.DeserializeObject<State>(File.ReadAllText(file)) : new State();
            if (State.Vehicles == null)
            {
                State.Vehicles = settings.Vehicles;
                for (int i = 0; i < State.Vehicles.Count; i++) State.Vehicles[i].VehicleID = i + 1;
            }
            if (State.LastCardDownload == 0)
            {
                State.LastCardDownload = DateTimeOffset.UtcNow.AddDays(-settings.CardLastDownloadDaysAgo).ToUnixTimeSeconds();
            }
            Save();
        }

        public void Save()
        {
            lock (this) File.WriteAllText(file, JsonConvert.SerializeObject(State, Formatting.Indented));
        }

        public static string Norm(string vrn) => new string((vrn ?? "").Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();

        public Vehicle FindVehicle(string vrn) => State.Vehicles.FirstOrDefault(v => Norm(v.VRN) == Norm(vrn) && Norm(vrn) != "");

        public bool KeyValid(string key) => !string.IsNullOrEmpty(key) && State.Tokens.ContainsValue(key);

        public string TokenOf(string account, string user) => State.Tokens.TryGetValue(account + "/" + user, out var t) ? t : null;

        public string DataPath(params string[] parts)
        {
            var path = Path.Combine(new[] { Folder }.Concat(parts).ToArray());
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return path;
        }
    }
}
