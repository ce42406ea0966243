// Stand-in for Android.App: Activity with its lifecycle, Application, Service, the manifest
// attributes, dialogs (kept in a list that AndroidHost draws and answers) and notifications (each
// posted one prints a line). ActivityThread starts the process and runs activities on the main looper.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.App
{
    /// <summary>The installed app: the assembly AndroidHost loaded, its manifest (package, version) and resources.</summary>
    static class Package
    {
        public static Assembly Assembly { get; private set; }
        public static string Name { get; private set; } = "app";
        public static string VersionName { get; private set; } = "1.0";
        public static long VersionCode { get; private set; } = 1;
        public static long InstallTime { get; private set; }
        public static long UpdateTime { get; private set; }

        /// <summary>Where the host keeps what the phone keeps outside the app (bonds, install time).</summary>
        public static string HostDir
        {
            get
            {
                var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Android");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static string Dir => Path.GetDirectoryName(Assembly?.Location ?? typeof(Package).Assembly.Location);

        static long Millis(DateTime utc) => (long)(utc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;

        public static void Load(Assembly app)
        {
            Assembly = app;
            Name = app.GetName().Name;
            VersionName = app.GetName().Version.ToString(3);
            var manifest = new[] { "AndroidManifest.xml", "Properties/AndroidManifest.xml" }.Select(f => Path.Combine(Dir, f)).FirstOrDefault(File.Exists);
            if (manifest != null)
            {
                XNamespace android = "http://schemas.android.com/apk/res/android";
                var root = XDocument.Load(manifest).Root;
                Name = (string)root.Attribute("package") ?? Name;
                VersionName = (string)root.Attribute(android + "versionName") ?? VersionName;
                VersionCode = long.TryParse((string)root.Attribute(android + "versionCode"), out var code) ? code : VersionCode;
            }
            var installed = Path.Combine(HostDir, "installed");
            if (!File.Exists(installed)) File.WriteAllText(installed, Millis(DateTime.UtcNow).ToString());
            InstallTime = long.Parse(File.ReadAllText(installed).Trim());
            UpdateTime = Millis(File.GetLastWriteTimeUtc(app.Location));
        }

        /// <summary>The value of a field of the app's Resource class (Resource.Layout, Resource.Id, ...).</summary>
        public static string ResourceName(string kind, int id)
        {
            var type = Assembly?.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType(kind) != null)?.GetNestedType(kind);
            return type?.GetFields(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(f => f.FieldType == typeof(int) && (int)f.GetValue(null) == id)?.Name;
        }

        public static int ResourceId(string kind, string name)
        {
            var type = Assembly?.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType(kind) != null)?.GetNestedType(kind);
            return type?.GetField(name, BindingFlags.Public | BindingFlags.Static) is FieldInfo f ? (int)f.GetValue(null) : 0;
        }
    }

    /// <summary>The process: starts the Application and runs the activity stack on the main looper.</summary>
    static class ActivityThread
    {
        static readonly List<Activity> activities = new List<Activity>();

        internal static Activity Top => activities.LastOrDefault();

        /// <summary>Raised when the last activity is destroyed.</summary>
        internal static event Action Finished;

        internal static void Start(Assembly app)
        {
            Package.Load(app);
            Net.LoopbackHosts.Register();
            var type = app.GetTypes().FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null);
            Application.Instance = type != null ? (Application)Activator.CreateInstance(type) : new Application();
            Application.Instance.OnCreate();
        }

        internal static void Launch(Type type, Intent intent)
        {
            var previous = Top;
            // Only SingleTop is checked, so SingleTask and SingleInstance start a new instance on
            // top as Multiple does, while Android would reuse an existing instance.
            if (previous != null && previous.GetType() == type && type.GetCustomAttribute<ActivityAttribute>()?.LaunchMode == LaunchMode.SingleTop)
            {
                // Android pauses the activity before OnNewIntent and resumes it afterwards, but
                // here OnNewIntent is called with no OnPause or OnResume around it.
                previous.OnNewIntent(intent);
                return;
            }
            previous?.Pause();
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent ?? new Intent(Application.Context, type);
            activities.Add(activity);
            activity.OnCreate(null);
            activity.OnStart();
            activity.OnPostCreate(null);
            activity.Resume();
            if (previous == null) return;
            previous.OnStop();
            if (previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
            {
                activities.Remove(previous);
                previous.OnDestroy();
            }
        }

        internal static void StartActivity(Intent intent)
        {
            if (intent.ComponentType != null && typeof(Activity).IsAssignableFrom(intent.ComponentType))
            {
                MainThread.Post(() => Launch(intent.ComponentType, intent));
                return;
            }
            // Only this app is installed, beside the system settings and a browser.
            if (intent.Package != null && intent.Package != Package.Name)
                throw new ActivityNotFoundException("No Activity found to handle " + intent);
            Console.WriteLine("[activity] " + intent.Action + (intent.Data != null ? " " + intent.Data : ""));
        }

        internal static void Finish(Activity activity) => MainThread.Post(() =>
        {
            if (!activities.Remove(activity)) return;
            // The finishing activity is paused, stopped and destroyed before the one beneath it
            // restarts, whereas Android resumes the next activity between the finishing one's
            // OnPause and its OnStop.
            activity.Pause();
            activity.OnStop();
            activity.OnDestroy();
            var next = Top;
            if (next == null)
            {
                Finished?.Invoke();
                return;
            }
            next.OnRestart();
            next.OnStart();
            next.Resume();
        });
    }

    public class Activity : ContextWrapper
    {
        bool resumed;

        public Intent Intent { get; set; }
        public Window Window { get; } = new Window();
        public Views.IWindowManager WindowManager => Views.WindowManager.Instance;
        /// <summary>
        /// The orientation is only stored here, while Android would rotate the screen and could
        /// recreate the activity.
        /// </summary>
        public Content.PM.ScreenOrientation RequestedOrientation { get; set; } = Content.PM.ScreenOrientation.Unspecified;
        public bool IsFinishing { get; private set; }
        public Application Application => (Application)Android.App.Application.Context;

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnStart() { }
        protected internal virtual void OnRestart() { }
        protected internal virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnResume() { }
        protected internal virtual void OnPause() { }
        protected internal virtual void OnStop() { }
        protected internal virtual void OnDestroy() { }
        protected internal virtual void OnNewIntent(Intent intent) { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Runtime.GeneratedEnum] Permission[] grantResults) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnBackPressed() => Finish();

        internal void Resume() { resumed = true; OnResume(); }
        internal void Pause() { if (!resumed) return; resumed = false; OnPause(); }

        public void Finish()
        {
            IsFinishing = true;
            ActivityThread.Finish(this);
        }

        View content;

        public void SetContentView(int layoutResID) => content = new LayoutInflater(this).Inflate(layoutResID, null);
        public T FindViewById<T>(int id) where T : View => content?.FindViewById<T>(id);
    }

    public class Application : ContextWrapper
    {
        internal static Application Instance;

        public static Context Context => Instance ?? (Instance = new Application());

        public virtual void OnCreate() { }
    }

    public enum StartCommandResult { Sticky = 1, NotSticky = 2, RedeliverIntent = 3 }

    [Flags]
    public enum StartCommandFlags { None = 0, Redelivery = 1, Retry = 2 }

    public abstract class Service : ContextWrapper
    {
        public virtual void OnCreate() { }
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public abstract IBinder OnBind(Intent intent);
        public virtual bool OnUnbind(Intent intent) => false;
        public virtual void OnRebind(Intent intent) { }
        public virtual void OnDestroy() { }
        public void StopSelf() => Content.Services.StopSelf(this);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    /// <summary>A dialog window: AndroidHost shows the top one over the page, with its input and buttons.</summary>
    public class Dialog : Java.Lang.Object
    {
        internal static readonly List<Dialog> Showing = new List<Dialog>();

        internal string Title, Message;
        internal Widget.EditText Input;
        internal readonly List<(string Text, Action Click)> Buttons = new List<(string, Action)>();
        internal bool Cancelable = true;
        internal Action Canceled;

        public bool IsShowing { get { lock (Showing) return Showing.Contains(this); } }

        public void Show() { lock (Showing) if (!Showing.Contains(this)) Showing.Add(this); }
        public void Dismiss() { lock (Showing) Showing.Remove(this); }

        /// <summary>A press on button <paramref name="index"/>: the dialog closes and the button's listener runs.</summary>
        internal void Click(int index)
        {
            Dismiss();
            Buttons[index].Click?.Invoke();
        }

        /// <summary>Back pressed over the dialog.</summary>
        internal void Cancel()
        {
            if (!Cancelable) return;
            Dismiss();
            Canceled?.Invoke();
        }
    }

    public class AlertDialog : Dialog
    {
        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog = new AlertDialog();

            public Builder(Context context) { }

            public Builder SetTitle(string title) { dialog.Title = title; return this; }
            public Builder SetMessage(string message) { dialog.Message = message; return this; }
            public Builder SetCancelable(bool cancelable) { dialog.Cancelable = cancelable; return this; }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Buttons.Add((text, () => handler?.Invoke(dialog, new DialogClickEventArgs(-1))));
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Buttons.Add((text, () => handler?.Invoke(dialog, new DialogClickEventArgs(-2))));
                return this;
            }

            public AlertDialog Create() => dialog;
            public AlertDialog Show() { dialog.Show(); return dialog; }
        }
    }

    [Flags]
    public enum NotificationDefaults { Sound = 1, Vibrate = 2, Lights = 4, All = -1 }

    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4, Max = 5 }

    public class Notification : Java.Lang.Object
    {
        internal string Title, Text;
        public NotificationDefaults Defaults { get; set; }
    }

    public class NotificationChannel : Java.Lang.Object
    {
        /// <summary>
        /// The channel's id, name and importance are discarded, and CreateNotificationChannel does
        /// nothing, unlike Android, which registers the channel.
        /// </summary>
        public NotificationChannel(string id, string name, NotificationImportance importance) { }
        public string Description { get; set; }
    }

    /// <summary>The status bar: each notification posted prints one line.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        internal static NotificationManager Instance { get; } = new NotificationManager();

        public void CreateNotificationChannel(NotificationChannel channel) { }

        /// <summary>
        /// The id is ignored, so a second post under the same id prints a second line, while
        /// Android replaces the notification already shown; the channel and Defaults play no part
        /// either.
        /// </summary>
        public void Notify(int id, Notification notification) =>
            Console.WriteLine("[notification] " + notification.Title + ": " + notification.Text);
    }
}
