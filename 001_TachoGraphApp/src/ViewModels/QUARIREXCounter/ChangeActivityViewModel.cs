/*
 * Sends a remote activity change to the connected device and handles the replies.
 * SetActivityCommand sets isSetActivityClicked and sends a fixed K-line request through
 * App.SlClient. Replies come back through the ZensaVioListener callbacks to Receive. Receive trims
 * the hex frame and maps known reply codes to a toast or message plus closing the popup. For HMI
 * session status replies it sends a fresh working-state query through StartFetching. Other replies
 * go to OnBaseReceiveHMI, together with a request string built from cardSlot and
 * SelectedActivityType.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using TachoGraphApp.Utilities.ZensavioUtilities;
using TachoGraphApp.OfflineDatabase;
using TachoGraphApp.Utilities.DTCOUtilities;
using TachoGraphApp.Utilities;
using TachoGraphApp.DTCOZensaVioLib.Listener;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.DTCOZensaVioLib.SLException;
using Xamarin.Forms;
using TachoGraphApp.Localisation;
using Rg.Plugins.Popup.Extensions;

namespace TachoGraphApp.ViewModels.QUARIREXCounter
{
    public class ChangeActivityViewModel : BaseViewModel, ZensaVioListener
    {
        /// <summary>
        /// Activity code appended to the relayed request as two decimal digits; e.g. 3 becomes "03"
        /// and 12 stays "12".
        /// </summary>
        public byte SelectedActivityType = 0;
        /// <summary>
        /// Latest reply as hex text; Receive overwrites it step by step while trimming and
        /// error-checking.
        /// </summary>
        string replyData = string.Empty;
        /// <summary>
        /// Two-character slot code placed between the fixed prefix and the activity code in the
        /// relayed request.
        /// </summary>
        string cardSlot = "00";
        /// <summary>
        /// Backs the command's CanExecute; EnableCommand sets it and raises the change
        /// notification.
        /// </summary>
        private bool IsCommandEnabled = true;
        /// <summary>
        /// Receive ignores every reply until this flag has been set by the command at least once.
        /// </summary>
        private bool isSetActivityClicked = false;
        /// <summary>
        /// metaData comes from the shared session instance; Receive reads the card number from it.
        /// </summary>
        public ChangeActivityViewModel() => metaData = SessionMetaData.GetInstance();

        /// <summary>
        /// Expression-bodied, so every read of this property builds a new Command around the same
        /// execute and can-execute delegates.
        /// </summary>
        public ICommand SetActivityCommand => new Command(async (command) =>
        {
            try
            {
                // Set before sending, because the reply arrives on a listener callback and Receive
                // drops it while the flag is false.
                isSetActivityClicked = true;
                if (App.SlClient != null)
                {                
                    // Nothing is sent without a client, but the wait and re-enable below still
                    // run.
                    App.SlClient.Send(App.SlClient.KlineRequest(new sbyte[] { 0x22, -2, 0x04 }), 2);                
                }
                
                // Waits two seconds before re-enabling, on both this path and the exception path,
                // so the command state is restored either way.
                await Task.Delay(2000);
                EnableCommand(true);
            }
            catch (System.Exception)
            {
                // A failed send is swallowed; the same wait and re-enable keep the command usable.
                await Task.Delay(2000);
                EnableCommand(true);
            }
        },
(command) =>
{
    // CanExecute reads the flag when queried, so bound controls only see a change after
    // ChangeCanExecute is raised.
    return IsCommandEnabled;
});
        void EnableCommand(bool _IsCommandEnabled)
        {

            IsCommandEnabled = _IsCommandEnabled;

            // ChangeCanExecute raises CanExecuteChanged, which updates bound controls, so it is
            // queued onto the UI thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                ((Command)SetActivityCommand).ChangeCanExecute();
            });
        }
        #region "ZensaVio Listener"

        /// <summary>
        /// The busy, connection and session callbacks are required by ZensaVioListener and do
        /// nothing here.
        /// </summary>
        public void Busy(ZensaVioClient client, ZensaVioMessage msg)
        {

        }

        public void ConnectionEstablished(ZensaVioClient client)
        {

        }

        public void ConnectionFailed(ZensaVioClient client)
        {

        }

        public void ConnectionLost(ZensaVioClient client)
        {

        }

        public void Error(ZensaVioClient client, ZensaVioError ex)
        {
            // Stops the loading indicator and logs the error code before the base class handles
            // the error.
            HideLoading();
            ConsoleManager.WriteLine(string.Format("Error - {0}", ex.Code));
            OnBaseError(client, ex);
        }

        public void Receive(ZensaVioClient client, ZensaVioMessage msg)
        {
            replyData = msg.ToHexString();

            try
            {
                if (isSetActivityClicked)
                {
                    if (!string.IsNullOrWhiteSpace(replyData))
                    {
                        // Keeps the payload between the first 10 and the last 2 hex characters;
                        // e.g. a 20-character reply keeps characters 10 to 17. A reply shorter
                        // than 12 characters throws here and the empty catch swallows it.
                        replyData = replyData.Substring(10, replyData.Length-2-10);
                        ConsoleManager.WriteLine(string.Format("RMode: {0}, Receive: {1}", App.RMode, replyData));                        
                        // The error check's result replaces the payload, so every comparison below
                        // uses it.
                        replyData = CheckRemoteControlErrorResponse(replyData);                        
                        // Codes are compared case-insensitively; this code shows the success toast
                        // and closes the popup on the UI thread.
                        if (StringHelper.EqualsIgnoreCase(replyData, "7101F005"))
                        {
                            Utility.ToastLong(TranslateExtension.ProvideValue("activity_changed"));
                            //REGION D REMOTE CONTROLE CHANGE ACTIVITY   1/3                       

                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await Xamarin.Forms.Application.Current.MainPage.Navigation.PopPopupAsync(true).ConfigureAwait(false);
                            });

                        }
                        else if (StringHelper.EqualsIgnoreCase(replyData, "7F3135"))
                        {
                            //REGION D REMOTE CONTROLE CHANGE ACTIVITY   2/3
                            App.MTapped = ModeTapped.NULL;
                            // This code also ends the HMI session: the preference is cleared and
                            // the stored session for the card is deleted.
                            PreferencesUtil.IsHMISessionEnabled = false;
                            // metaData is fetched again if null before its card number is read.
                            if (metaData == null) {
                                    metaData = SessionMetaData.GetInstance();
                                }
                            // Delete and popup close happen only when a card number is known; the
                            // message below shows in every case.
                            if (!string.IsNullOrWhiteSpace(metaData.CardNumber))
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    // The delete completes before the popup is popped, since both
                                    // are awaited in order inside one lambda.
                                    await HMISessionDB.DeleteRecordAsync(metaData.CardNumber).ConfigureAwait(true);
                                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PopPopupAsync(true).ConfigureAwait(false);
                                });
                            }
                            // Called directly, not inside the queued lambda, so it can appear
                            // before the delete and pop finish.
                            Utility.ShowMessage(TranslateExtension.ProvideValue("conditions_not_Correct"));
                        }
                        else if (StringHelper.EqualsIgnoreCase(replyData, "7F3121"))
                        {
                            // Each code in this chain clears the tapped mode, queues a popup close
                            // on the UI thread and shows the message chosen for it.
                            App.MTapped = ModeTapped.NULL;
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await Xamarin.Forms.Application.Current.MainPage.Navigation.PopPopupAsync(true).ConfigureAwait(false);
                            });
                            Utility.ShowMessage(TranslateExtension.ProvideValue("clear_token"));
                        }
                        else if (StringHelper.EqualsIgnoreCase(replyData, "7F3122"))
                        {
                            App.MTapped = ModeTapped.NULL;
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await Xamarin.Forms.Application.Current.MainPage.Navigation.PopPopupAsync(true).ConfigureAwait(false);
                            });
                            Utility.ShowMessage(TranslateExtension.ProvideValue("conditions_not_Correct"));

                        }
                        else if (StringHelper.EqualsIgnoreCase(replyData, "7F3137") || (StringHelper.EqualsIgnoreCase(replyData, "7F3131")) ||(StringHelper.EqualsIgnoreCase(replyData, "7F3178")))
                        {
                            // These three codes share the general message.
                            App.MTapped = ModeTapped.NULL;
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await Xamarin.Forms.Application.Current.MainPage.Navigation.PopPopupAsync(true).ConfigureAwait(false);
                            });
                            Utility.ShowMessage(TranslateExtension.ProvideValue("general_message"));
                        }
                        else
                        {
                            //NON REGION D REMOTE CONTROLE CHANGE ACTIVITY   3/3
                            string muteString = string.Empty;
                            // Only replies containing a timestamp, HMI session status or
                            // open-session response get a request string; any other reply is
                            // relayed with muteString empty.
                            if (replyData.Contains(CommandSet.RESPONSE_DTCO_TIMESTAMP) ||
                            replyData.Contains(CommandSet.GETRHMISESSIONSTATUS_RESPONSE)||
                            replyData.Contains(CommandSet.OPENHMI_SESSION_RESPONSE))
                            {
                                if (replyData.Contains(CommandSet.GETRHMISESSIONSTATUS_RESPONSE))
                                {
                                    // Status is the two characters at offset 8 of the trimmed
                                    // payload.
                                    string status = replyData.Substring(8, 2);
                                    // Status "01": ConfigureAwait(true) resumes on the captured
                                    // context, so the confirmation shows after the pop. Then the
                                    // state is queried again and the method returns without
                                    // relaying.
                                    if (status.Equals("01"))
                                    {
                                        App.MTapped = ModeTapped.NULL;
                                        Device.BeginInvokeOnMainThread(async () =>
                                        {
                                            await Xamarin.Forms.Application.Current.MainPage.Navigation.PopPopupAsync(true).ConfigureAwait(true);
                                            Utility.ShowMessage(TranslateExtension.ProvideValue("confirm_hmi_message"));
                                        });
                                        StartFetching();
                                        return;
                                    }
                                    else if (status.Equals("20") || status.Equals("22") || status.Equals("2F") || status.Equals("21"))
                                    {
                                        // Statuses 20, 22, 2F and 21 end processing the same way.
                                        // Only 20 also clears the HMI preference, deletes the
                                        // stored session and shows the rejection message.
                                        App.MTapped = ModeTapped.NULL;
                                        if (status.Equals("20"))
                                        {
                                            PreferencesUtil.IsHMISessionEnabled = false;
                                            if (metaData == null) {
                                                metaData = SessionMetaData.GetInstance();
                                            }
                                            if (!string.IsNullOrWhiteSpace(metaData.CardNumber))
                                            {
                                                    Device.BeginInvokeOnMainThread(async () =>
                                                    {
                                                    await HMISessionDB.DeleteRecordAsync(metaData.CardNumber).ConfigureAwait(true);
                                                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PopPopupAsync(true).ConfigureAwait(true);
                                                    Utility.ShowMessage(TranslateExtension.ProvideValue("session_rejected"));
                                                    });
                                            }
                                        }
                                        // A re-query and an early return; any other status falls
                                        // through to build the request below.
                                        StartFetching();
                                        return;
                                    }
                                }
                                 
                                // Example: cardSlot "00" and SelectedActivityType 2 give
                                // "3101F005" + "00" + "02" = "3101F0050002".
                                muteString = "3101F005" + cardSlot + SelectedActivityType.ToString("00");
                            }
                            // Every reply that matched no code above and no status branch ends
                            // here.
                            OnBaseReceiveHMI(replyData,muteString);//relay the happy flow           
                       }
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        public void SessionClosed(ZensaVioClient client)
        {

        }

        public void SessionOpened(ZensaVioClient client, int id)
        {

        }
        #endregion

        /// <summary>
        /// Queries driver 1 working state. When SlClient is null, the null-conditional also skips
        /// building the request argument.
        /// </summary>
        public override void StartFetching()
        {

            App.SlClient?.Send(App.SlClient.KlineRequest(Utility.HexStringToSByteArray(DTCOConstants.COMMAND_DRIVER_1_WORKING_STATE)), 2);

        }

        /// <summary>
        /// StartFetching sends one request and starts no timer, so there is nothing to stop.
        /// </summary>
        public override void StopFetching()
        {

        }
    }
}
