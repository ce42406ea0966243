// Stand-in for the AndroidX and Material bindings the app calls: AppCompatActivity and Toolbar,
// ActivityCompat/ContextCompat (every permission of the manifest is granted), NotificationCompat, the
// view classes the renderers look for, and WorkManager (one-time work run on a timer thread).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Views;
using Java.Util;
using Java.Util.Concurrent;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity
    {
        public AndroidX.AppCompat.Widget.Toolbar SupportActionBar { get; private set; }
        /// <summary>
        /// The toolbar itself is kept as SupportActionBar in this stub, while AndroidX returns an
        /// ActionBar object that wraps the toolbar.
        /// </summary>
        public void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar) => SupportActionBar = toolbar;
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : ViewGroup { public Toolbar(Context context) : base(context) { } }
}

namespace AndroidX.ViewPager.Widget
{
    public class ViewPager : ViewGroup { public ViewPager(Context context) : base(context) { } }
}

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup { public RecyclerView(Context context) : base(context) { } }
}

namespace Google.Android.Material.Tabs
{
    public class TabLayout : ViewGroup
    {
        public const int GravityFill = 0;

        public TabLayout(Context context) : base(context) { }

        public int TabGravity { get; set; }
        /// <summary>
        /// Both colour setters ignore their arguments here, while Material applies the colours to
        /// the tab labels and to the selection indicator.
        /// </summary>
        public void SetTabTextColors(Color normalColor, Color selectedColor) { }
        public void SetSelectedTabIndicatorColor(Color color) { }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        /// <summary>The user granted every permission the app asked for.</summary>
        public static Permission CheckSelfPermission(Context context, string permission) => Permission.Granted;
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        /// <summary>
        /// This stub always returns false, while Android returns true after the user has denied the
        /// permission without choosing not to be asked again.
        /// </summary>
        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) => false;

        /// <summary>The request is granted, and the result comes back to the activity on the main looper.</summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) =>
            Android.Content.MainThread.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray()));
    }

    public static class NotificationCompat
    {
        public class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();

            public Builder(Context context, string channelId) { }

            /// <summary>
            /// SetAutoCancel, SetNumber and SetSmallIcon keep nothing in this stub, and the
            /// constructor drops the channel id, so only the title and the text reach the built
            /// notification.
            /// </summary>
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            public Builder SetNumber(int number) => this;
            public Builder SetSmallIcon(int icon) => this;
            public Notification Build() => notification;
        }
    }

    public sealed class NotificationManagerCompat : Java.Lang.Object
    {
        NotificationManagerCompat() { }
        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();
        public void Notify(int id, Notification notification) => NotificationManager.Instance.Notify(id, notification);
    }
}

namespace AndroidX.Work
{
    public enum NetworkType { NotRequired = 0, Connected = 1 }

    public sealed class ExistingWorkPolicy : Java.Lang.Object
    {
        ExistingWorkPolicy() { }
        public static ExistingWorkPolicy Replace { get; } = new ExistingWorkPolicy();
    }

    public sealed class Constraints : Java.Lang.Object
    {
        public sealed class Builder : Java.Lang.Object
        {
            public Builder SetRequiresDeviceIdle(bool value) => this;
            public Builder SetRequiresCharging(bool value) => this;
            public Builder SetRequiredNetworkType(NetworkType type) => this;
            public Constraints Build() => new Constraints();
        }
    }

    public sealed class Data : Java.Lang.Object
    {
        readonly Dictionary<string, object> values;

        Data(Dictionary<string, object> values) { this.values = values; }

        public string GetString(string key) => values.TryGetValue(key, out var v) ? v as string : null;

        public sealed class Builder : Java.Lang.Object
        {
            readonly Dictionary<string, object> values = new Dictionary<string, object>();
            public Builder PutString(string key, string value) { values[key] = value; return this; }
            public Data Build() => new Data(new Dictionary<string, object>(values));
        }
    }

    public sealed class WorkerParameters : Java.Lang.Object
    {
        internal WorkerParameters(Data input) { InputData = input; }
        public Data InputData { get; }
    }

    public abstract class ListenableWorker : Java.Lang.Object
    {
        protected ListenableWorker(Context context, WorkerParameters workerParams) { ApplicationContext = context; InputData = workerParams.InputData; }

        public Context ApplicationContext { get; }
        public Data InputData { get; }

        public class Result : Java.Lang.Object
        {
            Result() { }
            public static Result InvokeSuccess() => new Result();
        }
    }

    public abstract class Worker : ListenableWorker
    {
        protected Worker(Context context, WorkerParameters workerParams) : base(context, workerParams) { }
        public abstract Result DoWork();
    }

    public abstract class WorkRequest : Java.Lang.Object
    {
        public UUID Id { get; } = UUID.RandomUUID();
        internal Type WorkerType;
        internal long DelayMillis;
        internal Data Input;
        internal readonly List<string> Tags = new List<string>();
    }

    public sealed class OneTimeWorkRequest : WorkRequest
    {
        public sealed class Builder : Java.Lang.Object
        {
            readonly OneTimeWorkRequest request = new OneTimeWorkRequest();

            Builder(Type workerType) { request.WorkerType = workerType; }

            public static Builder From<T>() where T : ListenableWorker => new Builder(typeof(T));

            public Builder AddTag(string tag) { request.Tags.Add(tag); return this; }
            /// <summary>
            /// Constraints are dropped, so work runs once its delay ends whatever the network,
            /// charging or idle state, unlike WorkManager, which waits until they are met.
            /// </summary>
            public Builder SetConstraints(Constraints constraints) => this;
            public Builder SetInitialDelay(long duration, TimeUnit timeUnit) { request.DelayMillis = timeUnit.ToMillis(duration); return this; }
            public Builder SetInputData(Data inputData) { request.Input = inputData; return this; }
            public OneTimeWorkRequest Build() => request;
        }
    }

    public interface IOperation { }

    /// <summary>Runs each enqueued request once, after its initial delay, on a worker thread; cancelled work does not run.</summary>
    public sealed class WorkManager : Java.Lang.Object
    {
        sealed class Operation : Java.Lang.Object, IOperation { }

        sealed class Entry
        {
            public WorkRequest Request;
            public string UniqueName;
            public Timer Timer;
        }

        readonly List<Entry> entries = new List<Entry>();

        WorkManager() { }

        public static WorkManager Instance { get; } = new WorkManager();

        public IOperation EnqueueUniqueWork(string uniqueWorkName, ExistingWorkPolicy existingWorkPolicy, OneTimeWorkRequest work)
        {
            lock (entries)
            {
                // The policy argument is ignored, so earlier work under the same name is always
                // cancelled, as Replace does in WorkManager.
                Cancel(e => e.UniqueName == uniqueWorkName);
                var entry = new Entry { Request = work, UniqueName = uniqueWorkName };
                entry.Timer = new Timer(_ => Run(entry), null, Math.Max(0, work.DelayMillis), Timeout.Infinite);
                entries.Add(entry);
            }
            return new Operation();
        }

        public IOperation CancelAllWorkByTag(string tag) { lock (entries) Cancel(e => e.Request.Tags.Contains(tag)); return new Operation(); }
        public IOperation CancelWorkById(UUID id) { lock (entries) Cancel(e => e.Request.Id.Equals(id)); return new Operation(); }

        void Cancel(Func<Entry, bool> match)
        {
            foreach (var e in entries.Where(match).ToList())
            {
                e.Timer.Dispose();
                entries.Remove(e);
            }
        }

        void Run(Entry entry)
        {
            lock (entries) if (!entries.Remove(entry)) return;
            var worker = (Worker)Activator.CreateInstance(entry.Request.WorkerType, Android.App.Application.Context,
                new WorkerParameters(entry.Request.Input ?? new Data.Builder().Build()));
            worker.DoWork();
        }
    }
}
