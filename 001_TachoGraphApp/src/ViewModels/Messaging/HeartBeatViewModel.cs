/*
 * Keeps one RabbitMQ publisher for the "TISWeb_HBStatus_Queue" queue that reports the logged-in
 * driver's status. Init builds the manager, loads the user and starts one app-wide timer. Each
 * timer tick sends a BODY_ALIVE message on a background task. Every send first checks
 * connectivity, the user record and the saved login name, and quietly skips that beat if any of
 * them is missing. StopTimer disposes the timer and, when logging off, sends one BODY_LOGOFF
 * message through the same path. The manager's callbacks only write to the log, except a
 * not-received update, which disposes the manager.
 */
using System;
using System.Threading.Tasks;
using TachoGraphApp.API;
using TachoGraphApp.Interfaces;
using TachoGraphApp.Utilities;
using Xamarin.Forms;

namespace TachoGraphApp.ViewModels.Messaging
{
    public sealed class HeartBeatViewModel : IRabbitCallback
    {
        RabbitMQManager rabbitmq;
        /// <summary>
        /// Static, so only one timer exists for the process. StartTimer returns early while it is
        /// set, and StopTimer nulls it so that a later Init can start a new one.
        /// </summary>
        private static IBackgroundTimer timer = null;
        private static readonly object locker = new object();
        /// <summary>
        /// Volatile so that the unlocked first check in Instance sees a fully built object written
        /// by another thread.
        /// </summary>
        private static volatile HeartBeatViewModel instance = null;

        private HeartBeatViewModel()
        {

        }

        /// <summary>
        /// Double-checked locking: the lock is taken only while no instance exists, and the second
        /// check inside it stops two racing threads from each creating one.
        /// </summary>
        public static HeartBeatViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new HeartBeatViewModel();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Called from MessagingViewModel.Init. The manager and the user are also retried lazily
        /// inside SendMessage. Starting the timer last lets its first beat find both already
        /// prepared.
        /// </summary>
        public void Init() {

            InitializeRabbitMQ();
            GetLoggedInUser();

            StartTimer();
        }
        private void InitializeRabbitMQ()
        {
            if (rabbitmq == null)
            {
                rabbitmq = new RabbitMQManager(this, "TISWeb_HBStatus_Queue", "hb",false);
            }
        }
        private void GetLoggedInUser()
        {
            if (App.UserInfo == null)
            {
                App.GetUserInfo();
            }
                }

        private void StartTimer()
        {
            if (timer != null)
            {
                return;
            }

            IBackgroundTimerService timerService = DependencyService.Get<IBackgroundTimerService>();
            if (timerService != null)
            {
                // The two interval arguments work out to 1000 and 300000 milliseconds, which is
                // one second and five minutes. If no IBackgroundTimerService is registered, no
                // timer is made and the field stays null, so a later Init tries again.
                timer = timerService.SetTimer(HeartBeatTimerCallback, null, (int)TimeSpan.FromSeconds(1).TotalMilliseconds, (int)TimeSpan.FromMinutes(5).TotalMilliseconds);
            }
        }

        /// <summary>
        /// The timer delegate returns nothing, so this is async void. The send runs on a
        /// thread-pool task so the network call does not hold the timer's thread.
        /// </summary>
        private async void HeartBeatTimerCallback(Object state)
        {
            await Task.Run(() => SendMessage(true)).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends nothing unless the device is online, a user record exists and a login name is
        /// saved. isHeartBeat picks the BODY_ALIVE body and false picks BODY_LOGOFF. Both append
        /// the current time from GetZoneWiseDateTime for "de"/"DE".
        /// </summary>
        private async Task SendMessage(bool isHeartBeat = false)
        {
            if (!await ConnectionHelper.IsConnected().ConfigureAwait(false))
            {
                return;
            }

            if (App.UserInfo == null)
            {
                GetLoggedInUser();
            }

            if (App.UserInfo == null || string.IsNullOrWhiteSpace(PreferencesUtil.LoginUserName))
            {
                return;
            }

            if (rabbitmq == null)
            {
                InitializeRabbitMQ();
            }

            if (rabbitmq == null)
            {
                return;
            }

            string newmessage = "";
            if (isHeartBeat)
            {
                newmessage = TGConstants.TO + TGConstants.FROM + PreferencesUtil.LoginUserName + TGConstants.ACCOUNT_ID + App.UserInfo.token + TGConstants.TYPE + TGConstants.TYPE_VALUE_S + TGConstants.PRIORITY + TGConstants.PRIORITY_VALUE + TGConstants.BODY + TGConstants.BODY_ALIVE + DateTimeHelper.GetZoneWiseDateTime("de", "DE");
            }
            else {
                newmessage = TGConstants.TO + TGConstants.FROM + PreferencesUtil.LoginUserName + TGConstants.ACCOUNT_ID + App.UserInfo.token + TGConstants.TYPE + TGConstants.TYPE_VALUE_S + TGConstants.PRIORITY + TGConstants.PRIORITY_VALUE + TGConstants.BODY + TGConstants.BODY_LOGOFF + DateTimeHelper.GetZoneWiseDateTime("de", "DE");
            }
            await Task.Run(() =>
            {

                rabbitmq.Send(newmessage);

            }).ConfigureAwait(false);
        }

        /// <summary>
        /// The timer is disposed before the field is nulled so the platform timer is released. With
        /// IsLoggingOff the log-off message is still sent after the timer is gone, because
        /// SendMessage does not depend on the timer.
        /// </summary>
        public async Task StopTimer(bool IsLoggingOff= false)
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }

            if(IsLoggingOff)
            {
                await Task.Run(() => SendMessage()).ConfigureAwait(false);
            }
        }

        #region IRabbitCallback impl
        public void OnSuccess(object message, bool isReceived)
        {
            ConsoleManager.WriteLine($"Hearbeat {message} sent..!");
        }

        public void OnUpdate(object message, bool isReceived)
        {
            if (isReceived)
            {
                ConsoleManager.WriteLine($"Hearbeat {message} received..!");
            }
            else
            {
                ConsoleManager.WriteLine($"Heartbeat Connection disposed");
                // A not-received update signals the connection closed, so the manager is disposed
                // (none exists if the driver never logged in); the field stays set and SendMessage
                // will not rebuild it.
                rabbitmq?.Dispose();
            }
        }

        public void OnError(object error, bool isSendingError = false)
        {
            ConsoleManager.WriteLine($"{error}");
        }
        #endregion
    }
}
