/*
 * Hands the Bluetooth discovery service to the app once it is bound: on connect it takes the
 * service out of the binder and registers its broadcast, and on disconnect it only drops the
 * binder.
 */
using Android.Content;
using Android.OS;
using TachoGraphApp.Droid.ZensaVio;

namespace TachoGraphApp.Droid
{
    class BTServiceConnection : Java.Lang.Object, IServiceConnection
    {
        ContextWrapper context;
        IBinder binder = null;

        BTDiscoveryService BTDService;
        public BTServiceConnection(ContextWrapper context)
        {
            this.context = context;
        }

        public void OnServiceConnected(ComponentName name, IBinder service)
        {
            binder = service;
            BTDService = (binder as BTDiscoveryServiceBinder).GetBTDiscoveryService();
            if (BTDService != null)
            {
                // Runs on each new connection, so every rebind registers the broadcast again.
                BTDService.RegisterBroadcast();
            }
        }

        public void OnServiceDisconnected(ComponentName name)
        {
            binder = null;
        }
    }
}
