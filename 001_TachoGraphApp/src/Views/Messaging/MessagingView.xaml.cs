// Messaging page (pushed from the dashboard): lists the dispatcher chat of MessagingViewModel and sends new messages.
using System.Linq;
using TachoGraphApp.Messages;
using TachoGraphApp.Utilities;
using TachoGraphApp.ViewModels;
using TachoGraphApp.ViewModels.Messaging;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.Views.Messaging
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagingView : ContentPage
    {
        private readonly MessagingViewModel viewModel;

        /// <summary>
        /// The page binds to the shared MessagingViewModel.Instance, so the messages and events of
        /// the view model outlive this page.
        /// </summary>
        public MessagingView()
        {
            InitializeComponent();
            BindingContext = viewModel = MessagingViewModel.Instance;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Removing the handler before adding it keeps exactly one ScrollToEnd handler when the
            // page reappears; otherwise each return to the page would add another and scroll once
            // more per message.
            viewModel.OnScrollToEndEvent -= ScrollToEnd;
            viewModel.OnScrollToEndEvent += ScrollToEnd;
            viewModel.Init();
            BindAndSubscribeMe();
        }

        /// <summary>
        /// Calls UpdateZensavioIcon(true) and registers the view model as a listener whenever a
        /// client exists, then repeats that on each ZensaVioConnectResponse so a link made while
        /// the page is open still reaches the view model.
        /// </summary>
        public void BindAndSubscribeMe()
        {
            viewModel.UpdateZensavioIcon(true);
            if (App.SlClient != null)
                App.SlClient.AddZensaVioListener(viewModel);

            // Unsubscribing first stops repeated calls from stacking handlers.
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            MessagingCenter.Subscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse", (messagerep) =>
            {
                viewModel.UpdateZensavioIcon(true);
                if (App.SlClient != null)
                    App.SlClient.AddZensaVioListener(viewModel);
            });
            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
            // When ZensaVio stops, this handler hides the loading indicator and calls
            // UpdateZensavioIcon(false).
            MessagingCenter.Subscribe<StopZensaVioResponse>(this, "StopZensaVioResponse", (messagestop) =>
            {
                viewModel.HideLoading();
                viewModel.UpdateZensavioIcon(false);
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            viewModel.OnScrollToEndEvent -= ScrollToEnd;
            // The messages shown so far count as read, so the dashboard badge drops them.
            PreferencesUtil.MessageLastReadDate = System.DateTime.Now;
            App.LastMode = ReplyMode.NULL;
            // Both subscriptions end here, so responses that arrive while another page is shown do
            // not touch this page.
            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
        }

        private void ScrollToEnd()
        {
            // The scroll is posted to the main thread, where the list view must be touched,
            // whichever thread raised the event.
            Device.BeginInvokeOnMainThread(() =>
            {
                var group = viewModel.MessagesList?.LastOrDefault();
                // Scrolls to the last item of the last group; a null, empty or item-less list does
                // nothing.
                if (group != null && group.Count > 0)
                    lstMessages.ScrollTo(group.Last(), group, ScrollToPosition.End, false);
            });
        }
    }
}
