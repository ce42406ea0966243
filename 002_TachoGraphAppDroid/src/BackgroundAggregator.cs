/*
 * Wires two Xamarin.Forms messages to the lifecycle of MatchaBackgroundService1.
 * StartLongRunningTask both starts and binds the service, and StopLongRunningTask unbinds and then
 * stops it. The static connection is shared by both handlers, created on demand and cleared after
 * each stop. ServiceConnection keeps the binder it receives and casts it to MyBinder to reach the
 * service instance.
 */
using Android.App;
using Android.Content;
using Android.OS;

using System;
using TachoGraphApp;

using TachoGraphApp.Messages;

using Xamarin.Forms;

namespace TachoGraphApp.Droid
{
    public class BackgroundAggregator
    {
        private static IServiceConnection boundServiceConnection;
        public static void Init(ContextWrapper context)
        {
            MessagingCenter.Subscribe<StartLongRunningTask>(context, "StartLongRunningTask", (message) =>
            {
                if (boundServiceConnection == null)
                {
                    // The connection is created only when none exists, so a repeated start message
                    // reuses the one already bound.
                    boundServiceConnection = new ServiceConnection(context);
                }
                Intent startServiceIntent = new Intent(context, typeof(MatchaBackgroundService1));
                // Because the service is also started, it keeps running after unbinding until
                // StopService; AutoCreate lets binding create it if it is not running yet.
                context.StartService(startServiceIntent);
                context.BindService(startServiceIntent, boundServiceConnection, Bind.AutoCreate);
            });

            MessagingCenter.Subscribe<StopLongRunningTask>(context, "StopLongRunningTask", (message) =>
            {
                Intent stopServiceIntent = new Intent(context, typeof(MatchaBackgroundService1));
                // The bound connection is released before stopping, so the service can shut down.
                if (boundServiceConnection != null)
                {
                    context.UnbindService(boundServiceConnection);
                    boundServiceConnection = null;
                }
                context.StopService(stopServiceIntent);
            });
        }
    }

    class ServiceConnection : Java.Lang.Object, IServiceConnection
    {
        private ContextWrapper context;
        private IBinder binder;
        private MatchaBackgroundService1 mBService;

        public ServiceConnection(ContextWrapper context)
        {
            this.context = context;
        }

        public void OnServiceConnected(ComponentName name, IBinder service)
        {
            binder = service;
            // This cast holds because MatchaBackgroundService1.OnBind returns a MyBinder.
            mBService = ((MyBinder)this.binder).Service;
        }

        public void OnServiceDisconnected(ComponentName name)
        {
            // Only the binder is cleared here; mBService keeps its last reference.
            binder = null;
        }
    }
}
