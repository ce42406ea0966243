/*
 * Runs the app's background synchronisation as a double-checked-lock singleton. StartServices
 * creates a fresh cancellation source, starts a platform background timer, and initialises
 * messaging when the user has that privilege. The timer first fires after one minute and then
 * every 90 minutes. Each tick rebuilds the registry of login and vehicle check sync managers and
 * runs all of them in parallel with the shared token. Separately, a connectivity listener uploads
 * pending vehicle check data as soon as the device is back online, and Dispose cancels the token,
 * stops the timer and drops the registry.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using TachoGraphApp.Interfaces;
using TachoGraphApp.Models;
using TachoGraphApp.Models.OperationLayerModel;
using TachoGraphApp.Utilities;
using TachoGraphApp.ViewModels.Messaging;

using Xamarin.Forms;
using ZensavioUtilities = TachoGraphApp.Utilities.ZensavioUtilities;

namespace TachoGraphApp.SyncManager
{


    public sealed class TGSyncManager : IDisposable
    {
        /// <summary>
        /// Static, so only one platform timer exists; StartSyncTimer does nothing while it is set.
        /// </summary>
        static IBackgroundTimer SyncTimer = null;
        const double DueTimerInterval = 1;
        const double SyncTimerInterval = 90;


        #region SINGLETON IMPLEMENTATION

        static readonly object locker = new object();

        private static volatile TGSyncManager instance = null;


        /// <summary>
        /// Shared by every sync run; StartServices and the connectivity handler replace it, and
        /// Dispose cancels it.
        /// </summary>
        CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Keyed by sync manager type, with weak references as values, so the collector may reclaim
        /// an idle manager and InitSync or ProcessContentDownload then builds a new one.
        /// </summary>
        Dictionary<Type, WeakReference> SyncManagers;

        private TGSyncManager()
        {
            SyncManagers = new Dictionary<Type, WeakReference>();
            // Subscribed in the constructor, so the handler is active as soon as Instance is first
            // read.
            ConnectionHelper.OnConnectivityChanged += OnConnectivityChanged;
        }

        /// <summary>
        /// An async void handler has no caller awaiting it, so failures from the upload are caught
        /// and logged here.
        /// </summary>
        async void OnConnectivityChanged(object sender, Xamarin.Essentials.ConnectivityChangedEventArgs e)
        {
            bool IsConnected = await ConnectionHelper.IsConnected().ConfigureAwait(false);

            if (IsConnected)
            {
                // Runs only when vehicle check data or image data is still stored in preferences.
                if (!string.IsNullOrWhiteSpace(PreferencesUtil.VehicleCheckData) || !string.IsNullOrWhiteSpace(PreferencesUtil.VehicleCheckImageData))
                {
                    // A missing or already cancelled source is replaced so the upload is handed a
                    // token that is not already cancelled.
                    if (cancellationTokenSource is null)
                    {
                        cancellationTokenSource = new CancellationTokenSource();
                    }
                    else if (cancellationTokenSource.IsCancellationRequested)
                    {
                        cancellationTokenSource = new CancellationTokenSource();
                    }

                    VehicleCheckDataSyncManager syncManager = new VehicleCheckDataSyncManager();
                    try
                    {
                        _ = await syncManager.SyncContent(cancellationTokenSource.Token).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        ConsoleManager.WriteLine($"{ex}");
                    }
                }
            }
        }

        public static TGSyncManager Instance
        {
            get
            {
                // Double-checked locking: the volatile field lets the unlocked first check see a
                // fully built instance, and the second check inside the lock stops two threads
                // from both constructing one.
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new TGSyncManager();
                        }
                    }
                }

                return instance;
            }
        }

        #endregion

        #region INIT & START METHODS
        public void StartServices()
        {
            ConsoleManager.WriteLine("Sync Manager services started");
            // A new source on every start means a token cancelled by Dispose does not carry over.
            cancellationTokenSource = new CancellationTokenSource();
            StartSyncTimer();

            // User info is loaded on demand and the privilege string is parsed only if needed; a
            // missing user or privilege ends setup after the timer is already running.
            if (App.UserInfo is null)
            {
                App.GetUserInfo();
            }

            if (App.UserInfo is null)
            {
                return;
            }

            if (App.UserInfo.privilege == null)
            {
                App.UserInfo.ParsePrivilege();
            }

            if (App.UserInfo.privilege == null)
            {
                return;
            }

            if (App.UserInfo.privilege.Messaging == ZensavioUtilities.Constants.PRIVILEGE_GIVEN)
            {
                MessagingViewModel.Instance.Init();
            }
        }

        void StartSyncTimer()
        {
            if (SyncTimer == null)
            {
                IBackgroundTimerService timerService = DependencyService.Get<IBackgroundTimerService>();
                if (timerService != null)
                {
                    // The due time is one minute and the period is SyncTimerInterval minutes, so
                    // 90 minutes gives 5,400,000 ms between ticks.
                    SyncTimer = timerService.SetTimer(new BackgroundTimerCallback(SyncTimerEllapsedCallback), null, (int)TimeSpan.FromMinutes(1).TotalMilliseconds, (int)TimeSpan.FromMinutes(SyncTimerInterval).TotalMilliseconds);
                }
            }
        }

        void StopSyncTimer()
        {
            if (SyncTimer != null)
            {
                SyncTimer.Dispose();
                SyncTimer = null;
            }
        }

        // data sync
        void SyncTimerEllapsedCallback(object state)
        {
            ConsoleManager.WriteLine("Sync Timer Ellapsed Callback");

            StartSyncingRecords();
        }

        /// <summary>
        /// Registers one LoginSyncManager and one VehicleCheckDataSyncManager and recreates any
        /// whose weak reference has died. Any type added here is run on each tick and must
        /// implement ISyncManager and have a parameterless constructor for Activator.
        /// </summary>
        void InitSync()
        {
            ConsoleManager.WriteLine("Initializing syncing objects");

            if (SyncManagers == null)
            {
                SyncManagers = new Dictionary<Type, WeakReference>();
            }

            if (!SyncManagers.ContainsKey(typeof(LoginSyncManager)))
            {
                SyncManagers.Add(typeof(LoginSyncManager), new WeakReference(new LoginSyncManager()));
            }
            else
            {
                if (!SyncManagers[typeof(LoginSyncManager)].IsAlive)
                {
                    SyncManagers[typeof(LoginSyncManager)] = new WeakReference(new LoginSyncManager());
                }
            }

            if (!SyncManagers.ContainsKey(typeof(VehicleCheckDataSyncManager)))
            {
                SyncManagers.Add(typeof(VehicleCheckDataSyncManager), new WeakReference(new VehicleCheckDataSyncManager()));
            }
            else
            {
                if (!SyncManagers[typeof(VehicleCheckDataSyncManager)].IsAlive)
                {
                    SyncManagers[typeof(VehicleCheckDataSyncManager)] = new WeakReference(new VehicleCheckDataSyncManager());
                }
            }
        }

        /// <summary>
        /// Called from the timer callback, so the catch keeps a failing sync from escaping this
        /// async void method. Task.WhenAll waits for every manager, but the managers run side by
        /// side, so a slow login does not hold back the upload.
        /// </summary>
        async void StartSyncingRecords()
        {
            InitSync();
            try
            {
                List<Task<int>> vTask = new List<Task<int>>();

                foreach (KeyValuePair<Type, WeakReference> item in SyncManagers)
                {
                    vTask.Add(ProcessContentDownload(item.Key));
                }

                _ = await Task.WhenAll(vTask.ToArray()).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
            }
        }

        /// <summary>
        /// Returns 1 when the manager's SyncContent finished, 0 when the type is not registered or
        /// no instance is available, and -1 when the sync threw or was cancelled. The dictionary
        /// the manager returns is discarded.
        /// </summary>
        async Task<int> ProcessContentDownload(Type Key)
        {
            ISyncManager syncManager = null;

            try
            {
                if (!SyncManagers.ContainsKey(Key))
                {
                    return 0;
                }

                WeakReference reference = SyncManagers[Key];
                if (!reference.IsAlive)
                {
                    // A dead reference gets a new instance through Activator for this run only;
                    // the registry entry itself is not updated.
                    reference = new WeakReference(Activator.CreateInstance(Key));
                }

                syncManager = (ISyncManager)reference.Target;
                if (syncManager == null)
                {
                    return 0;
                }

                return await Task.Run(async () =>
                {
                    _ = await syncManager.SyncContent(cancellationTokenSource.Token).ConfigureAwait(false);
                    return 1;
                }).ConfigureAwait(false);
            }
            catch (TaskCanceledException ex)
            {
                ConsoleManager.WriteLine($"Task Cancelled: {ex}");
                return -1;
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
                return -1;
            }
        }
        #endregion

        #region DISPOSE
        /// <summary>
        /// Cancels in-flight syncs through the shared token, then stops the timer and drops the
        /// registry; InitSync recreates the registry if syncing runs again.
        /// </summary>
        public void Dispose()
        {
            if (cancellationTokenSource != null)
            {
                cancellationTokenSource.Cancel();
                cancellationTokenSource.Dispose();
            }

            StopSyncTimer();

            if (SyncManagers != null)
            {
                SyncManagers.Clear();
                SyncManagers = null;
            }
        }
        #endregion
    }
}
