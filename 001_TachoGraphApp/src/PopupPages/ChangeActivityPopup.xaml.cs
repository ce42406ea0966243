/*
 * Shows a popup for picking one of three activity types, highlights the current one on open, and
 * keeps the choice as a byte code on a ChangeActivityViewModel bound to the page. Each tap handler
 * calls one of three helper methods, which write the code (Rest 0, Available 1, Working 2) and
 * recolour all three buttons. While the popup is visible, the view model is registered as a
 * ZensaVio listener on App.SlClient, and again after each ZensaVioConnectResponse message. On
 * close, the page underneath gets its bindings back if it is a QUARIREXCounterTabbedView.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Linq;
using TachoGraphApp.Messages;
using TachoGraphApp.Models;
using TachoGraphApp.ViewModels.QUARIREXCounter;
using TachoGraphApp.Views.QUARIREXCounter;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeActivityPopup : PopupPage
    {
        /// <summary>
        /// Created once in the constructor and used both as the binding context and as the listener
        /// handed to App.SlClient.
        /// </summary>
        private readonly ChangeActivityViewModel viewModel;

        public ChangeActivityPopup(ActivityType activityType)
        {
            InitializeComponent();
            viewModel = new ChangeActivityViewModel();
            BindingContext = viewModel;
            // Runs after InitializeComponent, because the helpers recolour the named labels and
            // buttons that it creates.
            HighlightCurrentActivity(activityType);
        }

        private void HighlightCurrentActivity(ActivityType activityType)
        {
            // The helper in each case writes the final code, so the byte cast before it is
            // overwritten (Working becomes 2, Rest becomes 0). Any other activity type highlights
            // nothing and leaves the view model's default code.
            switch (activityType)
            {
                case ActivityType.Available:
                    {
                        AvailableActive();
                        break;
                    }
                case ActivityType.Working:
                    {
                        viewModel.SelectedActivityType = (byte)activityType;
                        WorkingActive();
                        break;
                    }
                case ActivityType.Rest:
                    {
                        viewModel.SelectedActivityType = (byte)activityType;
                        RestActive();
                        break;
                    }
                default:
                    break;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Adds the listener only when a client exists; if none does yet, the subscription
            // below adds it once a connect response arrives.
            if (viewModel != null)
            {
                App.veiwModelNumber = 7;
                if (App.SlClient != null)
                {
                    App.SlClient.AddZensaVioListener(viewModel);
                }
            }
            // Removing any earlier subscription first means that appearing twice does not stack
            // two handlers on this instance.
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            MessagingCenter.Subscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse", (messagerep) =>
            {
                if (viewModel != null)
                {
                    if (App.SlClient != null)
                    {
                        App.SlClient.AddZensaVioListener(viewModel);
                    }
                }

            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            // Nothing in this page subscribes to StopZensaVioResponse, so this unsubscribe has no
            // effect unless another page subscribed with this instance.
            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
            try
            {

                // Last() throws on an empty stack, and a null MainPage throws here too; the catch
                // below absorbs both.
                var currentPage = Application.Current.MainPage.Navigation.NavigationStack.Last();
                if (currentPage == null)
                {
                    return;
                }

                // The exact type is compared, so a subclass of QUARIREXCounterTabbedView is not
                // rebound.
                if (currentPage.GetType() == typeof(QUARIREXCounterTabbedView))
                {
                    (currentPage as QUARIREXCounterTabbedView).BindAndSubscribeMe();
                }
            }
            catch (Exception)
            {
                //NO NEED TO DO ANYTHING
            }
        }


        private void RestActive()
        {
            // Every helper sets all three label/button pairs: selected resources on the chosen
            // one, deselected on the other two. A missing resource key throws, because the indexer
            // is used without a lookup check.
            viewModel.SelectedActivityType = 0;
            lblRest.TextColor = (Color)Application.Current.Resources["WhiteColor"];
            btnRest.BackgroundColor = (Color)Application.Current.Resources["SteelBlueColor"];
            lblWorking.TextColor = (Color)Application.Current.Resources["DarkGrayTextColor"];
            btnWorking.BackgroundColor = (Color)Application.Current.Resources["AddActivityFrameColor"];
            lblAvailable.TextColor = (Color)Application.Current.Resources["DarkGrayTextColor"];
            btnAvailable.BackgroundColor = (Color)Application.Current.Resources["AddActivityFrameColor"];
        }

        private void WorkingActive()
        {
            viewModel.SelectedActivityType = 2;
            lblWorking.TextColor = (Color)Application.Current.Resources["WhiteColor"];
            btnWorking.BackgroundColor = (Color)Application.Current.Resources["SteelBlueColor"];
            lblRest.TextColor = (Color)Application.Current.Resources["DarkGrayTextColor"];
            btnRest.BackgroundColor = (Color)Application.Current.Resources["AddActivityFrameColor"];
            lblAvailable.TextColor = (Color)Application.Current.Resources["DarkGrayTextColor"];
            btnAvailable.BackgroundColor = (Color)Application.Current.Resources["AddActivityFrameColor"];
        }

        private void AvailableActive()
        {
            viewModel.SelectedActivityType = 1;
            lblAvailable.TextColor = (Color)Application.Current.Resources["WhiteColor"];
            btnAvailable.BackgroundColor = (Color)Application.Current.Resources["SteelBlueColor"];
            lblWorking.TextColor = (Color)Application.Current.Resources["DarkGrayTextColor"];
            btnWorking.BackgroundColor = (Color)Application.Current.Resources["AddActivityFrameColor"];
            lblRest.TextColor = (Color)Application.Current.Resources["DarkGrayTextColor"];
            btnRest.BackgroundColor = (Color)Application.Current.Resources["AddActivityFrameColor"];
        }

        private void btnRest_Tapped(object sender, EventArgs e)
        {
            RestActive();
        }

        private void btnWorking_Tapped(object sender, EventArgs e)
        {
            WorkingActive();
        }

        private void btnAvailable_Tapped(object sender, EventArgs e)
        {
            AvailableActive();
        }

        public async void Cancel_Clicked(object sender, EventArgs args)
        {
            // Only closes the popup; the chosen code stays on the view model and is not sent
            // anywhere from this page.
            await Navigation.PopPopupAsync();
        }

        protected override bool OnBackButtonPressed() => base.OnBackButtonPressed();
    }

}
