/*
 * Shows a remote-control page that lists three printout types. Tapping one passes that entry's
 * sequence ID to the view model's print command. The list is built once in the constructor and
 * bound to the layout, so each row's Grid carries its PrintOutModel as binding context. While the
 * page is visible, it keeps the view model's link icon in step with connect and stop messages and
 * registers the view model as a listener on the app client. These subscriptions are made on
 * appearing and removed on disappearing.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TachoGraphApp.Models;
using TachoGraphApp.Localisation;
using TachoGraphApp.ViewModels.RemoteControl;
using TachoGraphApp.Messages;

namespace TachoGraphApp.Views.RemoteControl
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrintOutView : ContentPage
    {
        private List<PrintOutModel> printOptionList;
        private RemoteControlBelow22ViewModel viewModel;

        public PrintOutView(RemoteControlBelow22ViewModel _viewModel)
        {
            InitializeComponent();
            // The view model is supplied by the caller rather than created here, and it is set as
            // binding context before its Init runs.
            viewModel = _viewModel;
            BindingContext = viewModel;
            InitMe();
            viewModel.Init();
        }

        private void InitMe()
        {
            // The order of this list is the display order, and each ItemType is the value the
            // print command receives when that row is tapped.
            this.printOptionList = new List<PrintOutModel>()
            {
                new PrintOutModel()
                {
                    Image = "ic_arrow_right",
                    Name = TranslateExtension.ProvideValue("printout_view_driver_day_title"),
                    ItemType = SequenceID.eSequenceID_Driver24HPrintout,
                    BoxviewVisibility = true,
                },
                new PrintOutModel()
                {
                    Image = "ic_arrow_right",
                    Name = TranslateExtension.ProvideValue("printout_view_driver_activitites_title"),
                    ItemType = SequenceID.eSequenceID_DriverActivitiesPrintout,
                    BoxviewVisibility = true,
                },
                new PrintOutModel()
                {
                    Image = "ic_arrow_right",
                    Name = TranslateExtension.ProvideValue("printout_view_vehicle_vdiagram_title"),
                    ItemType = SequenceID.eSequenceID_VehicleDiagramPrintout,
                    BoxviewVisibility = false,
                }
            };
            BindableLayout.SetItemsSource(print_option_layout, printOptionList);
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try {
                if (sender is Grid) {
                    // Rows without a bound model are ignored; a context of another type makes the
                    // cast throw, which the catch below logs.
                    if ((sender as Grid).BindingContext == null) return;
                    var temp = (PrintOutModel) (sender as Grid).BindingContext;
                    if (temp == null) return;
                    // CanExecute gates the call, so a command that is disabled for this sequence
                    // ID does nothing on tap.
                    if(this.viewModel.PrintSequenceButtonCommand.CanExecute(temp.ItemType))
                    {
                        this.viewModel.PrintSequenceButtonCommand.Execute(temp.ItemType);
                    }
                }
            } catch (Exception ex) {
                // Errors are only logged, so a failed tap leaves the page open and unchanged.
                ConsoleManager.WriteLine(string.Format("{0}", ex));
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            BindAndSubscribeMe();
        }

        public void BindAndSubscribeMe()
        {
            if (this.viewModel != null)
            {
                // Assumes a connected link on appearing; a StopZensaVioResponse message later
                // turns the icon to the disconnected state.
                this.viewModel.UpdateZensavioIcon(true);
                if (App.SlClient != null) 
                {
                    App.SlClient.AddZensaVioListener(this.viewModel);
                }
            }
            // Unsubscribing first keeps one handler per message even when the page appears several
            // times, since MessagingCenter would otherwise add a second callback for the same
            // subscriber.
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            MessagingCenter.Subscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse", messagerep =>
            {
                if (this.viewModel != null)
                {
                    // A connect message repeats the appearing steps, setting the icon to connected
                    // and adding the view model as listener on the client again.
                    this.viewModel.UpdateZensavioIcon(true);
                    if (App.SlClient != null) 
                    {
                        App.SlClient.AddZensaVioListener(this.viewModel);
                    }
                }
            });
            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
            MessagingCenter.Subscribe<StopZensaVioResponse>(this, "StopZensaVioResponse", messagestop =>
            {
                if (this.viewModel != null)
                {
                    this.viewModel.UpdateZensavioIcon(false);
                }
            }); 
        }

        protected override void OnDisappearing()
        {
           
            base.OnDisappearing();
            if (this.viewModel != null)
            {
                // Cleared whenever the page leaves the screen, so the flag does not carry over to
                // a later visit.
                this.viewModel.IsNextPagePrintSequence = false;
            }

            // Matches both subscriptions made in BindAndSubscribeMe, so neither handler runs while
            // the page is hidden.
            MessagingCenter.Unsubscribe<ZensaVioConnectResponse>(this, "ZensaVioConnectResponse");
            MessagingCenter.Unsubscribe<StopZensaVioResponse>(this, "StopZensaVioResponse");
        }
    }
}
