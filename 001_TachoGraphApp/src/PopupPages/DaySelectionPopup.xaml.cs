/*
 * Shows a popup for choosing one printout day between an oldest and a newest date, with a choice
 * of local time or UTC. The chosen day is kept as milliseconds since 1970-01-01, and the time
 * choice as a two-character code ("01" for UTC, "02" for local). On confirm, both go to an
 * IDaySelectionPopup handler, and then the popup closes.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Globalization;
using TachoGraphApp.CustomLayouts;
using TachoGraphApp.Interfaces;
using TachoGraphApp.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DaySelectionPopup : PopupPage
    {
        /// <summary>
        /// Static, so every instance shares it; each new popup replaces the handler, and Confirm
        /// reports to whichever popup was built last.
        /// </summary>
        private static IDaySelectionPopup handler;
        private string TimePreference;
        private long SelectedPrintoutDateLong;
        private bool IsStatus;

        public DaySelectionPopup(IDaySelectionPopup _handler, string title, long oldestPrintoutDateLong, long newestPrintoutDateLong, bool status)
        {
            InitializeComponent();
            handler = _handler;
            lblTitle.Text = title;
            IsStatus = status;
            // The status flag only shows or hides the two date-selection grids; the date is still
            // computed and reported when they are hidden.
            dateSelGrid1.IsVisible = IsStatus;
            dateSelGrid2.IsVisible = IsStatus;
            InitMe(oldestPrintoutDateLong, newestPrintoutDateLong);
        }

        private void InitMe(long oldestPrintoutDateLong, long newestPrintoutDateLong)
        {
            DateTime odt = DateTime.Now;
            DateTime ndt = DateTime.Now;
            // Zero or negative values count as "no date", and today is shown in its place.
            if (oldestPrintoutDateLong > 0)
            {
                odt = DateTimeHelper.GetDateFromTicks(oldestPrintoutDateLong);
                dtpStartDate.Text = odt.ToString(Utility.GetDeviceShortDateFormat(), CultureInfo.CurrentCulture);
            }
            else
            {
                //asisgned todays date
                odt = DateTime.Now;
                dtpStartDate.Text = odt.ToString(Utility.GetDeviceShortDateFormat(), CultureInfo.CurrentCulture);
            }
            if (newestPrintoutDateLong > 0)
            {
                ndt = DateTimeHelper.GetDateFromTicks(newestPrintoutDateLong);
                dtpEndDate.Text = ndt.ToString(Utility.GetDeviceShortDateFormat(), CultureInfo.CurrentCulture);
                // Limits are set only when a newest date exists. If the oldest date was missing,
                // the minimum is today.
                dtpSelecteddate.MinimumDate = odt;
                dtpSelecteddate.MaximumDate = ndt;
                // Setting the date here may raise DateSelected; SelectedPrintoutDateLong is
                // also set from the picker's shown date below.
                dtpSelecteddate.Date = ndt;
            }
            else
            {
                //assigned todays date
                dtpEndDate.Text = DateTime.Now.ToString(Utility.GetDeviceShortDateFormat(), CultureInfo.CurrentCulture);
                dtpSelecteddate.Date = DateTime.Now;
            }
            // Date.Date drops the time of day and no time zone conversion is applied. For example,
            // 1970-01-02 gives 86,400,000.
            SelectedPrintoutDateLong = (long)dtpSelecteddate.Date.Date.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds;
            frmLocal.IsEnabled = true;
            // At load, the frames are enabled in the same way as after a UTC tap: the selected
            // frame is disabled so that tapping it again does nothing. This matches the default
            // code "01".
            frmUTC.IsEnabled = false;
            TimePreference = "01"; //only on tap different value being assigned.. not at the time of loading
        }

        private void LocalTimeTapped(object sender, EventArgs e)
        {
            frmUTC.Style = Application.Current.Resources["DaySelectionDeselectedFrame"] as Style;
            frmLocal.Style = Application.Current.Resources["DaySelectionSelectedFrame"] as Style;
            lblLocalTitle.TextColor = Color.White;
            lblUTCTitle.TextColor = Color.Black;
            frmLocal.IsEnabled = false;
            frmUTC.IsEnabled = true;
            // Local time is reported as "02", and the UTC frame becomes the only tappable one.
            TimePreference = "02";
        }

        private void UTCTimeTapped(object sender, EventArgs e)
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
                // The handler is called before the popup closes; if it is null, confirming just
                // closes the popup.
                handler.GetDaySelectionTimePreference(TimePreference, SelectedPrintoutDateLong);
            }
            await Navigation.PopPopupAsync().ConfigureAwait(false);
        }

        public async void Cancel_Clicked(object sender, EventArgs args)
        {
            // Closes the popup without calling the handler, so nothing is reported.
            await Navigation.PopPopupAsync().ConfigureAwait(false);
        }

        private void ChangeDateButtonClicked(object sender, EventArgs e)
        {
            try
            {
                // Unfocusing first lets Focus open the picker again even when it already holds
                // focus.
                if (dtpSelecteddate.IsFocused)
                {
                    dtpSelecteddate.Unfocus();
                }
                dtpSelecteddate.Focus();
            }
            catch (Exception)
            {

            }
        }

        private void DtpDateSelected(object sender, DateChangedEventArgs e)
        {
            try
            {
                // Uses the same midnight-to-milliseconds conversion as InitMe, so each picker
                // change replaces the value that Confirm will send.
                SelectedPrintoutDateLong = (long)e.NewDate.Date.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds;
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
            }
        }


        protected override bool OnBackButtonPressed() => base.OnBackButtonPressed();
    }

}
