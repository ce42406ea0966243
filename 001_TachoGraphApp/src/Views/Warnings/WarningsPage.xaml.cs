/*
 * Shows a list of warnings through a view model and keeps it in step with messages sent from
 * elsewhere in the app. Each time the page appears it stops fetching, calls UpdateZensavioIcon
 * with true and subscribes to connect, stop and warning-list messages. When the page disappears it
 * removes only the connect and stop subscriptions.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DLToolkit.Forms.Controls;


using TachoGraphApp.Messages;
using TachoGraphApp.Models;
using TachoGraphApp.ViewModels.Warnings;

namespace TachoGraphApp.Views.Warnings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WarningsPage : ContentPage
    {
        private readonly WarningsPageViewModel viewModel;

        /// <summary>
        /// The caller's collection becomes the first WarningList, set before BindingContext so the
        /// first binding already sees it.
        /// </summary>
        public WarningsPage(ObservableCollection<WarningsModel> warningList)
        {
            InitializeComponent();
            viewModel = new WarningsPageViewModel();
            viewModel.WarningList = warningList;
            BindingContext = viewModel;
        }

        protected override async void OnAppearing()
        {           
            base.OnAppearing();
            if (viewModel != null)
            {
                viewModel.StopFetching();
                viewModel.UpdateZensavioIcon(true);
                // When App.nextService is 2, a PeriodicCallQUARIREXCounter is built with false on
                // a thread-pool thread; because of ConfigureAwait(false), the subscriptions below
                // may then run off the UI thread.
                if (App.nextService == 2)
                    await Task.Run(() => { new TachoGraphApp.Services.PeriodicCallQUARIREXCounter(false); }).ConfigureAwait(false);
            }

            // Removing the handler before adding it stops repeated appearances from registering it
            // twice.
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            MessagingCenter.Subscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse", (messagerep) =>
            {
                if (viewModel != null)
                {
                    viewModel.StopFetching();
                    viewModel.UpdateZensavioIcon(true);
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

            MessagingCenter.Subscribe<ObservableCollection<WarningsModel>>(this, "WarningListResponse", (warn) =>
            {
                // WarningList is cleared before each update, so a null payload leaves the list
                // null.
                viewModel.WarningList = null;
                ConsoleManager.WriteLine("Update warning list ");
                if (warn != null)
                {
                    ConsoleManager.WriteLine("Update warning list - List count " + warn.Count.ToString());
                    viewModel.WarningList = warn;
                }
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The warning-list handler is not removed here, so it keeps receiving updates while
            // the page is hidden.
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
        }
    }
}
