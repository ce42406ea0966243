/*
 * Displays the driver's name and the date and time a vehicle check was last sent, with Cancel to
 * close the popup.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using TachoGraphApp.Enum;
using TachoGraphApp.Localisation;
using TachoGraphApp.Utilities;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VehicleCheckInfoPopup : PopupPage
    {
        public VehicleCheckInfoPopup()
        {
            InitializeComponent();
            // Tapping the background does not dismiss the popup.
            CloseWhenBackgroundIsClicked = false;
            string DriverName = string.Empty;
            // Name
            if (App.SlClient != null)
            {
                DriverName = PreferencesUtil.DriverName;
            }
            // This runs after the SlClient branch, so in online mode the name from App.UserInfo
            // replaces any name read from preferences.
            if (PreferencesUtil.AppConnectionType == ConnectionType.ONLINE)
            {
                DriverName = App.UserInfo.DriverName;
            }

            lblDriverName.Text = DriverName;
            //Last Sent
            if(PreferencesUtil.VCLastSentDate > DateTime.MinValue)
            {
                lblVCLastSent.Text = PreferencesUtil.VCLastSentDate.ToString(Utility.GetDeviceShortDateFormat() + " " + Utility.GetDisplayDeviceShortTimeFromatWithAMPM());
            }
            else
            {
                lblVCLastSent.Text = TranslateExtension.ProvideValue("vc_info");
            }
        }


        public async void Cancel_Clicked(object sender, EventArgs args)
        {
            await Navigation.PopPopupAsync();
        }

    }
}
