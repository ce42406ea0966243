// Stand-in for the smaller Android namespaces the app calls: Android.Manifest and Android.Resource
// (framework ids), Media (audio volumes, the notification ringtone prints "[sound] ..."), Locations (a
// GPS that is on but has no fix), Util, Provider.Settings and Net.Uri, plus the namespaces the Droid
// files import without calling anything in them.
using System;
using Android.Content;
using Android.OS;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string Camera = "android.permission.CAMERA";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }

    public static class Resource
    {
        public static class Id { public const int Home = 16908332; }
        public static class Color { public const int Transparent = 17170445; }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string value;
        Uri(string value) { this.value = value; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public override string ToString() => value;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionBluetoothSettings = "android.settings.BLUETOOTH_SETTINGS";
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
    }
}

namespace Android.Util
{
    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3 }

    /// <summary>The screen of the phone: 1080 x 1920 pixels at density 3 (360 x 640 dp).</summary>
    public sealed class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; } = 3;
        public float ScaledDensity { get; } = 3;
        public int DensityDpi { get; } = 480;
        public int WidthPixels { get; } = 1080;
        public int HeightPixels { get; } = 1920;
    }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Dip: return value * metrics.Density;
                case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
                case ComplexUnitType.Pt: return value * metrics.DensityDpi / 72f;
                default: return value;
            }
        }
    }

    /// <summary>Logcat: written to standard error.</summary>
    public static class Log
    {
        public static int Debug(string tag, string msg) { Console.Error.WriteLine("D/" + tag + ": " + msg); return 0; }
    }
}

namespace Android.Media
{
    public enum Stream { VoiceCall = 0, System = 1, Ring = 2, Music = 3, Alarm = 4, Notification = 5 }

    [Flags]
    public enum VolumeNotificationFlags { None = 0, ShowUi = 1, PlaySound = 4 }

    public enum RingtoneType { Ringtone = 1, Notification = 2, Alarm = 4 }

    public sealed class AudioManager : Java.Lang.Object
    {
        internal static AudioManager Instance { get; } = new AudioManager();

        public int GetStreamMaxVolume(Stream streamType) => 15;
        public void SetStreamVolume(Stream streamType, int index, VolumeNotificationFlags flags) { }
    }

    public sealed class Ringtone : Java.Lang.Object
    {
        readonly Net.Uri uri;
        internal Ringtone(Net.Uri uri) { this.uri = uri; }
        public void Play() => Console.WriteLine("[sound] " + uri);
    }

    public static class RingtoneManager
    {
        public static Net.Uri GetDefaultUri(RingtoneType type) =>
            Net.Uri.Parse("content://settings/system/" + (type == RingtoneType.Notification ? "notification_sound" : type == RingtoneType.Alarm ? "alarm_alert" : "ringtone"));

        public static Ringtone GetRingtone(Context context, Net.Uri uri) => new Ringtone(uri);
    }
}

namespace Android.Locations
{
    public enum Availability { OutOfService = 0, TemporarilyUnavailable = 1, Available = 2 }

    public sealed class Location : Java.Lang.Object
    {
        public float Accuracy { get; set; }
        public double Altitude { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public float Speed { get; set; }
    }

    public interface ILocationListener
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
        void OnStatusChanged(string provider, Availability status, Bundle extras);
    }

    /// <summary>The location service of a phone whose providers are on but have no fix yet: no location is known or reported.</summary>
    public sealed class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";

        internal static LocationManager Instance { get; } = new LocationManager();

        public bool IsProviderEnabled(string provider) => provider == GpsProvider || provider == NetworkProvider;
        public Location GetLastKnownLocation(string provider) => null;
        public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener) { }
        public void RemoveUpdates(ILocationListener listener) { }
    }
}

namespace Android.Hardware
{
    public enum SensorDelay { Fastest = 0, Game = 1, Ui = 2, Normal = 3 }
}

// Namespaces the Droid files import without calling anything in them.
namespace Android.Hardware.Fingerprints { public sealed class FingerprintManager : Java.Lang.Object { FingerprintManager() { } } }
namespace Android.Security.Keystore { public static class KeyProperties { } }
namespace Android.InputMethodServices { public class KeyboardView : Java.Lang.Object { KeyboardView() { } } }
namespace Android.Views.InputMethods { public sealed class InputMethodManager : Java.Lang.Object { InputMethodManager() { } } }
namespace AndroidX.Core.View { public static class ViewCompat { } }

namespace Android.Net
{
    using System.Linq;
    using System.Net;

    /// <summary>
    /// The phone's name resolution: TACHO_HOSTS ("host=http://127.0.0.1:port;...") sends the app's
    /// http(s)://host requests to the loopback URL with the same path and query.
    /// </summary>
    static class LoopbackHosts
    {
        sealed class Creator : IWebRequestCreate
        {
            readonly System.Uri target;
            public Creator(System.Uri target) { this.target = target; }
            public WebRequest Create(System.Uri uri) => WebRequest.CreateDefault(new System.Uri(target, uri.PathAndQuery));
        }

        static bool registered;

        public static void Register()
        {
            if (registered) return;
            registered = true;
            foreach (var entry in (Environment.GetEnvironmentVariable("TACHO_HOSTS") ?? "").Split(';').Select(e => e.Trim()).Where(e => e.Contains("=")))
            {
                var host = entry.Substring(0, entry.IndexOf('=')).Trim();
                var creator = new Creator(new System.Uri(entry.Substring(entry.IndexOf('=') + 1).Trim()));
                WebRequest.RegisterPrefix("http://" + host + "/", creator);
                WebRequest.RegisterPrefix("https://" + host + "/", creator);
            }
        }
    }
}
