/*
 * Runs the connection diagnostic screen: it gives the page the button text, the last-run date and
 * the start command, and it receives the ZensaVio client's connection, session, reply and error
 * callbacks. Starting the test calls StartConfigSerialNumberCommand, and Receive checks the reply.
 * The first 16-character reply marks the test as answered; other replies lead to retries counted
 * in the shared App.retryCount. After more than three failed attempts the session is force-closed
 * with App.IsReconnect set. While App.IsBglistner is set, the button only records the tap in
 * AppSettingsView.IsDiagTapped, and Error later starts the test from that flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TachoGraphApp.DependencyInterfaces;
using TachoGraphApp.DTCOZensaVioLib.Listener;
using TachoGraphApp.DTCOZensaVioLib.Resends;
using TachoGraphApp.DTCOZensaVioLib.SLException;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.Localisation;
using TachoGraphApp.Utilities;
using TachoGraphApp.ViewModels;
using TachoGraphApp.Views.Settings;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TachoGraphApp.Models
{
    /// <summary>
    /// View model for the connection diagnostic; it also acts as the ZensaVio listener, so
    /// replies, errors and session events for the test arrive here.
    /// </summary>
    public class DiagnosticViewModel : BaseViewModel, ZensaVioListener
    {
        /// <summary>
        /// Returned by the command's CanExecute; false while a test runs, so the button is
        /// disabled.
        /// </summary>
        bool IsOperationRunning = true;
        private void SetOperationRunning(Command command, bool is_running)
        {
            IsOperationRunning = is_running;
            // ChangeCanExecute raises the event the bound button listens to, so it is posted to
            // the main thread for the button to update there.
            Device.BeginInvokeOnMainThread(() =>
            {
                command.ChangeCanExecute();
            });
        }

        private string btn_text = TranslateExtension.ProvideValue("start_test");
        public string ButtonText
        {
            get
            {
                return btn_text;
            }
            set
            {
                if (value != btn_text)
                {
                    this.btn_text = value;
                    OnPropertyChanged(nameof(ButtonText));
                }
            }
        }

        /// <summary>
        /// Shows "NA" when no test date was stored (DateTime.MinValue) or no ILocalize service is
        /// registered; otherwise the time part follows the device clock, such as 14:05 in 24-hour
        /// form or 02:05 PM in 12-hour form.
        /// </summary>
        private string diagnosticLastDate = PreferencesUtil.DiagnosticLastDate == DateTime.MinValue
                                          ? "NA" : DependencyService.Resolve<ILocalize>() == null
                                          ? "NA" : DependencyService.Resolve<ILocalize>().Is24HourFormat()
                                          ? PreferencesUtil.DiagnosticLastDate.ToString("dd.MM.yyyy HH:mm")
                                          : PreferencesUtil.DiagnosticLastDate.ToString("dd.MM.yyyy hh:mm tt");

        public string DiagnosticLastDate
        {
            get
            {
                return diagnosticLastDate;
            }
            set
            {
                if (value != diagnosticLastDate)
                {
                    this.diagnosticLastDate = value;
                    OnPropertyChanged(nameof(DiagnosticLastDate));
                }
            }
        }

        Command startDiagnosticCommand;

        public ICommand StartDiagnosticCommand
        {
            get
            {
                // Built once, so the instance disabled inside the handler is the one bound to the
                // button.
                return startDiagnosticCommand ?? (startDiagnosticCommand = new Command(async () =>
                {
                    // During background listening the test is not sent from here: the first tap
                    // sets IsDiagTapped and shows the wait indicator, and Error uses that flag to
                    // start the test.
                    if (App.IsBglistner)
                    {
                        if (!AppSettingsView.IsDiagTapped)
                        {
                            AppSettingsView.IsDiagTapped = true;
                            ShowLoading(TranslateExtension.ProvideValue("please_wait"));
                        }
                        return;
                    }

                    // Disables the button until the steps below finish; StartDiagnosticCommand
                    // returns this same cached instance.
                    SetOperationRunning(StartDiagnosticCommand as Command, false);
                    ShowLoading(TranslateExtension.ProvideValue("please_wait"));
                    StartConfigSerialNumberCommand();
                    // After the one-second delay the last-run date is stamped whether or not a
                    // reply has arrived.
                    await Task.Delay(1000);
                    PreferencesUtil.DiagnosticLastDate = DateTime.Now;
                    DiagnosticLastDate = PreferencesUtil.DiagnosticLastDate == DateTime.MinValue
                        ? "NA" : DependencyService.Resolve<ILocalize>() == null
                        ? "NA" : DependencyService.Resolve<ILocalize>().Is24HourFormat()
                        ? PreferencesUtil.DiagnosticLastDate.ToString("dd.MM.yyyy HH:mm")
                        : PreferencesUtil.DiagnosticLastDate.ToString("dd.MM.yyyy hh:mm tt");
                    SetOperationRunning(StartDiagnosticCommand as Command, true);
                    
                }, () =>
                    {
                        return IsOperationRunning;
                    }));
            }
        }

        /// <summary>
        /// Whether the 16-character reply to the serial-number request has arrived in the current
        /// session; SessionOpened clears it.
        /// </summary>
        bool firstCommandReceived = false;

        public DiagnosticViewModel() : base()
        {
            RefereshDiagnosticCollection();
        }

        /// <summary>
        /// Expands only the tapped item, or collapses all if it was already expanded. Example:
        /// tapping an expanded item sets toNormal, collapses every item and shows start_test;
        /// tapping a collapsed one expands it alone and shows test_again.
        /// </summary>
        public void Reset(DiagnosticModel model)
        {
            bool toNormal = model != null && model.IsExpandable;

            if (DiagnosticList != null && model != null)
            {
                DiagnosticList.ToList().ForEach(d => { d.IsExpandable = false; });
                int index = DiagnosticList.ToList().FindIndex(d => d.DiagnosisType == model.DiagnosisType);
                if (index >= 0 && index < DiagnosticList.Count)
                {
                    DiagnosticList[index].IsExpandable = !toNormal;
                    ButtonText = toNormal ? TranslateExtension.ProvideValue("start_test") : TranslateExtension.ProvideValue("test_again");
                }
            }
        }

        #region ZensaVioListener

        #region Connection
        public void ConnectionFailed(ZensaVioClient client)
        {
            HideLoading();
            UpdateZensavioIcon(isConnected: false);
        }

        public void ConnectionEstablished(ZensaVioClient client)
        {
            UpdateZensavioIcon(isConnected: true);
        }

        public void ConnectionLost(ZensaVioClient client)
        {
            HideLoading();
            UpdateZensavioIcon(isConnected: false);
        }

        #endregion

        #region Session
        /// <summary>
        /// Each new session restarts the check, so the serial-number request is sent again and its
        /// reply awaited in Receive.
        /// </summary>
        public void SessionOpened(ZensaVioClient client, int id)
        {
            UpdateZensavioIcon(isConnected: true);
            this.firstCommandReceived = false;
            StartConfigSerialNumberCommand();
        }

        public void SessionClosed(ZensaVioClient client)
        {
            HideLoading();
            UpdateZensavioIcon(isConnected: false);
        }
        #endregion

        #region Reply
        public async void Receive(ZensaVioClient client, ZensaVioMessage msg)
        {
            try
            {
                string replyData = msg.ToHexString();
                // Keeps the middle of the hex string, dropping the first 10 and last 2 characters:
                // a 28-character string leaves 16, the length taken as the first reply. A string
                // shorter than 12 characters throws and ends the handler through the catch.
                replyData = replyData.Substring(10, replyData.Length - 10 - 2);
                ConsoleManager.WriteLine("RMode : " + App.RMode + " ReplyData : " + replyData + " firstCommandReceive " + firstCommandReceived);
                int iface = msg.GetInterface();
                if (!firstCommandReceived && (replyData.Length == 16))
                {
                    App.retryCount = 0;
                    firstCommandReceived = true;
                }
                // Example with retryCount at 0: three wrong-length replies each wait one second
                // and resend; the fourth raises the count to 4, which resets it and force-closes
                // the session for reconnection.
                if (!firstCommandReceived)
                {
                    //get config serial number may be happened before manual resend
                    App.retryCount++;
                    if (App.retryCount <= 3)
                    {
                        ConsoleManager.WriteLine("Wait for 1 sec...");
                        await Task.Delay(1000).ContinueWith(t =>
                        {
                            StartConfigSerialNumberCommand();
                        }).ConfigureAwait(false);
                    }
                    else
                    {
                        App.retryCount = 0;
                        App.IsReconnect = true;
                        App.SlClient.ForceCloseSession();
                    }
                }
                else if (replyData.Equals("7E"))
                {
                    // invalid command from card need to resend fetch value again
                    ++App.retryCount;
                    // A 7E reply resends the stored CommandResend request up to three times; any
                    // other accepted reply resets the shared counter.
                    if (App.retryCount > 3)
                    {
                        App.retryCount = 0;
                        App.IsReconnect = true;
                        App.SlClient.ForceCloseSession();
                    }
                    else
                    {
                        //invalid command from card, so need to resend
                        OnSendCommand(CommandResend.iface, CommandResend.command,
                                      CommandResend.configRequestType, CommandResend.priority);
                    }
                }
                else
                {
                    //Insert Replied Data into the List
                    App.retryCount = 0;
                    // Both modes pass the reply to OnBaseReceive; in any other mode the reply is
                    // dropped.
                    switch (App.RMode)
                    {
                        case ReplyMode.SEQMODE:
                            OnBaseReceive(iface, replyData, VIEW_MODEL.DIAGNOSTIC_VIEW_MODEL);
                            break;
                        case ReplyMode.MANUALPINGMODE:
                            OnBaseReceive(iface, replyData, VIEW_MODEL.DIAGNOSTIC_VIEW_MODEL);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// An error is handled here only while the first reply is missing and fewer than three
        /// retries were counted; the test restarts only when a background-mode tap left
        /// IsDiagTapped set. All other errors go to OnBaseError.
        /// </summary>
        public void Error(ZensaVioClient client, ZensaVioError ex)
        {
            HideLoading();
            ConsoleManager.WriteLine(string.Format("Error - {0}", ex.Code));

            //try for three time if any error comes
            if (!firstCommandReceived && App.retryCount < 3)
            {
                App.retryCount++;
                if (AppSettingsView.IsDiagTapped)
                {
                    AppSettingsView.IsDiagTapped = false;
                    Utility.ShowLoading(TranslateExtension.ProvideValue("please_wait"));
                    StartConfigSerialNumberCommand();
                    PreferencesUtil.DiagnosticLastDate = DateTime.Now;
                    DiagnosticLastDate = PreferencesUtil.DiagnosticLastDate == DateTime.MinValue
                        ? "NA" : DependencyService.Resolve<ILocalize>() == null
                        ? "NA" : DependencyService.Resolve<ILocalize>().Is24HourFormat()
                        ? PreferencesUtil.DiagnosticLastDate.ToString("dd.MM.yyyy HH:mm")
                        : PreferencesUtil.DiagnosticLastDate.ToString("dd.MM.yyyy hh:mm tt");
                }
            }
            else
            {
                OnBaseError(client, ex);
            }
        }

        /// <summary>
        /// A busy reply still shows the link is up, so the icon stays connected.
        /// </summary>
        public void Busy(ZensaVioClient client, ZensaVioMessage msg)
        {
            UpdateZensavioIcon(isConnected: true);
        }
        #endregion

        #endregion

        #region ViewModel

        public override void StartFetching()
        {

        }

        public override void StopFetching()
        {

        }

        #endregion
    }
}
