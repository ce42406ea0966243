/*
 * Handles a page with a switch that turns app logging on and off, and keeps the page's connection
 * icon in step with ZensaVio connect and stop messages. Each toggle checks storage permission and
 * asks for it when it is not granted. A disable line is logged before the preference is cleared.
 * The preference and the send-logs control's visibility are then set from the switch, and an
 * enable line with device details is written. OnAppearing syncs the switch and registers the view
 * model as a listener. OnDisappearing resets App.LastMode and drops both subscriptions.
 */
using System;
using TachoGraphApp.ViewModels.Settings;
using TachoGraphApp.Utilities;
using System.Collections.Concurrent;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using TachoGraphApp.PlatformPermissions;
using Xamarin.Forms;
using TachoGraphApp.ViewModels;
using TachoGraphApp.Messages;

namespace TachoGraphApp.Views.AppSupport
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogsView : ContentPage
    {
        /// <summary>
        /// Built once in the constructor and also set as BindingContext, so switch changes, icon
        /// updates and listener registration all reach the same instance.
        /// </summary>
        readonly LogsViewModel viewModel;

        public LogsView()
        {
            InitializeComponent();
            BindingContext = viewModel = new LogsViewModel();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Remove unused parameter")]
        async void logsSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            // Storage permission is checked on every toggle, whichever way it goes. It is
            // requested only when not already granted, and the logging preference below is updated
            // whatever the result.
            var status1 = await DependencyService.Get<IPlatformPermissions>().CheckPermissionStatusAsync<StoragePermission>();

            if (status1 != TGPlatformPermissionStatus.Granted)
            {
                await DependencyService.Get<IPlatformPermissions>()
                    .RequestPermissionAsync<StoragePermission>();
            }

            // Checked before the preference is overwritten, so the disable line is written only on
            // a real on-to-off change and while the stored flag still reads enabled.
            if (PreferencesUtil.IsLogsEnabled && !e.Value)
            {
                var source = PreferencesUtil.AppConnectionType.ToString();
                ConsoleManager.WriteLine("LOGS DISABLED - MODE " + source);
            }

            // One chained assignment keeps the stored preference and the send-logs control's
            // visibility in step with the switch.
            PreferencesUtil.IsLogsEnabled = viewModel.SendLogsVisibility = e.Value;
            if (PreferencesUtil.IsLogsEnabled == true)
            {
                var source = PreferencesUtil.AppConnectionType.ToString();
                // The name differs by platform: iOS reports DeviceInfo.Name, other platforms
                // report DeviceInfo.Model.
                var deviceName = Device.RuntimePlatform == Device.iOS ? DeviceInfo.Name : DeviceInfo.Model;
                var deviceVersion = DeviceInfo.VersionString;
                ConsoleManager.WriteLine("LOGS ENABLED - MODE " + source + " HANDSET Model - " + deviceName + " Version - " + deviceVersion);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Assigning IsToggled raises Toggled only when the value changes, so syncing to the
            // stored preference can run logsSwitch_Toggled again.
            if (PreferencesUtil.IsLogsEnabled == true)
            {
                logs_switch.IsToggled = true;
            }
            else
            {
                logs_switch.IsToggled = false;
            }
            if (viewModel != null)
            {
                viewModel.UpdateZensavioIcon(true);
                if(App.SlClient != null)
                {
                    App.SlClient.AddZensaVioListener(viewModel);
                }
            }
            // Unsubscribing first leaves one handler per message even when the page appears many
            // times.
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            MessagingCenter.Subscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse", (messagerep) =>
            {
                if (viewModel != null)
                {
                    viewModel.UpdateZensavioIcon(true);
                    if (App.SlClient != null)
                    {
                        App.SlClient.AddZensaVioListener(viewModel);
                    }
                }
            });

            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
            MessagingCenter.Subscribe<StopZensaVioResponse>(this, "StopZensaVioResponse", (messagestop) =>
            {
                if (viewModel != null)
                {
                    viewModel.UpdateZensavioIcon(false);
                }
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Leaving the page clears the app-wide reply mode and drops both subscriptions, so
            // hidden pages get no icon callbacks.
            App.LastMode = ReplyMode.NULL;
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
        }
    }
}
