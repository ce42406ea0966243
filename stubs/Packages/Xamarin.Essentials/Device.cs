// Stand-in for Xamarin.Essentials (package not usable here: its netstandard build throws).
// AppInfo, DeviceInfo, DeviceDisplay, Launcher, Geocoding and Vibration, answered from this machine.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        /// <summary>The version of the app: that of the assembly holding its Application class.</summary>
        public static string VersionString =>
            (Xamarin.Forms.Application.Current?.GetType().Assembly ?? Assembly.GetExecutingAssembly()).GetName().Version.ToString(3);
    }

    public readonly struct DevicePlatform
    {
        readonly string name;
        DevicePlatform(string name) => this.name = name;
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public override string ToString() => name ?? string.Empty;
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static Version Version => Environment.OSVersion.Version;
        public static string VersionString => Version.ToString();
        public static string Name => Environment.MachineName;
        public static string Model => Environment.MachineName;
    }

    public enum DisplayOrientation { Unknown, Portrait, Landscape }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density, DisplayOrientation orientation)
        {
            Width = width;
            Height = height;
            Density = density;
            Orientation = orientation;
        }
        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
        public DisplayOrientation Orientation { get; }
    }

    public static class DeviceDisplay
    {
        /// <summary>The text screen stands for a phone held upright.</summary>
        public static DisplayInfo MainDisplayInfo { get; set; } = new DisplayInfo(1080, 1920, 3, DisplayOrientation.Portrait);
    }

    public static class Launcher
    {
        /// <summary>Hands the address to the machine's opener, as the phone hands it to a browser.</summary>
        public static Task OpenAsync(Uri uri)
        {
            Console.WriteLine("[launcher] open " + uri);
            try { Process.Start(new ProcessStartInfo("xdg-open", uri.AbsoluteUri) { UseShellExecute = false }); }
            catch (Exception) { }
            return Task.CompletedTask;
        }
    }

    public class Placemark
    {
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
        public string AdminArea { get; set; }
        public string Locality { get; set; }
    }

    public static class Geocoding
    {
        /// <summary>No geocoder is reachable from here: no placemark is known for any position.</summary>
        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude) =>
            Task.FromResult<IEnumerable<Placemark>>(new Placemark[0]);
    }

    public static class Vibration
    {
        public static void Vibrate(TimeSpan duration) => Console.WriteLine($"[vibrate] {duration.TotalSeconds:0} s");
    }
}

namespace Xamarin.Essentials
{
    /// <summary>
    /// The platform part: the activity hands itself and the permission results over. The values
    /// are Android's (Activity, Bundle, Permission[]); nothing here needs them.
    /// </summary>
    public static class Platform
    {
        public static void Init(object activity, object bundle)
        {
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, object grantResults)
        {
        }
    }
}
