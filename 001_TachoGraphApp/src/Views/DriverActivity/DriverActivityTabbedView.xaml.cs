/*
 * Shows a selected calendar entry's driver activity as tabs: the constructor reads the view
 * model's selected calendar button model once and adds a summary tab when it has a summary, then
 * one tab per vehicle. Each time the page appears it sets the view model's icon on and subscribes
 * to two MessagingCenter messages. A connect response turns the icon on and registers the view
 * model as a listener on App.SlClient, and a stop response turns it off. Both subscriptions are
 * removed when the page disappears.
 */
using System;
using System.Reactive.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TachoGraphApp.Messages;
using TachoGraphApp.ViewModels.DriverActivity;
using TachoGraphApp.Localisation;
using TachoGraphApp.Calendar;
using TachoGraphApp.Models;

namespace TachoGraphApp.Views.DriverActivity
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DriverActivityTabbedView : TabbedPage
    {
        private CalendarButtonModel CalendarButtonModel = null;
        private DriverActivityViewModel viewModel = null;

        public DriverActivityTabbedView(DriverActivityViewModel _viewModel)
        {
            InitializeComponent();

            viewModel = _viewModel;
            BindingContext = viewModel;

            CalendarButtonModel = viewModel.SelectedCalendarButtonModel;

            // With no selected model, this constructor adds no tabs.
            if (CalendarButtonModel != null)
            {
                if (CalendarButtonModel.Summary != null)
                {
                    var page = new SummeryDetailPage(CalendarButtonModel) { Title = TranslateExtension.ProvideValue("summary") };

                    Children.Add(page);
                }

                if (CalendarButtonModel.VehicleList != null)
                {
                    // Numbering starts at 1 and is padded to two digits, so the third vehicle's
                    // title is the translated word followed by "03".
                    int vInc = 1;
                    foreach (var vehicle in CalendarButtonModel.VehicleList)
                    {
                        var page = new VehicleDetailPage(vehicle) { Title = TranslateExtension.ProvideValue("vehicle") + " " + (vInc++).ToString("00") };

                        Children.Add(page);
                    }
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            BindAndSubscribeMe();
        }

        public void BindAndSubscribeMe()
        {
            if (viewModel != null)
            {
                // Sets the icon on before any connect message arrives.
                viewModel.UpdateZensavioIcon(true);
            }

            // Removing first means a repeated appearance or call leaves one handler per message
            // instead of stacking duplicates that would each run.
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, nameof(ZensaVioConnectResponse));
            MessagingCenter
                .Subscribe<ZensaVioConnectResponse>(this, nameof(ZensaVioConnectResponse), (messagerep) =>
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

            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, nameof(StopZensaVioResponse));
            MessagingCenter
                .Subscribe<StopZensaVioResponse>(this, nameof(StopZensaVioResponse), (messagestop) =>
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

            // Stops the handlers from changing the view model while the page is hidden.
            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, nameof(StopZensaVioResponse));

            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, nameof(ZensaVioConnectResponse));
        }
    }
}
