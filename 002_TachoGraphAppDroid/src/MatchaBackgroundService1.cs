/*
 * Runs an Android service that is both started and bound, and hosts the
 * BackgroundAggregatorService singleton. Each start command calls Start on it. Destruction clears
 * App.IsPeriodicServiceRunning and calls Stop. MyBinder hands this instance to the connection in
 * BackgroundAggregator.
 */
using Android.App;
using TachoGraphApp;

using Android.Content;
using Android.OS;
using System.Timers;
using TachoGraphApp.Services;
using Microsoft.AppCenter.Crashes;
using TachoGraphApp.Utilities;

namespace TachoGraphApp.Droid
{
    [Service]
    public class MatchaBackgroundService1 : Service
    {
    
        private IBinder mBinder;

        public override void OnCreate()
        {
            base.OnCreate();
            // One binder per service instance, returned to every client that binds.
            if (mBinder == null)
            {
                mBinder = new MyBinder(this);
            }
        }

        public override IBinder OnBind(Intent intent)
        {
            return mBinder;
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // Start runs for every start command, including repeated StartService calls while the
            // service is already running.
            BackgroundAggregatorService.Instance.Start();
            // Sticky makes Android recreate a killed service and call OnStartCommand again,
            // usually with a null intent, which restarts the aggregator.
            return StartCommandResult.Sticky;
        }

        public override void OnDestroy()
        {
            App.IsPeriodicServiceRunning = false;
            BackgroundAggregatorService.Instance.Stop();
            base.OnDestroy();
        }
    }

    public class MyBinder : Binder
    {
        readonly MatchaBackgroundService1 outerInstance;
        public MyBinder(MatchaBackgroundService1 outerInstance)
        {
            this.outerInstance = outerInstance;
        }

        public virtual MatchaBackgroundService1 Service
        {
            get
            {
                return outerInstance;
            }
        }
    }
}
