/*
 * Runs an Android service that hands itself to bound clients through BTDiscoveryServiceBinder.
 * Once a client calls RegisterBroadcast, an SLBroadcastReceiver gets Bluetooth discovery-started,
 * device-found, discovery-finished and ACL-disconnect broadcasts. OnStartCommand only logs and
 * registers nothing, and OnDestroy unregisters the receiver if one was created.
 */
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using TachoGraphApp.Droid.ZensaVio;

namespace TachoGraphApp.Droid
{
    [Service]
    public class BTDiscoveryService : Service
    {
        IBinder binder;

        SLBroadcastReceiver receiver;

        public override void OnCreate()
        {
            base.OnCreate();
            if (binder == null)
            {
                binder = new BTDiscoveryServiceBinder(this);
            }
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            ConsoleManager.WriteLine(" BTDiscoveryService - RegisterReceiver");
            // NotSticky means Android does not recreate the service on its own after killing it.
            return StartCommandResult.NotSticky;
        }

        public override IBinder OnBind(Intent intent)
        {
            return binder;
        }

        public override void OnDestroy()
        {
            ConsoleManager.WriteLine(" BTDiscoveryService - UnregisterReceiver");
            // receiver stays null until RegisterBroadcast has run, so a service that was never
            // asked to listen skips unregistering.
            if (receiver != null)
                this.UnregisterReceiver(receiver);
            base.OnDestroy();


        }

        public virtual void RegisterBroadcast()
        {
            IntentFilter filter = new IntentFilter();
            filter.AddAction(BluetoothDevice.ActionAclDisconnected);
            filter.AddAction(BluetoothAdapter.ActionDiscoveryFinished);
            filter.AddAction(BluetoothDevice.ActionFound);
            filter.AddAction(BluetoothAdapter.ActionDiscoveryStarted);
            // The receiver is created once and reused, so the single UnregisterReceiver in
            // OnDestroy removes the instance that was registered.
            if (receiver == null)
            {
                receiver = new SLBroadcastReceiver();
            }
            this.RegisterReceiver(receiver, filter);

        }
    }

    public class BTDiscoveryServiceBinder : Binder
    {
        readonly BTDiscoveryService service;

        public BTDiscoveryServiceBinder(BTDiscoveryService service)
        {
            this.service = service;
        }

        /// <summary>
        /// Bound clients cast the IBinder from their connection callback to this type and call this
        /// to reach the running service.
        /// </summary>
        public BTDiscoveryService GetBTDiscoveryService()
        {
            return service;
        }
    }
}
