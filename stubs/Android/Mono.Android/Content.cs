// Stand-in for Android.Content (+ .PM, .Res): one process's Context, intents, broadcast receivers
// and services. Started and bound services are created and called (OnCreate, OnStartCommand, OnBind,
// OnRebind, OnUnbind, OnDestroy, OnServiceConnected) on the main looper, as Android does.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.Content
{
    static class MainThread
    {
        /// <summary>Runs the action on the main looper; inline when no looper runs (the code used outside AndroidHost).</summary>
        public static void Post(Action action, long delayMillis = 0)
        {
            if (Looper.MainLooper == null) action();
            else new Handler(Looper.MainLooper).PostDelayed(action, delayMillis);
        }
    }

    public abstract class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";
        public const string WindowService = "window";
        public const string AudioService = "audio";
        public const string NotificationService = "notification";
        public const string LocationService = "location";

        public virtual Context ApplicationContext => Application.Context;
        public virtual Looper MainLooper => Looper.MainLooper;
        public virtual string PackageName => Package.Name;
        public virtual PackageManager PackageManager => PackageManager.Instance;
        public virtual Resources Resources => Resources.Instance;

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                // This stub returns a new LayoutInflater on every call, while Android hands back
                // the context's cached inflater.
                case LayoutInflaterService: return new Views.LayoutInflater(this);
                case WindowService: return Views.WindowManager.Instance;
                case AudioService: return Media.AudioManager.Instance;
                case NotificationService: return NotificationManager.Instance;
                case LocationService: return Locations.LocationManager.Instance;
                default: return null;
            }
        }

        public virtual ComponentName StartService(Intent service) => Services.Start(service);
        public virtual bool StopService(Intent name) => Services.Stop(name.ComponentType);
        public virtual bool BindService(Intent service, IServiceConnection conn, Bind flags) => Services.Bind(service, conn, flags);
        public virtual void UnbindService(IServiceConnection conn) => Services.Unbind(conn);
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => Broadcasts.Register(receiver, filter);
        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => Broadcasts.Unregister(receiver);
        public virtual void SendBroadcast(Intent intent) => Broadcasts.Send(intent);
        public virtual void StartActivity(Intent intent) => ActivityThread.StartActivity(intent);
        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
    }

    public class ContextWrapper : Context { }

    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000 }

    [Flags]
    public enum Bind { None = 0, AutoCreate = 1, AdjustWithActivity = 0x80 }

    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls) { PackageName = pkg; ClassName = cls; }
        public string PackageName { get; }
        public string ClassName { get; }
        public override string ToString() => "ComponentInfo{" + PackageName + "/" + ClassName + "}";
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        readonly Bundle extras = new Bundle();

        public Intent(string action) { Action = action; }
        public Intent(string action, Net.Uri uri) { Action = action; Data = uri; }

        public Intent(Context packageContext, Type type)
        {
            ComponentType = type;
            Component = new ComponentName(Android.App.Package.Name, type.FullName);
        }

        internal Type ComponentType { get; }
        public string Action { get; set; }
        public Net.Uri Data { get; set; }
        public ActivityFlags Flags { get; set; }
        public ComponentName Component { get; }
        public string Package { get; private set; }

        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent SetPackage(string packageName) { Package = packageName; return this; }

        public Intent PutExtra(string name, string value) { extras.Values[name] = value; return this; }
        public Intent PutExtra(string name, int value) { extras.Values[name] = value; return this; }
        public Intent PutExtra(string name, IParcelable value) { extras.Values[name] = value; return this; }

        public string GetStringExtra(string name) => extras.Values.TryGetValue(name, out var v) ? v as string : null;
        public Java.Lang.Object GetParcelableExtra(string name) => extras.Values.TryGetValue(name, out var v) ? v as Java.Lang.Object : null;
    }

    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> actions = new List<string>();

        public void AddAction(string action) { if (!actions.Contains(action)) actions.Add(action); }
        public bool HasAction(string action) => actions.Contains(action);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public interface IServiceConnection
    {
        void OnServiceConnected(ComponentName name, IBinder service);
        void OnServiceDisconnected(ComponentName name);
    }

    /// <summary>The receivers registered at run time; a broadcast reaches each matching registration on the main looper.</summary>
    static class Broadcasts
    {
        static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> registered = new List<(BroadcastReceiver, IntentFilter)>();

        public static Intent Register(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (registered) registered.Add((receiver, filter));
            return null;
        }

        public static void Unregister(BroadcastReceiver receiver)
        {
            lock (registered)
                if (registered.RemoveAll(r => r.Receiver == receiver) == 0)
                    throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
        }

        public static void Send(Intent intent)
        {
            List<BroadcastReceiver> targets;
            // Receivers are matched on the action alone, because the filter holds no categories,
            // data or schemes, and the intent's component or package does not limit delivery as it
            // would on Android.
            lock (registered) targets = registered.Where(r => r.Filter.HasAction(intent.Action)).Select(r => r.Receiver).ToList();
            foreach (var receiver in targets)
                MainThread.Post(() =>
                {
                    bool still;
                    lock (registered) still = registered.Any(r => r.Receiver == receiver);
                    if (still) receiver.OnReceive(Application.Context, intent);
                });
        }
    }

    /// <summary>The running services of the process, one instance per service class, driven as Android drives them.</summary>
    static class Services
    {
        sealed class Record
        {
            public Service Service;
            public bool Started, BinderRequested, Rebind;
            public IBinder Binder;
            public Intent BindIntent;
            public readonly List<IServiceConnection> Connections = new List<IServiceConnection>();
        }

        static readonly Dictionary<Type, Record> records = new Dictionary<Type, Record>();
        static readonly Dictionary<IServiceConnection, Type> bindings = new Dictionary<IServiceConnection, Type>();
        static int startId;

        static Type ServiceType(Intent intent)
        {
            var type = intent?.ComponentType;
            if (type == null || !typeof(Service).IsAssignableFrom(type))
                throw new Java.Lang.IllegalArgumentException("Service Intent must be explicit: " + intent?.Action);
            return type;
        }

        static Record Create(Type type)
        {
            var record = new Record { Service = (Service)Activator.CreateInstance(type) };
            records[type] = record;
            record.Service.OnCreate();
            return record;
        }

        static void DestroyIfUnused(Type type, Record record)
        {
            if (record.Started || record.Connections.Count > 0 || !records.ContainsKey(type)) return;
            records.Remove(type);
            record.Service.OnDestroy();
        }

        public static ComponentName Start(Intent intent)
        {
            var type = ServiceType(intent);
            MainThread.Post(() =>
            {
                if (!records.TryGetValue(type, out var record)) record = Create(type);
                record.Started = true;
                record.Service.OnStartCommand(intent, 0, ++startId);
            });
            return intent.Component;
        }

        public static bool Stop(Type type)
        {
            if (type == null) return false;
            MainThread.Post(() =>
            {
                if (!records.TryGetValue(type, out var record) || !record.Started) return;
                record.Started = false;
                DestroyIfUnused(type, record);
            });
            // True is returned before the stop runs, even when the service is not running, while
            // Android's stopService returns false in that case.
            return true;
        }

        internal static void StopSelf(Service service) => Stop(service.GetType());

        public static bool Bind(Intent intent, IServiceConnection conn, Bind flags)
        {
            var type = ServiceType(intent);
            lock (bindings)
            {
                if (bindings.ContainsKey(conn)) return true;
                bindings[conn] = type;
            }
            MainThread.Post(() =>
            {
                if (!records.TryGetValue(type, out var record))
                {
                    // Without AutoCreate, a service that is not running never connects here, even
                    // if it is started later, while Android delivers OnServiceConnected once the
                    // service starts; the binding is still recorded and Bind returns true.
                    if (!flags.HasFlag(Content.Bind.AutoCreate)) return;
                    record = Create(type);
                }
                record.Connections.Add(conn);
                record.BindIntent = intent;
                if (!record.BinderRequested)
                {
                    record.BinderRequested = true;
                    record.Binder = record.Service.OnBind(intent);
                }
                else if (record.Rebind && record.Connections.Count == 1)
                {
                    record.Rebind = false;
                    record.Service.OnRebind(intent);
                }
                // A null binder gives the connection no callback at all here, while Android calls
                // OnNullBinding instead.
                if (record.Binder != null)
                    conn.OnServiceConnected(new ComponentName(Package.Name, type.FullName), record.Binder);
            });
            return true;
        }

        public static void Unbind(IServiceConnection conn)
        {
            Type type;
            lock (bindings)
            {
                if (conn == null || !bindings.TryGetValue(conn, out type))
                    throw new Java.Lang.IllegalArgumentException("Service not registered: " + conn);
                bindings.Remove(conn);
            }
            MainThread.Post(() =>
            {
                if (!records.TryGetValue(type, out var record) || !record.Connections.Remove(conn)) return;
                if (record.Connections.Count > 0) return;
                record.Rebind = record.Service.OnUnbind(record.BindIntent);
                DestroyIfUnused(type, record);
            });
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, ReverseLandscape = 8, ReversePortrait = 9 }

    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400, UiMode = 0x200, Locale = 0x4 }

    [Flags]
    public enum PackageInfoFlags { None = 0 }

    public sealed class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
        public long LongVersionCode { get; internal set; }
        public long FirstInstallTime { get; internal set; }
        public long LastUpdateTime { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }

        internal static PackageManager Instance { get; } = new PackageManager();

        /// <summary>The installed app: its manifest's package and version; installed when this data folder first ran it.</summary>
        public virtual PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != Package.Name) throw new NameNotFoundException(packageName);
            return new PackageInfo
            {
                PackageName = Package.Name,
                VersionName = Package.VersionName,
                LongVersionCode = Package.VersionCode,
                FirstInstallTime = Package.InstallTime,
                LastUpdateTime = Package.UpdateTime
            };
        }
    }
}

namespace Android.Content.Res
{
    [Flags]
    public enum UiMode { TypeNormal = 0x1, NightNo = 0x10, NightYes = 0x20, NightMask = 0x30 }

    public sealed class Configuration : Java.Lang.Object
    {
        public UiMode UiMode { get; set; } = UiMode.TypeNormal | UiMode.NightNo;
    }

    public class Resources : Java.Lang.Object
    {
        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string message) : base(message) { }
        }

        internal static Resources Instance { get; } = new Resources();

        public Configuration Configuration { get; } = new Configuration();
        public Util.DisplayMetrics DisplayMetrics { get; } = new Util.DisplayMetrics();
    }

    public sealed class ColorStateList : Java.Lang.Object
    {
        ColorStateList() { }
        /// <summary>
        /// The colour is dropped, so the returned list holds no colour, unlike Android, whose list
        /// reports that colour for every state.
        /// </summary>
        public static ColorStateList ValueOf(Graphics.Color color) => new ColorStateList();
    }
}
