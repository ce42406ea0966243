using Android.Bluetooth;
using Java.Util;
using Plugin.CurrentActivity;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using TachoGraphApp.DTCOZensaVioLib.Kwp;
using TachoGraphApp.DTCOZensaVioLib.Resends;
using TachoGraphApp.DTCOZensaVioLib.SLException;
using TachoGraphApp.DTCOZensaVioLib.SLInterface;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.Messages;
using TachoGraphApp.Services;
using TachoGraphApp.Utilities;
using TachoGraphApp.ViewModels;
using TachoGraphApp.Views;
using TachoGraphApp.Views.AppSupport;
using TachoGraphApp.Views.DriverActivity;
using Xamarin.Forms;

namespace TachoGraphApp.Droid.ZensaVio
{
    /// <summary>
    /// Controller klasse für die Bluetooth-Kommunikation
    /// </summary>
    [Android.Runtime.Preserve(AllMembers = true)]
    public class ZensaVioManager : IZensaVioManager, IBTClient
    {
        /// <summary>
        /// Intervall nach dem die Zensavio-Verbindung geschlossen wird, nachdem keine Nachrichten mehr versendet wurden (in ms)
        /// </summary>
        public static int TIME_TIMEOUT = 120000;

        /// <summary>
        /// Intervall, nach dem das Gerät seine Anwesenheit bekräftigen muss (in ms)
        /// </summary>
        public static int TIME_KEEPALIVE = 2000;

        /// <summary>
        /// Tag für dieses Log-fenster
        /// </summary>
        private static readonly string TAG = typeof(ZensaVioManager).FullName;

        /// <summary>
        /// Verbindungszustand
        /// </summary>
        private int mState;

        /// <summary>
        /// Android Bluetooth device entsprechend diesem mode
        /// </summary>
        private BluetoothDevice _nativeBTDevice;

        /// <summary>
        /// Socket zum Gerät
        /// </summary>
        private BluetoothSocket mSocket;

        /// <summary>
        /// Liste, hinterlegt, die sich noch eintragen möchten für einen TimeoutError
        /// </summary>
        private List<TimeoutListener> mTimeout;

        /// <summary>
        /// Array of messages to send
        /// </summary>
        #region Sender
        private List<ZensaVioMessage> mMessages = new List<ZensaVioMessage>();
        /// <summary>
        /// Input Stream
        /// </summary>
        private Stream mInput;

        /// <summary>
        /// Output Stream
        /// </summary>
        private Stream mOutput;

        /// <summary>
        /// Current sessionId
        /// </summary>
        private int mSession = 0xff;
        #endregion Sender

        #region Receiver

        /// <summary>
        /// Some DTCO has a strange behaviour: they will start a download, but if it takes too long,
        /// they abort sending, yet stay in download session. This boolean makes sure, that the program
        /// will explicitely ask for keep-alive-message.
        /// </summary>
        private bool mExclusiveDownload = false;

        /// <summary>
        /// ZensavioService instance
        /// </summary>
        private ZensaVioService mService;

        /// <summary>
        /// PIN for Authentification
        /// </summary>
        private string mPin = "000000";
        /// <summary>
        ///  The UUID that identify the serial port profil in bluetooth
        /// </summary>
        private readonly string _uuid = "00001101-0000-1000-8000-00805F9B34FB";

        /// <summary>
        /// Zuletzt empfangene Rohdaten
        /// </summary>
        private sbyte[] _buffer;

        /// <summary>
        /// Zeitpunkt des letzten Lesevorgangs
        /// </summary>
        private DateTime LastRead;

        private Task t;
        #endregion Receiver

        /// <summary>
        /// Sender CancellationTokenSource
        /// </summary>
        #region CancellationTokenSource
        private CancellationTokenSource source;
        private CancellationToken cancellationToken;
        #endregion CancellationTokenSource

        /// <summary>
        /// concurrent collection for cancellation thread
        /// </summary>
        private ConcurrentBag<Task> tasks = new ConcurrentBag<Task>();

        public ZensaVioManager()
        {
            source = new CancellationTokenSource();
            cancellationToken = source.Token;
        }
        /// <summary>
        /// Initialisiert Bluetooth
        /// </summary>
        public virtual void SLIntialize(ZensaVioService slService, BluetoothDevice device,string pin)
        {
            mService = slService;
            _nativeBTDevice = device;
            try
            {
                // The socket uses the standard Serial Port Profile UUID, so it needs a device that
                // offers an SPP service.
                mSocket = _nativeBTDevice.CreateRfcommSocketToServiceRecord(UUID.FromString(_uuid));
            }
            catch (Exception exception)
            {
                // On failure App.SlClient is cleared, and Start then does not launch the receiver.
                ResetStreamAndSocket();
                App.SlClient = null;
            }
            mPin = pin;
        }

        /// <summary>
        /// Verbindung beginnen
        /// </summary>
        public virtual void Start()
        {
            // Each Start uses a fresh token, because the previous one may already be cancelled or
            // disposed.
            source = new CancellationTokenSource();
            cancellationToken = source.Token;

            if (App.SlClient != null)
            {
                MessagingCenter.Send(new ZensaVioConnectResponse(), "ZensaVioConnectResponse");
                ReceiverInit(true, false);
            }
        }

        /// <summary>
        /// Gibt den Verbindungszustand zurück
        /// </summary>
        /// <returns>Verbindungsstate</returns>
        public virtual int State
        {
            get
            {
                lock (this)
                {
                    return mState;
                }
            }
            set
            {
                lock (this)
                {
                    mState = value;
                }
            }
        }

        /// <summary>
        /// Gibt die aktuelle SessionId zurück
        /// </summary>
        /// <returns>Aktuelle SessionId</returns>
        public virtual int SessionId
        {
            get
            {
                return mSession;
            }
        }

        /// <summary>
        /// Gibt exclusiven Zugriff auf die Datenübertragung
        /// </summary>
        /// <returns>Exclusive download flag</returns>
        public virtual bool ExclusiveDownload
        {
            get
            {
                return mExclusiveDownload;
            }

            set
            {
                mExclusiveDownload = value;
            }
        }

        /// <summary>
        /// Getter for current device (needed for the GUI to display the device
        /// name and address instead of just saying 'connected')
        /// </summary>
        /// <returns>Current device</returns>
        public virtual string Device
        {
            get
            {
                return _nativeBTDevice.Address;
            }
        }

        /// <summary>
        /// Getter for current Device Name
        /// </summary>
        public string Name => _nativeBTDevice.Name;

        /// <summary>
        /// Getter for the native Device
        /// </summary>
        public object NativeBTDevice => _nativeBTDevice;


        public bool IsConnected { get; set; }

        /// <summary>
        /// Open Session with pin
        /// </summary>
        public virtual void OpenSession()
        {
            try
            {
                // Asks the device for a session token with the stored PIN. The reply reaches
                // HandleSession as SESSION_OPENED.
                this.SendRaw(ZensaVioMessage.SessionGetToken(this.mPin));
            }
            catch (IOException)
            {

            }
        }

        /// <summary>
        /// Schließt eine Session
        /// </summary>
        public virtual void CloseSession()
        {
            try
            {
                ZensaVioMessage zensaVioMessage = ZensaVioMessage.SessionClose(false);
                // A normal close has to carry the current session token. A forced close is sent
                // without setting one.
                zensaVioMessage.Token = this.mSession;
                this.SendRaw(zensaVioMessage);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Schließt eine Session erzwungen
        /// </summary>
        public virtual void ForceCloseSession()
        {
            try
            {
                ZensaVioMessage zensaVioMessage = ZensaVioMessage.SessionClose(true);
                this.SendRaw(zensaVioMessage);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Füt die Nachricht in die Senderwarteschlange ein
        /// </summary>
        /// <param name="msg">Sendenachricht</param>
        public virtual void Send(ZensaVioMessage msg)
        {
            // Messages are queued only while State is not None. With State at zero they are
            // silently dropped.
            if (this.State != 0)
            {
                lock (this.mMessages)
                {
                    // This keeps the queue sorted by ascending priority. The message goes after
                    // every entry whose priority is lower or equal, so equal priorities keep their
                    // arrival order, and never ahead of a head message that has already been sent.
                    int i = this.mMessages.Count;
                    while (i > 0 && !(i == 1 && this.mMessages[0].MessageSent))
                    {
                        if (this.mMessages[i - 1].Priority <= msg.Priority) break;
                        i--;
                    }
                    this.mMessages.Insert(i, msg);
                }
                // The pulse wakes the sender loop, which waits on this same monitor.
                lock (this)
                {
                    ConsoleManager.WriteLine("Notify Sender");
                    Monitor.Pulse(this);
                }
            }
        }

        /// <summary>
        /// Fügt Nachricht der Senderwarteschlange hinzu und setzt die Priorität
        /// neu
        /// </summary>
        /// <param name="msg">Sendenachricht</param>
        /// <param name="priority">Priorität der Nachricht</param>
        public virtual void Send(ZensaVioMessage msg, int priority)
        {
            msg.Priority = priority;
            msg.Age = 0;
            Send(msg);
        }

        /// <summary>
        /// Nimmt eingehende Nachrichten in den Puffer auf
        /// </summary>
        /// <param name="msg">Empfangene Nachricht</param>
        private void Receive(ZensaVioMessage msg)
        {
            // Only the head message that has already been sent can own an incoming reply. If
            // nothing was sent, the reply is discarded.
            ZensaVioMessage zensaVioMessage = null;
            lock (this.mMessages)
            {
                if (this.mMessages.Count > 0 && this.mMessages[0].MessageSent)
                {
                    zensaVioMessage = this.mMessages[0];
                }
            }
            if (zensaVioMessage != null)
            {
                this.Receive(zensaVioMessage.Client, msg);
                lock (this.mMessages)
                {
                    // The head is removed only after the client has handled the reply, so the
                    // sender cannot resend it in the meantime.
                    this.mMessages.Remove(zensaVioMessage);
                    // AntiStarve runs while the lock on mMessages is held, because it changes the
                    // list.
                    this.AntiStarve();
                }
            }
        }

        /// <summary>
        /// Verteilt die empfangene Nachricht
        /// </summary>
        /// <param name="client">Client for this operation</param>
        /// <param name="msg">Empfangene Nachricht</param>
        private void Receive(ZensaVioClient client, ZensaVioMessage msg)
        {
            if (client != null)
            {
                client.Receive(msg);
            }
        }

        /// <summary>
        /// Schließt die Verbindung
        /// </summary>
        public virtual void Disconnect()
        {
            // A close is sent only in state 3. State is set to None before the socket closes so
            // that the sender loop stops.
            if (State == 3)
            {
                CloseSession();
            }
            State = 0;
            CloseConnection();
        }

        /// <summary>
        /// Stops the connection without sending something via bluetooth
        /// </summary>
        public virtual void Shutdown()
        {
            // State None makes Sender leave its loop on the next wake-up, and nothing is sent to
            // the device.
            State = 0;
        }

        /// <summary>
        /// Registriert Objekt für einen TimeoutError
        /// </summary>
        /// <param name="lst">Einzutragendes Objekt</param>
        public virtual void AddTimeoutListener(TimeoutListener lst)
        {
            if (mTimeout == null)
            {
                mTimeout = new List<TimeoutListener>();
            }
            mTimeout.Add(lst);
        }

        /// <summary>
        /// Aushängen für TimeoutErrors
        /// </summary>
        /// <param name="lst">Auszuhängendes Objekt</param>
        public virtual void RemoveTimeoutListener(TimeoutListener lst)
        {
            if (mTimeout != null)
            {
                mTimeout.Remove(lst);
                if (mTimeout.Count == 0)
                {
                    mTimeout = null;
                }
            }
        }

        /// <summary>
        /// Sendet die aktuelle Nachricht erneut
        /// </summary>
        private void Resend()
        {
            lock (this.mMessages)
            {
                if (this.mMessages.Count > 0 && this.mMessages[0].MessageSent)
                {
                    this.mMessages[0].MessageSent = false;
                }
            }
        }

        /// <summary>
        /// Schreibt die Daten auf den Socket. Hier sollte kein Zugriff von anderen
        /// Threads stattfinden
        /// </summary>
        /// <param name="msg">Zu sendende Nachricht</param>
        private void SendRaw(ZensaVioMessage msg)
        {
            // No write happens when there is no socket or it is not connected, and the message is
            // then lost without any error.
            if (mSocket == null) 
            {
                return;
            }
            if (!mSocket.IsConnected)
            {
                return;
            }
            CommandResend.priority = msg.Priority;
            // Session-interface messages carry their own token. Every other message is stamped
            // with the current session id before Finish builds the frame.
            if (msg.Interface != (int)InterfaceTypes.Session)
            {
                msg.Token = mSession;
            }
            msg.Finish();
            try
            { 
                // sbyte[] is reinterpreted as byte[] through object, which the CLR allows for
                // arrays of the same element size. No copy is made.
                mOutput.Write((byte[])(object)msg.Data, 0, msg.Data.Length);
            }
            catch (Exception ioe)
            {
                // A failed write goes to the caller, which handles it as a lost connection.
                throw;
            }
        }

        /// <summary>
        /// Methode für Anti-Starvation auf dem Sendebuffer
        /// </summary>
        private void AntiStarve()
        {
            List<ZensaVioMessage> list = new List<ZensaVioMessage>();
            foreach (ZensaVioMessage current in mMessages)
            {
                // Messages with priority below 2 that have waited more than 10 cycles are raised
                // by one priority and re-inserted. This keeps a steady stream of higher-priority
                // traffic from blocking them forever.
                if (current.Priority < 2 && current.Age > 10)
                {
                    list.Add(current);
                }
                current.IncreaseAge();
            }
            foreach (ZensaVioMessage current2 in list)
            {
                mMessages.Remove(current2);
                // Send resets Age to 0 and takes the mMessages lock again. This works because the
                // caller already holds that lock and Monitor locks are reentrant.
                Send(current2, current2.Priority + 1);
            }
        }

        /// <summary>
        /// Closes the connection
        /// </summary>
        private async void CloseConnection()
        {
            ConsoleManager.WriteLine("ZensaVioManager - CloseConnection()");
            CancellationTokenSource oldSource = null;
            // Queued messages are discarded, and no client is told that its request will never be
            // answered.
            if (mMessages.Count > 0)
            {
                mMessages.Clear();
            }

            ResetStreamAndSocket();
            // Cancellation is delayed by two seconds after the socket closes so that the loops can
            // notice the closed socket first. A new source is swapped in atomically, so a later
            // Start finds a token that has not been cancelled.
            await Task.Delay(2000).ContinueWith((t) =>
            {
                try
                {
                    oldSource = Interlocked.Exchange(ref source, new CancellationTokenSource());
                    if (oldSource != null)
                    {
                        oldSource.Cancel();
                        oldSource.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    ConsoleManager.WriteLine("\nException thrown\n");
                }

                // The background service is stopped only when the user asked for the disconnect
                // from the menu.
                if (App.IsDisconnectFromMenu)
                {
                    BackgroundAggregatorService.StopBackgroundService();
                }
                ConsoleManager.WriteLine("CloseConnection - StopZensaVioResponse");
                MessagingCenter.Send(new StopZensaVioResponse(), "StopZensaVioResponse");

                return;
            }).ConfigureAwait(false);
        }
        /// <summary>
        /// This method resets both streams and the socket
        /// </summary>
        private void ResetStreamAndSocket()
        {
            if (App.SlClient != null)
            {
                App.SlClient = null;
            }
            // App.SlClient is cleared before the streams are closed. Receiver checks SlClient, so
            // it will not start a new connect with these resources.
            App.Reset();

            // Abfangen, falls die Streams bereits geschlossen sind oder der Socket zum Gerät gar nicht geöffnet wurde
            if (mInput != null)
            {
                try
                {
                    mInput.Close();
                }
                catch (Exception e)
                {
                }
                finally
                {
                    mInput = null;
                }
            }

            if (mOutput != null)
            {
                try
                {
                    mOutput.Close();
                }
                catch (Exception e)
                {
                }
                finally
                {
                    mOutput = null;
                }
            }

            if (mSocket != null)
            {
                try
                {
                    mSocket.Close();
                }
                catch (Exception ioe)
                {
                }
                finally
                {
                    mSocket = null;
                }
            }

        }

        /// <summary>
        /// Wird aufgerufen, wenn die Verbindung erfolgreich aufgebaut wurde
        /// </summary>
        private void ConnectionEstablished()
        {
            ConsoleManager.WriteLine("ZensaVio Manager ConnectionEstablished");

            // Once the socket is open the state moves to Connecting, and it becomes Connected only
            // after the device confirms a session.
            State = (int)States.Connecting;
            if (App.SlClient != null)
            {
                App.SlClient.ConnectionEstablished();
            }
        }

        /// <summary>
        /// Wird aufgerufen, wenn eine neue Session erfolgreich geöffnet wurde
        /// </summary>
        /// <param name="id">Neue Session Id</param>
        private void SessionOpened(int id)
        {
            ConsoleManager.WriteLine("ZensaVioManager - SessionOpened");
            App.IsFirstConnect = true;
            // mSession has to be set before State becomes Connected, because the sender starts
            // stamping messages with it right away.
            mSession = id;
            State = (int)States.Connected;

            if (App.SlClient != null)
            {
                App.SlClient.SessionOpened(id);
            }
        }

        /// <summary>
        /// Wird aufgerufen, wenn eine Session geschlossen wird
        /// </summary>

        private void SessionClosed()
        {
            ConsoleManager.WriteLine("ZensaVioManager - SessionClosed");
            State = (int)States.Connecting;

            if (App.SlClient != null)
            {
                App.SlClient.SessionClosed();
                // A reconnect requested by a Dtco timeout opens a new session with the PIN right
                // after the forced close has been confirmed.
                if (App.IsReconnect)
                {
                    ConsoleManager.WriteLine("ZensaVioManager - Reconnect");
                    App.IsReconnect = false;
                    OpenSession();
                }
            }
        }

        /// <summary>
        /// Wird aufgerufen, wenn der Verbindungsversuch fehlschlägt
        /// </summary>
        private void ConnectionFailed()
        {
            try
            {
                ConsoleManager.WriteLine("ZensaVio Manager ConnectionFailed");

                State = (int)States.None;
                if (App.SlClient != null)
                {
                    App.SlClient.ConnectionFailed();
                }
                // Auf jeden Fall die Verbindung beenden und das Senden von Nachrichten
                // beenden.
                CloseConnection();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Wird aufgerufen, wenn die Verbindung verloren geht
        /// </summary>
        public virtual void ConnectionLost()
        {
            ConsoleManager.WriteLine("ZensaVio Manager ConnectionLost");
            try
            {
                // A live session is first closed locally so that the client is told about it
                // before the connection-lost callback.
                if (State == (int)States.Connected)
                {
                    SessionClosed();
                }
  
                State = (int)States.None;
                if (App.SlClient != null)
                {
                    App.SlClient.ConnectionLost();
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Wertet den empfangenen SessionInterface-befehl aus
        /// </summary>
        /// <param name="msg">Empfangene Nachricht</param>
        private void HandleSession(ZensaVioMessage msg)
        {
            switch (msg.GetData(0))
            {
                case (int)Commands.SESSION_OPENED:
                    SessionOpened(msg.Token);
                    break;
                case (int)Commands.SESSION_CLOSED:
                case (int)Commands.SESSION_CLOSED_FORCED:
                    SessionClosed();
                    break;

            }
        }

        /// <summary>
        /// Aktuelle Nachricht wird als fehlerhaft markiert
        /// </summary>
        /// <param name="ex">Dieser Fehler ist aufgetreten</param>
        private void Error(ZensaVioError ex)
        {
            ZensaVioMessage zensaVioMessage = null;
            lock (this.mMessages)
            {
                if (this.mMessages.Count > 0 && this.mMessages[0].MessageSent)
                {
                    zensaVioMessage = this.mMessages[0];
                }
            }
            if (zensaVioMessage != null)
            {
                this.Error(zensaVioMessage.Client, ex);
            }
            else
            {
                this.Error(null, ex);
            }
            lock (this.mMessages)
            {
                // The head is removed even when it was not the sent message. With a null
                // reference, Remove does nothing.
                this.mMessages.Remove(zensaVioMessage);
                this.AntiStarve();
            }
        }
        /// <summary>
        /// Benachrichtigt den Client über aufgetretene Fehler
        /// </summary>
        /// <param name="client">Client being notified</param>
        /// <param name="ex">Dieser Fehler ist aufgetreten</param>
        private void Error(ZensaVioClient client, ZensaVioError ex)
        {
            // Errors with no owning client fall back to the global App.SlClient.
            if (client != null)
            {
                client.Error(ex);
                return;
            }
            try
            {
                if (App.SlClient != null)
                {
                    App.SlClient.Error(ex);
                }
            }
            catch (Exception ex2)
            {
            }
        }

        #region Thread Impl

        /// <summary>
        /// This method is called inside the sender-loop, hence each send-operation
        /// must perform asynchronously. A pending answer blocks every other communication(EX)
        /// </summary>
        /// <param name="running">Send Thread Status</param>
        public void Sender(bool running)
        {
            // Cancellation ends the call with OperationCanceledException. SenderInit catches it
            // and disposes the token source.
            if (cancellationToken.IsCancellationRequested)
            {
                running = false;
                cancellationToken.ThrowIfCancellationRequested();
            }
            while (running)
            {
                lock (this)
                {
                    // The wait times out after 50 s, so an idle Connected link still sends a
                    // config request at least that often.
                    Monitor.Wait(this, 50000);
                }
                int state = State;
                switch (state)
                {
                    case (int)States.None:
                        running = false;
                        break;
                    case (int)States.Connected:
                        ConsoleManager.WriteLine("Sender Message Count : " + mMessages.Count);
                        if (mMessages.Count > 0)
                        {
                            ZensaVioMessage msg = null;
                            lock (mMessages)
                            {
                                msg = mMessages[0];
                            }
                            // MessageSent is set before the write. If a reply arrives during
                            // SendRaw, Receive still matches it to this head message.
                            if (!msg.MessageSent)
                            {
                                try
                                {
                                    msg.MessageSent = true;
                                    SendRaw(msg);
                                }
                                catch (Exception e)
                                {
                                    Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                                    ConnectionLost();
                                }
                            }
                        }
                        else
                        {
                            // With an empty queue every wake-up sends a config request. This works
                            // as the keep-alive for the device.
                            SendRaw(ZensaVioMessage.ConfigRequest(mSession, (int)Devices.Devicearray));
                        }
                        break;

                }
            }
        }

        /// <summary>
        /// This method is called inside the receiver-loop.
        /// </summary>
        /// <param name="running">Receive Thread Status</param>
        public void Receiver(bool running ,bool mKeepAlive)
        {
            ConsoleManager.WriteLine("Receiver : " + running);
            if (cancellationToken.IsCancellationRequested)
            {
                running = false;
                cancellationToken.ThrowIfCancellationRequested();
            }

            if ( App.SlClient != null)
            {
                // The state is set first, and the result is checked again after connecting. If
                // Disconnect or Shutdown changed it in the meantime, the receiver stops without
                // opening a session.
                State = (int)States.WaitForConnection;
                try 
                { 
                    if (mSocket != null && !mSocket.IsConnected)
                    {
                        ConsoleManager.WriteLine("Connecting Zensavio - mSocket.Connect");
                        // Connect blocks until the RFCOMM link is up or fails.
                        mSocket.Connect(); 
                    }
                }
                catch (Java.IO.IOException e)
                {
                    ConsoleManager.WriteLine("Receiver - IOException 1");

                    Utility.HideLoading();
                    // Navigation runs only once a session has been opened at least once, since
                    // SessionOpened sets IsFirstConnect.
                    if (!App.IsFirstConnect)
                    {
                        OnConnectionFailedNavigationHandler();
                    }

                    // The service is unbound so that a new connect attempt can bind it again.
                    CrossCurrentActivity.Current.Activity.UnbindService(MainActivity.serviceConnection);
                    (MainActivity.serviceConnection as SLServiceConnection).IsServiceBonded = false;

                    return;/*if we cant connect return*/ 
                }

                try 
                { 
                    if (mSocket != null)
                    {
                        mInput = mSocket.InputStream; 
                        mOutput = mSocket.OutputStream; 
                    }
                }
                catch (Java.IO.IOException ioe)
                {
                    ConsoleManager.WriteLine("Receiver - IOException 2");
                    Utility.HideLoading();
                    if (!App.IsFirstConnect)
                    {
                        OnConnectionFailedNavigationHandler();
                    }

                    CrossCurrentActivity.Current.Activity.UnbindService(MainActivity.serviceConnection);
                    (MainActivity.serviceConnection as SLServiceConnection).IsServiceBonded = false;
                    return;/*if we cant connect return*/
                }
                if (State != (int)States.WaitForConnection)
                    return;

                ConnectionEstablished();
                // The sender starts before the session request, so it is already waiting when
                // SessionOpened sets Connected.
                SenderInit(true);
                try
                {
                    // A reconnect first force-closes the old session. The session is then reopened
                    // through SessionClosed.
                    if (App.IsReconnect)
                    {
                        ConsoleManager.WriteLine("Force close session ");
                        ForceCloseSession();
                    }
                    else
                    {
                        ConsoleManager.WriteLine("Sending Zensavio PIN to recieve a session Token");
                        SendRaw(ZensaVioMessage.SessionGetToken(mPin));
                    }
                }
                catch (IOException ioe)
                {
                    ConsoleManager.WriteLine("Receiver - IOException 3");
                    Utility.HideLoading();
                    if (!App.IsFirstConnect)
                    {
                        OnConnectionFailedNavigationHandler();
                    }

                    CrossCurrentActivity.Current.Activity.UnbindService(MainActivity.serviceConnection);
                    (MainActivity.serviceConnection as SLServiceConnection).IsServiceBonded = false;
                    return;/*if we cant recieve session token return*/
                }
                while(running)
                { 
                    if (cancellationToken.IsCancellationRequested)
                    {
                        running = false;
                        cancellationToken.ThrowIfCancellationRequested();
                    }
                    int read;
                    int pointer = 0;
                    int length = 0;
                    ZensaVioMessage msg = null;
                    sbyte[] buffer = new sbyte[4096];
                    try
                    {
                        while (true)
                        {
                            if (mSocket == null)
                                break;
                            if (mSocket.IsConnected)
                            {
                                if (mInput.CanRead)
                                {
                                    LastRead = DateTime.Now;
                                    do
                                    {
                                        // Each read appends at pointer into a fixed 4096-byte
                                        // buffer. Nothing here wraps or resets pointer inside the
                                        // inner loop, so reading stops once the buffer is full.
                                        read = mInput.Read((byte[])(object)buffer, pointer, buffer.Length - pointer);
                                        pointer += read;
                                        // The 100 ms pause gives the stream time to report more
                                        // bytes before IsDataAvailable is checked, so a frame that
                                        // arrives in pieces is gathered in one pass.
                                        Thread.Sleep(100);
                                    }
                                    while (pointer < buffer.Length && mInput.IsDataAvailable());

                                    if (pointer >= 5)
                                    {
                                        // The frame header is read as five bytes, and the payload
                                        // length is bytes 3 and 4, high byte first, as
                                        // ZensaVioMessage.Length reads it. A frame counts as
                                        // complete once pointer reaches length + 6. For example,
                                        // bytes 3 and 4 of 0 and 20 give a length of 20, so the
                                        // loop keeps reading until at least 26 bytes are in the
                                        // buffer.
                                        length = ((buffer[3] & 0xff) << 8) | (buffer[4] & 0xff);
                                    }
                                    else
                                    {
                                        // With fewer than five bytes the header is incomplete, so
                                        // reading goes on into the same buffer at the current
                                        // pointer.
                                        continue;
                                    }
                                    if (pointer < length + 6)
                                    {
                                        continue;
                                    }
                                
                                    _buffer = new sbyte[pointer];
                                    Array.Copy(sourceArray: buffer, sourceIndex: 0, destinationArray: _buffer, destinationIndex: 0, length: pointer);

                                    msg = new ZensaVioMessage(_buffer);

                                    // Any frame that is not Kwp leaves the read loop as soon as it
                                    // has been parsed, valid or not. Kwp frames leave once they
                                    // are valid, and until then they keep accumulating; a full
                                    // buffer leaves as an invalid frame.
                                    if (msg.Interface != (int)InterfaceTypes.Kwp)
                                    {
                                        break;
                                    }

                                    if (msg.Interface == (int)InterfaceTypes.Kwp)
                                    {
                                        ConsoleManager.WriteLine("Calendar Download - Message length" + pointer);
                                    }
                                    if (msg.Valid || pointer == buffer.Length)
                                        break;
                                }
                                else
                                {
                                    // While the stream cannot be read, a config request is sent
                                    // every 90 s, counted from the last read or request, so the
                                    // link stays active.
                                    TimeSpan ts = DateTime.Now - (LastRead);

                                    if (ts.TotalSeconds > 90)
                                    {
                                        ConsoleManager.WriteLine("ZensaVioManager - Config Request - Every 90 sec");
                                        SendRaw(ZensaVioMessage.ConfigRequest(mSession, (int)Devices.Devicearray));
                                        LastRead = DateTime.Now;
                                    }
                                }
                            }
                        }

                        // When the loop exits because mSocket is null, no new frame was read, and the
                        // last one is not handled again.
                        if (msg == null)
                            continue;
                        if (msg.Valid)
                        {
                            if (cancellationToken.IsCancellationRequested)
                            {
                                running = false;
                                cancellationToken.ThrowIfCancellationRequested();
                            }
                            switch (msg.Interface)
                            {
                                // The session interface is handled before any other, so a
                                // SESSION_OPENED or SESSION_CLOSED frame updates mSession and
                                // State before further messages are sent.
                                case (int)InterfaceTypes.Session:
                                    //sessionhandling must be first, so we don't loose session
                                    HandleSession(msg);
                                    break;
                                case (int)InterfaceTypes.Kwp:
                                    mKeepAlive = false;
                               
                                    // A pending reply of exactly nine bytes or fewer is dropped.
                                    // The queued request stays at the head with MessageSent set,
                                    // so it goes on waiting for the final reply.
                                    if (Download.IsResponsePending(msg))
                                    {
                                        if (msg.Data.Length > 9)
                                        {
                                            // A ResponsePending prefix takes nine bytes. Any bytes
                                            // after it are the real reply, and those are re-parsed
                                            // as a new message and delivered. For example, 30 data
                                            // bytes give a 21-byte message starting at offset 9.
                                            int offset = 9;  //ResponsePending hat die Länge 9, gebe ich so nicht frei weiter, deshalb hier kürzen
                                            int length2 = msg.Data.Length - 9;
                                            ConsoleManager.WriteLine("Calendar Download -IsResponsePending " + length2);
                                            if (length2 > 0)
                                            {
                                                _buffer = new sbyte[length2];
                                                Array.Copy(sourceArray: msg.Data, sourceIndex: offset, destinationArray: _buffer, destinationIndex: 0, length: length2);
                                                msg = new ZensaVioMessage(_buffer);
                                                Receive(msg);  // die eigentliche Nachricht schicken
                                            }
                                        }
                                    }
                                    else
                                    {
                                        Receive(msg);
                                    }
                                    break;
                                case (int)InterfaceTypes.CommandDtco:
                                    mKeepAlive = false;
                       
                                    if (Download.IsResponsePending(msg))
                                    {
                                        if (msg.Data.Length > 9)
                                        {
                                            int offset = 9;  //ResponsePending hat die Länge 9, gebe ich so nicht frei weiter, deshalb hier kürzen
                                            int length3 = msg.Data.Length - 9;
                                            if (length3 > 0)
                                            {
                                                _buffer = new sbyte[length3];
                                                Array.Copy(sourceArray: msg.Data, sourceIndex: offset, destinationArray: _buffer, destinationIndex: 0, length: length3);
                                                msg = new ZensaVioMessage(_buffer);
                                                Receive(msg);  // die eigentliche Nachricht schicken
                                            }
                                        }
                                    }
                                    else
                                    {
                                        Receive(msg);
                                    }
                                    break;

                                case (int)InterfaceTypes.Download:
                                    Receive(msg);
                                    break;
                                case (int)InterfaceTypes.Command:
                                    Receive(msg);
                                    break;
                                case (int)InterfaceTypes.Dtco:
                                    ConsoleManager.WriteLine("ZensaVioManager - " + msg.GetData(1) + ":   " + msg.GetData(0));
                                    switch (msg.GetData(1))
                                    {
                                        // Receive timeouts from the DTCO clear the whole queue and
                                        // force the session closed. IsReconnect makes
                                        // SessionClosed open a new session with the PIN.
                                        case ZensaVioMessage.ERROR_OTHER_SESSION:  // -8
                                            mMessages.Clear();
                                            App.IsReconnect = true;
                                            ForceCloseSession();

                                            break;
                                        case ZensaVioMessage.ERROR_TOKEN_ERROR:  //-7
                                            mMessages.Clear();
                                            App.IsReconnect = true;
                                            ForceCloseSession();
                                            break;
                                        case ZensaVioMessage.ERROR_TIMEOUT:  // -1
                                            Error(new TimeoutError((int)msg.GetData(0)));
                                            break;
                                        case ZensaVioMessage.ERROR_BUFFER_OVERFLOW:  // -4
                                            Error(new BufferOverflowError((int)msg.GetData(0)));
                                            break;
                                        case ZensaVioMessage.ERROR_BUSY:  // -2
                                            Error(new BusyError((int)msg.GetData(0)));
                                            break;
                                        case ZensaVioMessage.ERROR_INVALID_TOKEN:  // -6
                                            Error(new InvalidTokenError((int)msg.GetData(0)));
                                            break;
                                        case ZensaVioMessage.ERROR_NAK:  //-11
                                            Error(new NakError((int)msg.GetData(0)));
                                            break;
                                        case ZensaVioMessage.ERROR_NO_DATA:  //-3
                                            Error(new NoDataError((int)msg.GetData(0)));
                                            break;
                                        case ZensaVioMessage.ERROR_RESEND_BLOCK:  //-9
                                            Error(new ResendBlockError((int)msg.GetData(0)));
                                            break;
                                        case ZensaVioMessage.ERROR_TRANSMISSION_ERROR:  // TransmissionError -5
                                            Error(new TransmissionError((int)msg.GetData(0)));
                                            break;
                                        case ZensaVioMessage.ERROR_UPDATE_MODE:  // UpdateError - 12
                                            Error(new UpdateModeError((int)msg.GetData(0)));
                                            break;
                                        case ZensaVioMessage.ERROR_WRONG_ID:  //-10
                                            Error(new WrongIdError((int)msg.GetData(0)));
                                            break;
                                        case ZensaVioMessage.ERROR_WRONG_PIN:  //-13 
                                            Error(new WrongPinError((int)msg.GetData(0)));
                                            break;
                                        // Any Dtco status code not listed here is passed to the
                                        // waiting client as an ordinary reply.
                                        default:
                                            Receive(msg);
                                            break;
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                        else
                        {
                            // An invalid frame is reported as a checksum error against the request
                            // at the head of the queue, and that request is removed.
                            ConsoleManager.WriteLine("Checksum Error : " + msg.GetData(0));
                            Error(new ChecksumError((int)msg.GetData(0)));
                        }
                    }
                    catch (Exception e)
                    {
                        ConsoleManager.WriteLine("Receiver - IOException 4 ");
                        // Any exception in one receive cycle drops every queued message. The
                        // waiting callers then get no reply and no error.
                        mMessages.Clear();
                    }
                    // Wakes the sender after each received frame, so the next queued message goes
                    // out without waiting for the 50 s Monitor timeout.
                    lock (this)
                    {
                        Monitor.Pulse(this);
                    }
                }
                // Reaching this point stops the sender on its next wake-up.
                State = (int)States.None;
            }
        }

        private void OnConnectionFailedNavigationHandler()
        {
            if (App.LastMode == ReplyMode.CALMODE)
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                {
                    // On an empty stack or on MainPage the target view is pushed. Otherwise it
                    // replaces the top page, inserted before it and then popped, so Back skips the
                    // failed page.
                    if (Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count <= 0)
                    {
                        await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new DriverActivityView());
                    }
                    else if (Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() == typeof(MainPage))
                    {
                        await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new DriverActivityView());
                    }
                    else
                    {
                        Xamarin.Forms.Application.Current.MainPage.Navigation.InsertPageBefore(new DriverActivityView(),
                            Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Last());
                        await Xamarin.Forms.Application.Current.MainPage.Navigation.PopAsync();
                    }

                });
            }
            else
            {
                App.veiwModelNumber = 1;
                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                {
                    if (Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count <= 0)
                    {
                        await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new ConnectZensavioView(true,true));
                    }
                    else if (Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Last().GetType() == typeof(MainPage))
                    {
                        await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new ConnectZensavioView(true, true));
                    }
                    else
                    {
                        Xamarin.Forms.Application.Current.MainPage.Navigation.InsertPageBefore(new ConnectZensavioView(true, true),
                            Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Last());
                        await Xamarin.Forms.Application.Current.MainPage.Navigation.PopAsync();
                    }

                });
            }
        }

        /// <summary>
        /// Init Sender thread 
        /// </summary>
        public async void SenderInit(bool running)
        {
            CancellationTokenSource loopSource = source;
            try
            {
                await Task.Run(() =>
                {
                    // Receiver returns after each connect failure, and this loop calls it again
                    // until the token is cancelled, which retries the connect.
                    while (!cancellationToken.IsCancellationRequested)
                    {
                        Sender(running);
                    }
                    // The cancelled token is rethrown so that Task.Run ends as cancelled, and the
                    // catch below logs it.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                    }
                }, cancellationToken);

            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine("OperationCanceledException");
            }
            finally
            {
                // Whichever loop ends first disposes the shared source it started with, not one
                // that CloseConnection or a new Start has put in its place since. A later Cancel
                // on that disposed source throws, and CloseConnection catches that.
                loopSource.Dispose();
            }
        }

        /// <summary>
        /// Init Receiver thread 
        /// </summary>
        public async void ReceiverInit(bool running, bool mKeepAlive)
        {
            CancellationTokenSource loopSource = source;
            try
            {
               await Task.Run(() =>
                {
                    while (!cancellationToken.IsCancellationRequested)
                    {
                        Receiver(running, mKeepAlive);
                    }
                    if (cancellationToken.IsCancellationRequested)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                    }
                }, cancellationToken);

            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine("OperationCanceledException");
            }
            finally
            {
                loopSource.Dispose();
            }
        }

        #endregion Thread Impl


        /// <summary>
        /// Every instance counts as equal to any other manager or client.
        /// </summary>
        public bool Equals(IZensaVioManager other)
        {
            return true;
        }

        public bool Equals(IBTClient other)
        {
            return true;
        }
    }
}
