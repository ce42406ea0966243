/*
 * Builds its view model from the constructor arguments and, when asked, starts manual entry once
 * construction is done. While visible, it keeps the view model's Zensavio icon and listener
 * registration in step with connect and stop messages, and it drops those subscriptions when it
 * disappears.
 */
using System;
using TachoGraphApp.Localisation;
using TachoGraphApp.Messages;
using TachoGraphApp.ViewModels;
using TachoGraphApp.ViewModels.RemoteControl;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.Views.RemoteControl
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RemoteControl22AndAboveView : ContentPage
    {
        readonly bool IsOtherEntry = false;
        readonly RemoteControl22AndAboveViewModel viewModel = null;
        bool forceToManualEntry = false;

        public RemoteControl22AndAboveView(bool skipHMISessionQuery, string setDriverCardNumber, bool isForceToManualEntry = false)
        {
            InitializeComponent();
            App.veiwModelNumber = 3;
            NavigationPage.SetBackButtonTitle(this, TranslateExtension.ProvideValue("back"));
            // The skip flag goes unchanged to the view model as its first argument.
            IsOtherEntry = skipHMISessionQuery;
            viewModel = new RemoteControl22AndAboveViewModel(IsOtherEntry, setDriverCardNumber);
            BindingContext = viewModel;
            forceToManualEntry = isForceToManualEntry;
            if (isForceToManualEntry)
            {
                // Posted to the main thread so the command runs after the constructor returns; it
                // runs only if CanExecute allows.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (viewModel.ManualEntryCommand.CanExecute(null))
                        viewModel.ManualEntryCommand.Execute(null);
                });
            }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Awaited before the zensavio icon and listener are set up, so stale default split
            // records are gone each time the screen appears.
            await OfflineDatabase.ManualEntryDB.DeleteDefaultSplitRecordsAsync();
            ConsoleManager.WriteLine("RemoteControl22AndAboveView: OnAppearing");
            if (viewModel != null)
            {
                viewModel.UpdateZensavioIcon(true);
                // Reply mode is cleared on each appearance, while OnDisappearing clears LastMode
                // instead.
                App.RMode = ReplyMode.NULL;
                if (App.SlClient != null)
                    App.SlClient.AddZensaVioListener(viewModel);
            }

            // Removing any earlier handler first keeps repeated appearances from stacking
            // handlers, so each connect response is handled once.
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            // A connect response repeats the appearance setup: icon on and the view model re-added
            // as listener when a client exists.
            MessagingCenter.Subscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse", (messagerep) =>
            {
                if (viewModel != null)
                {
                    viewModel.UpdateZensavioIcon(true);
                    if (App.SlClient != null)
                        App.SlClient.AddZensaVioListener(viewModel);
                }
            });

            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
            // A stop response only turns the icon off; the listener registration is left as it is.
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
            App.LastMode = ReplyMode.NULL;
            // Both subscriptions end here, so messages arriving while the page is hidden do not
            // touch the view model.
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
        }
    }
}
