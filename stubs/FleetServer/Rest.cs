// Stand-in for the fleet back office's REST calls (API/APIManager.cs, CompressImageAndSend): login,
// app version check, VRN search/add, vehicle check list, upload, history, images. Answers carry the
// JSON shapes the app deserializes; what is sent is kept in the Store.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace FleetServer
{
    public static class Rest
    {
        // Codes the app compares with (its enums LOGIN_STATUS_CODE, NotificationAction, APICode).
        public const int LOGIN_SUCCESS = 1, LOGIN_FAILED = 0;
        public const int ACTION_SEARCH = 1, ACTION_ADD = 2;
        public const int VRN_PRESENT = 1, VRN_NOT_PRESENT = 2, EXPIRED_VRN = 3, NEW_VRN = 4, EXPIRED_VRN_CONTRACT = 5;
        // Vehicle check answers: Result 1 = done (search, upload, image); check data Result 0 = valid.
        const int OK = 1, FAILED = 0, DATA_OK = 0, DATA_FAILED = -1;

        static string S(JObject o, string name) => (string)o?.GetValue(name, StringComparison.OrdinalIgnoreCase);
        static int I(JObject o, string name) => (int?)o?.GetValue(name, StringComparison.OrdinalIgnoreCase) ?? 0;
        static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        public static object Login(Store store, JObject p, Broker broker)
        {
            var s = store.Settings;
            if (!s.Account.Equals(S(p, "accountName"), StringComparison.OrdinalIgnoreCase))
                return new { flag = LOGIN_FAILED, Message = "Account not found." };
            if (!s.User.Equals(S(p, "userId"), StringComparison.OrdinalIgnoreCase) || s.Password != S(p, "password"))
                return new { flag = LOGIN_FAILED, Message = "Wrong user name or password." };

            string token = store.TokenOf(s.Account, s.User);
            if (token == null)
            {
                token = Guid.NewGuid().ToString("N");
                store.State.Tokens[s.Account + "/" + s.User] = token;
                store.Save();
            }
            broker.DeclareDriverQueue(token);
            var last = store.State.LastCardDownload;
            return new
            {
                flag = LOGIN_SUCCESS,
                Message = "Login successful.",
                DriverName = s.DriverName,
                Privlege = s.PrivilegeValue,
                Upgrade = NewerVersion(s.AppVersion, S(p, "MobileAppVersion")) ? 1 : 0,
                token,
                userid = s.Broker.MessageUser,
                password = s.Broker.MessagePassword,
                server = s.Broker.Host,
                Port = s.Broker.Port,
                dtcoUser = s.Broker.DtcoUser,
                dtcoPassword = s.Broker.DtcoPassword,
                dtcoServer = s.Broker.Host,
                dtcoPort = s.Broker.Port,
                language = s.Language,
                LastDownloadDate = last,
                PlannedDownloadDate = last + s.CardDownloadIntervalDays * 86400L,
                MandatoryDownloadDate = last + s.CardMandatoryIntervalDays * 86400L,
                cardNumber = s.DriverCards
            };
        }

        /// <summary>True when the back office holds a newer version than the one the app runs.</summary>
        public static bool NewerVersion(string current, string app)
        {
            if (Version.TryParse(current, out var c) && Version.TryParse(app, out var a)) return c > a;
            return string.CompareOrdinal(current, app) > 0;
        }

        public static object VehicleAdd(Store store, JObject p)
        {
            string vrn = S(p, "VRN"), vin = S(p, "VIN"), error = "";
            int type = I(p, "Type"), result = FAILED;
            var v = store.FindVehicle(vrn);
            if (!store.KeyValid(S(p, "Key"))) error = "Invalid key.";
            else if (Store.Norm(vrn) == "") error = "No VRN.";
            else if (type == ACTION_SEARCH) result = v == null ? VRN_NOT_PRESENT : v.Active ? VRN_PRESENT : EXPIRED_VRN;
            else if (type != ACTION_ADD) error = "Unknown type.";
            else if (v != null && v.Active) { result = VRN_PRESENT; error = "VRN already present."; }
            else
            {
                result = v == null ? NEW_VRN : EXPIRED_VRN_CONTRACT;
                if (v == null)
                {
                    v = new Vehicle { VehicleID = store.State.Vehicles.Select(x => x.VehicleID).DefaultIfEmpty().Max() + 1, VRN = vrn.Trim(), VIN = vin };
                    store.State.Vehicles.Add(v);
                }
                v.ContractEnd = DateTime.Today.AddDays(store.Settings.ContractDays).ToString("yyyy-MM-dd");
                store.Save();
            }
            return new { Type = type, VRN = vrn, VIN = vin, Key = S(p, "Key"), ErrorMsg = error, Result = result };
        }

        public static object CheckVrn(Store store, JObject p)
        {
            var v = store.FindVehicle(S(p, "VRN"));
            bool ok = store.KeyValid(S(p, "key")) && v != null && v.Active;
            return new { Key = S(p, "key"), Result = ok ? OK : FAILED, ErrorMsg = ok ? "" : "VRN not found.", VehicleCheckID = 0, VehicleID = v?.VehicleID ?? 0, VRN = S(p, "VRN") };
        }

        static IEnumerable<JObject> ChecksOf(Store store, int vehicleId) =>
            store.State.Checks.Where(c => (int)c["VehicleID"] == vehicleId).OrderByDescending(c => (int)c["VehicleCheckID"]);

        /// <summary>The check list template for a vehicle; PrevResult is each point's status in its last check.</summary>
        public static object CheckList(Store store, JObject p)
        {
            string key = S(p, "key"), vrn = S(p, "VRN");
            var v = store.FindVehicle(vrn);
            if (!store.KeyValid(key) || v == null || !v.Active)
                return new { Key = key, VRN = vrn, Result = DATA_FAILED, ErrorMsg = "VRN not found." };
            var last = ChecksOf(store, v.VehicleID).FirstOrDefault();
            var points = store.Settings.CheckList.Select(t =>
            {
                var point = (JObject)t.DeepClone();
                var before = (last?["VehicleCheckParamList"] as JArray)?.OfType<JObject>().FirstOrDefault(x => I(x, "VehicleChkPointID") == I(t, "VehicleChkPointID"));
                point["PrevResult"] = before == null ? 0 : I(before, "VehcileCheckPointStatus");
                point["ImageName"] = null;
                return point;
            }).ToList();
            return new
            {
                Key = key, VRN = v.VRN, Result = DATA_OK, ErrorMsg = "", TemplateID = store.Settings.TemplateID,
                VehicleCheckID = 0, NoOfCheckPointParam = points.Count,
                LastDateOfVehicleChk = last == null ? 0 : (long?)last["EpochTime"] ?? (long)last["Received"],
                VehicleCheckParamList = points
            };
        }

        public static object UpdateCheckPoints(Store store, JObject data)
        {
            string key = S(data, "Key"), vrn = S(data, "VRN");
            var v = store.FindVehicle(vrn);
            if (!store.KeyValid(key) || v == null)
                return new { Key = key, Result = FAILED, ErrorMsg = v == null ? "VRN not found." : "Invalid key.", VehicleCheckID = 0, VehicleID = 0, VRN = vrn };
            int id = store.State.Checks.Select(c => (int)c["VehicleCheckID"]).DefaultIfEmpty().Max() + 1;
            data["VehicleCheckID"] = id;
            data["VehicleID"] = v.VehicleID;
            data["Received"] = Now;
            store.State.Checks.Add(data);
            store.Save();
            return new { Key = key, Result = OK, ErrorMsg = "", VehicleCheckID = id, VehicleID = v.VehicleID, VRN = vrn };
        }

        public static object History(Store store, JObject p)
        {
            var v = store.FindVehicle(S(p, "VRN"));
            var list = !store.KeyValid(S(p, "Key")) || v == null ? new List<object>() :
                ChecksOf(store, v.VehicleID).Select(c => (object)new { VehicleCheckID = (int)c["VehicleCheckID"], Epochtime = (long?)c["EpochTime"] ?? (long)c["Received"] }).ToList();
            return new { ListofLatestVehicleCheck = list };
        }

        /// <summary>One stored check; each point's PrevResult is its status in that check.</summary>
        public static object CompleteCheck(Store store, JObject p)
        {
            var check = store.KeyValid(S(p, "Key")) ? store.State.Checks.FirstOrDefault(c => (int)c["VehicleCheckID"] == I(p, "VehicleCheckID")) : null;
            if (check == null) return new { Key = S(p, "Key"), Result = DATA_FAILED, ErrorMsg = "Vehicle check not found.", VehicleCheckID = I(p, "VehicleCheckID") };
            var copy = (JObject)check.DeepClone();
            copy["Result"] = DATA_OK;
            copy["ErrorMsg"] = "";
            foreach (var point in (copy["VehicleCheckParamList"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
                point["PrevResult"] = I(point, "VehcileCheckPointStatus");
            return copy;
        }

        public static object Images(Store store, JObject p)
        {
            var dir = Path.Combine(store.Folder, "images", I(p, "VehicleCheckID").ToString());
            var images = !store.KeyValid(S(p, "Key")) || !Directory.Exists(dir) ? new List<object>() :
                new DirectoryInfo(dir).GetFiles().OrderBy(f => f.LastWriteTimeUtc).Select(f => (object)new { Image = Convert.ToBase64String(File.ReadAllBytes(f.FullName)), ImageName = f.Name }).ToList();
            return new { VehicleImages = images };
        }

        public static object UploadImage(Store store, Dictionary<string, (string FileName, byte[] Data)> form)
        {
            string F(string n) => form.TryGetValue(n, out var f) ? Encoding.UTF8.GetString(f.Data) : null;
            string key = F("key");
            int.TryParse(F("VehicleCheckID"), out int id);
            var check = store.State.Checks.FirstOrDefault(c => (int)c["VehicleCheckID"] == id);
            if (!store.KeyValid(key) || check == null || !form.TryGetValue("Image", out var image))
                return new { Key = key, Result = FAILED, ErrorMsg = check == null ? "Vehicle check not found." : "Invalid request.", VehicleCheckID = id, VRN = (string)check?["VRN"] };
            var name = Path.GetFileName(F("ImageName") ?? image.FileName ?? "image.jpg");
            File.WriteAllBytes(store.DataPath("images", id.ToString(), name), image.Data);
            return new { Key = key, Result = OK, ErrorMsg = "", VehicleCheckID = id, VRN = (string)check["VRN"] };
        }
    }
}
