/*
 * Lets the user email the current NLog log file as an attachment, and receives device-client
 * listener callbacks. ShareLogsCommand first disables itself through EnablePairCommand. It then
 * finds the "file" target, renders its file name for the current time to get a path, picks a MIME
 * type per platform and hands a built message to the platform email messenger. After a two-second
 * pause it re-enables itself. IsCommandEnabled is the shared flag read by the command's CanExecute
 * predicate. Session callbacks toggle the connection icon, and errors go to the base error
 * handling.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using NLog;
using NLog.Targets;
using Plugin.Messaging;
using TachoGraphApp.DTCOZensaVioLib.Listener;
using TachoGraphApp.DTCOZensaVioLib.SLException;
using TachoGraphApp.DTCOZensaVioLib.SLUtil;
using TachoGraphApp.Utilities;
using Xamarin.Forms;
using LogLevel = NLog.LogLevel;

namespace TachoGraphApp.ViewModels.Settings
{
    public class LogsViewModel : BaseViewModel, ZensaVioListener
    {
        private Command _shareLogsCommand;

        /// <summary>
        /// The command is created on first access and then cached, so ChangeCanExecute in
        /// EnablePairCommand is raised on the same instance the view bound to.
        /// </summary>
        public ICommand ShareLogsCommand =>
            _shareLogsCommand ?? (_shareLogsCommand = new Command(async command =>
                {
                    // Disabling first means repeated taps cannot start a second send while this
                    // one is still running.
                    EnablePairCommand(false);
                    try
                    {
                        // If no target named "file" exists, the lookup gives null and the FileName
                        // access below throws; a target of another type fails the cast. Either
                        // exception ends in the catch block.
                        var fileTarget = (FileTarget)LogManager.Configuration.FindTargetByName("file");


                        // FileName is an NLog layout, so rendering it against an event stamped
                        // with the current time gives the path the target writes to now; for
                        // example, a date-based layout resolves to the current day's file.
                        var logeventinfo = new LogEventInfo { TimeStamp = DateTime.Now };
                        var filePath=Path.GetFullPath(fileTarget.FileName.Render(logeventinfo));

                        // text/plain is kept for iOS and for any other platform; only Android
                        // switches to application/text.
                        string mimeType = "text/plain";
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            mimeType = "text/plain";
                        }
                        else if (Device.RuntimePlatform == Device.Android)
                        {
                            mimeType = "application/text";
                        }

                        var emailMessenger = CrossMessaging.Current.EmailMessenger;
                        if (emailMessenger.CanSendEmail)
                        {
                            // When email can be sent but attachments are unsupported or the file
                            // does not exist, nothing is sent and no message is shown.
                            if (emailMessenger.CanSendEmailAttachments && File.Exists(filePath))
                            {
                                var email = new EmailMessageBuilder()
                                    .To("developer.one@company.example")
                                    .Cc("developer.two@company.example")
                                    .Subject("App logs for issue analysis")
                                    .Body("Please check logs")
                                    .WithAttachment(filePath, mimeType)
                                    .Build();
                                emailMessenger.SendEmail(email);
                            }
                        }
                        else
                        {
                            Utility.ShowMessage("This device can't send emails", "Error");
                        }
                    }
                    catch (Exception e)
                    {
                        // Any exception is swallowed here; the command is re-enabled after a
                        // pause.
                        await Task.Delay(2000);
                        EnablePairCommand(true);
                    }


                    // The pause keeps the button disabled for two seconds after the mail composer
                    // is handed the message, so an immediate second tap is ignored.
                    await Task.Delay(2000);
                    EnablePairCommand(true);

                },
                command => IsCommandEnabled
            ));

        bool IsCommandEnabled = true;

        /// <summary>
        /// Stores the flag read by CanExecute and then raises ChangeCanExecute on the UI thread,
        /// because the async command body can resume off the main thread; bound controls then
        /// re-query whether they are enabled.
        /// </summary>
        void EnablePairCommand(bool _IsCommandEnabled)
        {
            IsCommandEnabled = _IsCommandEnabled;
            Device.BeginInvokeOnMainThread(() =>
            {
                (ShareLogsCommand as Command).ChangeCanExecute();
            });
        }

        private bool _sendLogsVisibility;
        public bool SendLogsVisibility
        {
            get => _sendLogsVisibility;
            set
            {
                _sendLogsVisibility = value;
                OnPropertyChanged(nameof(SendLogsVisibility));
            }
        }

        public override void StartFetching()
        {
        }
        public override void StopFetching()
        {
        }

        public void ConnectionFailed(ZensaVioClient client){}
        public void ConnectionEstablished(ZensaVioClient client){}
        public void ConnectionLost(ZensaVioClient client){}
        public void SessionOpened(ZensaVioClient client, int id)
        {
            UpdateZensavioIcon(true);
        }
        public void SessionClosed(ZensaVioClient client)
        {
            UpdateZensavioIcon(false);
        }

        public void Receive(ZensaVioClient client, ZensaVioMessage msg)
        {
        }

        public void Error(ZensaVioClient client, ZensaVioError ex)
        {   
            // Clears any loading indicator before logging the error code and handing the error to
            // the shared base handling.
            HideLoading();
            ConsoleManager.WriteLine($"Error - {ex.Code}");
            OnBaseError(client,ex);
        }

        public void Busy(ZensaVioClient client, ZensaVioMessage msg){}
    }
}
