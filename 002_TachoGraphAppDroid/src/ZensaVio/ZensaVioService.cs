/*
 * Runs a bound Android service that links the app to a Bluetooth device. Binding reads the device
 * address and pin from the intent and counts bound clients. Connect then resolves the device and
 * bonds it if needed, creates a ZensaVioManager and starts it, and publishes a ZensaVioClient as
 * App.SlClient. When the count drops to zero on unbind, the manager is disconnected and the
 * service stops. A manager timeout shuts everything down only while no client is bound.
 * ZensaVioBinder hands the service object to the bound client so that it can call Connect.
 */
using System;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;

namespace TachoGraphApp.Droid.ZensaVio
{
    [Android.Runtime.Preserve(AllMembers = true)]
    [Service(Exported = false)]
    public class ZensaVioService : Service, TimeoutListener
    {
        /// <summary>
        /// Set in OnBind and read by Connect, so Connect only has an address after a bind.
        /// </summary>
        private string btMac, pin;
        /// <summary>
        /// The number of clients currently bound. OnBind and OnRebind increase it, and OnUnbind
        /// decreases it.
        /// </summary>
        private int mReferences = 0;
        private IBinder mBinder;
        /// <summary>
        /// Static, so the newest manager created by any instance is the one used.
        /// </summary>
        public static ZensaVioManager man;

        public override void OnCreate()
        {
            base.OnCreate();

            // One binder per service instance, returned to every bind.
            if (mBinder == null)
                mBinder = new ZensaVioBinder(this);
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            ConsoleManager.WriteLine("ZensaVioService started");

            // NotSticky: Android does not restart the service after killing it unless a new start
            // is pending.
            return StartCommandResult.NotSticky;
        }

        public override IBinder OnBind(Intent intent)
        {
            ConsoleManager.WriteLine("ZensaVioService OnBind");
            btMac = intent.GetStringExtra("SLAddr");
            pin = intent.GetStringExtra("SLPin");

            Ref();

            return mBinder;
        }

        /// <summary>
        /// Returning true makes Android call OnRebind instead of OnBind for a later bind, so that
        /// path counts the client again without rereading the extras.
        /// </summary>
        public override bool OnUnbind(Intent intent)
        {
            ConsoleManager.WriteLine("ZensaVioService OnUnbind");
            UnRef();
            return true;
        }

        public override void OnRebind(Intent intent)
        {
            ConsoleManager.WriteLine("ZensaVioService OnRebind");
            mReferences++;
        }

        public virtual ZensaVioClient Connect()
        {
            ConsoleManager.WriteLine("ZensaVioService Connect()");

            try
            {

                // GetRemoteDevice throws for a malformed address. That exception is swallowed
                // below, and the method returns whatever App.SlClient already holds.
                BluetoothDevice device = BluetoothAdapter.DefaultAdapter.GetRemoteDevice(btMac);

                // Three cases. Not bonded: CreateBond starts bonding, and on true the manager is
                // created at once without waiting for bonding to finish. Already bonded: the
                // manager is created directly. Any other state, such as bonding in progress, stops
                // the service as a failure does.
                if (device.BondState == Bond.None)
                {
                    if (device.CreateBond())
                    {
                        man = new ZensaVioManager();
                        man.SLIntialize(this, device, pin);
                        man.AddTimeoutListener(this);

                        App.SlClient = new ZensaVioClient(man, true);
                        man.Start();
                    }
                    else
                    {
                        // On failure, the service stops, marks the shared connection as not bound
                        // and unbinds it. UnbindService throws IllegalArgumentException when the
                        // connection is not bound, which is ignored.
                        StopSelf();

                        ((MainActivity.serviceConnection as SLServiceConnection)).IsServiceBonded = false;
                        try
                        {
                            UnbindService(MainActivity.serviceConnection);
                        }
                        catch (Java.Lang.IllegalArgumentException)
                        {
                        }
                    }
                }
                else if (device.BondState == Bond.Bonded)
                {
                    man = new ZensaVioManager();
                    man.SLIntialize(this, device, pin);
                    man.AddTimeoutListener(this);

                    App.SlClient = new ZensaVioClient(man, true);
                    man.Start();
                }
                else
                {
                    StopSelf();

                    ((MainActivity.serviceConnection as SLServiceConnection)).IsServiceBonded = false;
                    try
                    {
                        UnbindService(MainActivity.serviceConnection);
                    }
                    catch (Java.Lang.IllegalArgumentException)
                    {
                    }
                }


            }
            catch (Exception)
            {

            }

            // Returns the new client on success. Otherwise it returns whatever App.SlClient held
            // before, which may be null.
            return App.SlClient;
        }


        private void Ref()
        {
            mReferences++;
        }

        /// <summary>
        /// When the last client unbinds, the manager, if any, is disconnected before the service
        /// stops.
        /// </summary>
        private void UnRef()
        {
            mReferences--;
            if (mReferences == 0)
            {
                if (man != null)
                {
                    man.Disconnect();
                }
                StopSelf();
            }
        }

        /// <summary>
        /// Called by the manager through the registered listener. It shuts down and stops only when
        /// no client is bound. Otherwise the timeout is ignored.
        /// </summary>
        public void TimedOut(ZensaVioManager m)
        {
            if (mReferences == 0)
            {
                ConsoleManager.WriteLine("ZensaVioService Stop!!");
                m.Shutdown();

                StopSelf();
            }
        }
    }

    /// <summary>
    /// The binder returned from OnBind. Its Service property gives the bound client the running
    /// service instance.
    /// </summary>
    public class ZensaVioBinder : Binder
    {
        private readonly ZensaVioService outerInstance;

        public ZensaVioBinder(ZensaVioService outerInstance)
        {
            this.outerInstance = outerInstance;
        }

        public virtual ZensaVioService Service
        {
            get
            {
                return outerInstance;
            }
        }
    }
}
