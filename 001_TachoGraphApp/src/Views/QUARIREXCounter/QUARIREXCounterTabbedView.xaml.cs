/*
 * Builds a bottom-tab page whose tabs all share one QUARIREXCounterViewModel, and ties its
 * ZensaVio messages to when the page is visible. The constructor adds the daily, driving and rest
 * tabs, plus a history tab when the stored DTCO version is at least DTCO_2_2. Each appearance
 * registers the view model as ZensaVio listener, subscribes to connect and stop messages, calls
 * EnableDisableScreenTimeout with true and locks portrait. Disappearing reverses the messages, the
 * timeout call and the orientation lock.
 */
using System;
using TachoGraphApp.CustomLayouts;
using TachoGraphApp.DependencyInterfaces;
using TachoGraphApp.Enum;
using TachoGraphApp.Messages;
using TachoGraphApp.Models;
using TachoGraphApp.Utilities;
using TachoGraphApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DTCOUtilities = TachoGraphApp.Utilities.DTCOUtilities;

namespace TachoGraphApp.Views.QUARIREXCounter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QUARIREXCounterTabbedView : BottomTabbedPage
    {
        /// <summary>
        /// Shared by every tab and by the message handlers; it is set only in the constructor, so
        /// the null checks below only catch a null argument.
        /// </summary>
        readonly QUARIREXCounterViewModel viewModel;

        /// <summary>
        /// objCounterParameters must not be null, since its QUARIREXCounterParameters is read for
        /// every tab.
        /// </summary>
        public QUARIREXCounterTabbedView(QUARIREXCounterViewModel quariRexCounterViewModel, DrivingParametersEventArgs objCounterParameters)
        {
            viewModel = quariRexCounterViewModel;
            InitializeComponent();
            BindingContext = viewModel;

            // Only the daily tab gets the whole event args; the other tabs receive just its
            // QUARIREXCounterParameters.
            this.Children.Add(new QUARIREXCounterView(viewModel, objCounterParameters) { IconImageSource = "ic_bottomNav_daily_sel", Title = Localisation.TranslateExtension.ProvideValue("daily") });
            this.Children.Add(new QUARIREXDrivingOverview(viewModel, objCounterParameters.QUARIREXCounterParameters) { IconImageSource = "ic_bottomNav_driving", Title = Localisation.TranslateExtension.ProvideValue("Driving") });
            this.Children.Add(new QUARIREXRestOverview(viewModel, objCounterParameters.QUARIREXCounterParameters) { IconImageSource = "ic_bottomNav_restbreck", Title = Localisation.TranslateExtension.ProvideValue("Rest") });

            //########check condition for driver history code
            if (PreferencesUtil.DTCOVersion >= DTCOUtilities.DTCOConstants.DTCO_2_2)
            {
                this.Children.Add(new DriverHistoryView(viewModel, objCounterParameters.QUARIREXCounterParameters) { IconImageSource = "ic_bottomNav_history", Title = Localisation.TranslateExtension.ProvideValue("history") });
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Subscribing on each appearance pairs with the unsubscribes in OnDisappearing, so the
            // handlers run only while the page is shown.
            BindAndSubscribeMe();
            Utility.EnableDisableScreenTimeout(true);
            DependencyService.Get<IOrientationHandler>().LockOrientation(TGDeviceOrientation.Portrait);
        }

        public void BindAndSubscribeMe()
        {
            if (viewModel != null)
            {
                viewModel.UpdateZensavioIcon(true);
                if (App.SlClient != null)
                {
                    // veiwModelNumber records which view model is registered as the ZensaVio
                    // listener; 2 marks this page, so returning to the page does not add the same
                    // listener again.
                    if (App.veiwModelNumber != 2)
                    {
                        App.veiwModelNumber = 2;
                        App.SlClient.AddZensaVioListener(viewModel);
                    }
                }
            }
            // Unsubscribing first keeps one handler per message even if this public method runs
            // again while the page is already subscribed.
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            // A connect response turns the icon on and adds the view model to whichever SlClient
            // exists when the message arrives.
            MessagingCenter.Subscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse", messagerep =>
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
            // A stop response only turns the icon off; the view model stays registered as
            // listener.
            MessagingCenter.Subscribe<StopZensaVioResponse>(this, "StopZensaVioResponse", messagestop =>
            {
                if (viewModel != null)
                {
                    viewModel.UpdateZensavioIcon(false);
                }
            });
        }

        /// <summary>
        /// The view model's ZensaVio listener and App.veiwModelNumber stay as they are, so the next
        /// appearance does not add the listener again.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            DependencyService.Get<IOrientationHandler>().UnlockOrientation();
            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            Utility.EnableDisableScreenTimeout(false);
        }
    }
}
