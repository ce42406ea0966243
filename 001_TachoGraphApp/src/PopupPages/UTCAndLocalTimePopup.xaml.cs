/*
 * Shows a popup for choosing between UTC and local time and passes the choice to a handler
 * supplied by the caller. The constructor stores the handler and title and starts on code "01",
 * which the UTC tap also sets; the local tap sets "02". Each tap restyles both frames and disables
 * the chosen one. Confirm reports the current code and closes the popup, while Cancel closes it
 * without reporting.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using TachoGraphApp.Interfaces;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Rg.Plugins.Popup.Pages;

namespace TachoGraphApp.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UTCAndLocalTimePopup : PopupPage
    {
        /// <summary>
        /// Holds "01" or "02" and is read only by Confirm_Clicked.
        /// </summary>
        string TimePreference;
        /// <summary>
        /// Static, so all instances share it, and the handler from the most recently constructed
        /// popup receives the result.
        /// </summary>
        static IUTCLocalTimePopup handler;
        private UTCAndLocalTimePopup()
        {
        }

        public UTCAndLocalTimePopup(IUTCLocalTimePopup _handler, string Title)
        {
            InitializeComponent();
            handler = _handler;
            lblTitle.Text = Title;
            TimePreference = "01";
        }

        void LocalTimeTapped(System.Object sender, System.EventArgs e)
        {
            frmUTC.Style = Application.Current.Resources["DaySelectionDeselectedFrame"] as
                                                         Style;
            frmLocal.Style = Application.Current.Resources["DaySelectionSelectedFrame"] as
                                                         Style;
            lblLocalTitle.TextColor = Color.White;
            lblUTCTitle.TextColor = Color.Black;
            // Disabling the selected frame stops a repeat tap from running this handler again,
            // while the other frame stays tappable.
            frmLocal.IsEnabled = false;
            frmUTC.IsEnabled = true;
            TimePreference = "02";
        }

        void UTCTimeTapped(System.Object sender, System.EventArgs e)
        {
         
            frmLocal.IsEnabled = true;
            frmUTC.IsEnabled = false;
            frmUTC.Style = Application.Current.Resources["DaySelectionSelectedFrame"] as Style;
            frmLocal.Style = Application.Current.Resources["DaySelectionDeselectedFrame"] as Style;
            lblLocalTitle.TextColor = Color.Black;
            lblUTCTitle.TextColor = Color.White;
            TimePreference = "01";
        }

        public async void Confirm_Clicked(object sender, EventArgs args)
        {
            if (handler != null)
            {
                handler.GetUTCLocalTimePopupTimePreference(TimePreference);
            }
            await Navigation.PopPopupAsync().ConfigureAwait(false);
        }

        public async void Cancel_Clicked(object sender, EventArgs args)
        {
            await Navigation.PopPopupAsync().ConfigureAwait(false);
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
    }
}
