/*
 * Shows a tachograph's current time in a popup and lets the user pick a +30 or −30 minute
 * local-time correction, then reports the chosen command string and direction to a handler. The
 * constructor stores the tick value and offset code, then SetTitleAndTime picks the starting state
 * from the offset. Add30MinDateTime and Subtract30MinDateTime compute the displayed time, store
 * the command string, and switch which button is active. Confirm passes the stored command to the
 * handler and closes the popup.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using TachoGraphApp.CustomLayouts;
using TachoGraphApp.Interfaces;
using TachoGraphApp.Models;
using TachoGraphApp.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Extensions;
using TachoGraphApp.Localisation;
namespace TachoGraphApp.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VehicleEntryLocalTimePopupview : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Tick count used to build the base DateTime shown in the popup.
        /// </summary>
        private readonly long CurrentTimeDtco;
        private readonly string Offset;
        /// <summary>
        /// Set only by Add30MinDateTime or Subtract30MinDateTime; it is the value passed to the
        /// handler on confirm.
        /// </summary>
        private string strCommand;

        /// <summary>
        /// Static, so every new popup overwrites the handler used by all instances.
        /// </summary>
        static IEntryVehicleUTCLocalTimePopup handler;
        /// <summary>
        /// Holds the time currently shown; CurrentDateTime below is the unadjusted base both
        /// adjustments start from.
        /// </summary>
        DateTime currentDateTime;
        DateTime CurrentDateTime;
        bool IsPositiveAdjustment;
        /// <summary>
        /// Set as a mutually exclusive pair so the button already in effect ignores further taps.
        /// </summary>
        bool IsMinusClicked = false;
        bool IsPlusClicked = false;
        /// <summary>
        /// Record whether the offset given at construction was already +30 (9B) or −30 (7D); they
        /// decide when Confirm is enabled.
        /// </summary>
        bool IsPositiveAdjusted = false;
        bool IsNegativeAdjusted = false;
        public VehicleEntryLocalTimePopupview(IEntryVehicleUTCLocalTimePopup _handler,string offset, long currentTimeDtco)
        {
            InitializeComponent();
            handler = _handler;
            Offset = offset;
            CurrentTimeDtco = currentTimeDtco;
            SetTitleAndTime();
        }

        private void SetTitleAndTime()
        {
            ShowCurrentDateTime();
            // Both adjustments count from this base, so repeated taps never add up to ±60 minutes.
            CurrentDateTime = currentDateTime;
            IsPositiveAdjusted = IsNegativeAdjusted = false;
            if (StringHelper.EqualsIgnoreCase(Offset, "5F"))
            {
                lblTitle.Text = TranslateExtension.ProvideValue("correct_local");
                EnableDisableConfirm(false);
                // Shows base −30 without setting strCommand, and Confirm stays disabled until a
                // button is pressed.
                currentDateTime = CurrentDateTime.AddMinutes(-30).ToLocalTime();

                var date_ = currentDateTime.ToString(Utilities.Utility.GetDeviceShortDateFormat(), CultureInfo.CurrentCulture);
                var time_ = currentDateTime.ToString(Utilities.Utility.GetDisplayDeviceShortTimeFromatWithAMPM(), CultureInfo.CurrentCulture);
                date.Text = date_;
                time.Text = time_;
            }
            else if (StringHelper.EqualsIgnoreCase(Offset, "9B"))
            {
                lblTitle.Text = TranslateExtension.ProvideValue("correct_local") + Environment.NewLine + TranslateExtension.ProvideValue("pos_30");
                IsPositiveAdjusted = true;
                // Runs the +30 path at startup: this marks plus as pressed and disables Confirm
                // because IsPositiveAdjusted is true.
                Add30MinDateTime();
            }
            else if (StringHelper.EqualsIgnoreCase(Offset, "7D"))
            {
                lblTitle.Text = TranslateExtension.ProvideValue("correct_local") + Environment.NewLine + TranslateExtension.ProvideValue("neg_30");
                IsNegativeAdjusted = true;
                Subtract30MinDateTime();
            }
            else
                EnableDisableConfirm(false);
        }
        private void ShowCurrentDateTime()
        {
            try
            {
                // An out-of-range tick value throws; the empty catch leaves the labels and
                // currentDateTime as they were.
                currentDateTime = new DateTime(CurrentTimeDtco);
                var date_ = currentDateTime.ToString(Utilities.Utility.GetDeviceShortDateFormat(), CultureInfo.CurrentCulture);
                var time_ = currentDateTime.ToString(Utilities.Utility.GetDisplayDeviceShortTimeFromatWithAMPM(), CultureInfo.CurrentCulture);
                date.Text = date_;
                time.Text = time_;
            }
            catch (Exception)
            {
            }
        }
        private void Add30MinDateTime()
        {
            try
            {
                IsPlusClicked = true; IsMinusClicked = !IsPlusClicked;
                strCommand = "2EF90D9B";
                // ToLocalTime treats a DateTime of Unspecified kind as UTC, so the shown value is
                // base +30 minutes converted to the device zone.
                currentDateTime = this.CurrentDateTime.AddMinutes(30).ToLocalTime();

                var Date = currentDateTime.ToString(Utilities.Utility.GetDeviceShortDateFormat(), CultureInfo.CurrentCulture);
                var Time = currentDateTime.ToString(Utilities.Utility.GetDisplayDeviceShortTimeFromatWithAMPM(), CultureInfo.CurrentCulture);
                date.Text = Date;
                time.Text = Time;
                IsPositiveAdjustment = true;
                lbladd.TextColor = (Color)Application.Current.Resources["OffWhiteColor"];
                lbladdmin.TextColor = (Color)Application.Current.Resources["OffWhiteColor"];
                lblminus.TextColor = (Color)Application.Current.Resources["SteelBlueColor"];
                lblminusmin.TextColor = (Color)Application.Current.Resources["SteelBlueColor"];
                btnconfirm.BackgroundColor = (Color)Application.Current.Resources["ButtonBlueColor"];
                add30.Source = "img_circle_disabled";
                minus30.Source = "img_circle_enabled";

                // Confirm is enabled only when +30 differs from the starting state. Example:
                // offset 7D starts at −30, so pressing +30 enables Confirm; offset 9B is already
                // +30, so Confirm stays disabled.
                if (IsNegativeAdjusted)
                { EnableDisableConfirm(true); }
                else if (IsPositiveAdjusted)
                {
                    EnableDisableConfirm(false);
                }
                else
                {
                    EnableDisableConfirm(true);
                }

            }
            catch (Exception)
            {
            }
        }
        private void Subtract30MinDateTime()
        {
            try
            {
                IsMinusClicked = true; IsPlusClicked = !IsMinusClicked;
                strCommand = "2EF90D7D";
                currentDateTime = this.CurrentDateTime.AddMinutes(-30).ToLocalTime();

                var Date = currentDateTime.ToString(Utilities.Utility.GetDeviceShortDateFormat(), CultureInfo.CurrentCulture);
                var Time = currentDateTime.ToString(Utilities.Utility.GetDisplayDeviceShortTimeFromatWithAMPM(), CultureInfo.CurrentCulture);
                date.Text = Date;
                time.Text = Time;
                // Sent with strCommand on confirm; false marks the −30 direction.
                IsPositiveAdjustment = false;
                lblminus.TextColor = (Color)Application.Current.Resources["OffWhiteColor"];
                lblminusmin.TextColor = (Color)Application.Current.Resources["OffWhiteColor"];
                lbladd.TextColor = (Color)Application.Current.Resources["SteelBlueColor"];
                lbladdmin.TextColor = (Color)Application.Current.Resources["SteelBlueColor"];
                btnconfirm.BackgroundColor = (Color)Application.Current.Resources["ButtonBlueColor"];
                minus30.Source = "img_circle_disabled";
                add30.Source = "img_circle_enabled";

                // Mirror of the + case: −30 is confirmable unless the starting offset was already
                // 7D.
                if (IsNegativeAdjusted)
                {
                    EnableDisableConfirm(false);
                }
                else if (IsPositiveAdjusted)
                {
                    EnableDisableConfirm(true);
                }
                else
                {
                    EnableDisableConfirm(true);
                }
            }
            catch (Exception)
            {
            }
        }

        private void Minus30MinutesClicked(object sender, EventArgs e)
        {
            try
            {
                ConsoleManager.WriteLine("IsMinusClicked " + IsMinusClicked.ToString());
                // The flag blocks a second −30 press while −30 is in effect, so the UI is not
                // redrawn and the command is not set again.
                if (!IsMinusClicked)
                {
                    Subtract30MinDateTime();
                }
            }
            catch (Exception)
            {
            }
        }

        private void Add30MinutesClicked(object sender, EventArgs e)
        {
            try
            {
                ConsoleManager.WriteLine("IsPlusClicked " + IsPlusClicked.ToString());
                if (!IsPlusClicked)
                {
                    Add30MinDateTime();
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// The popup closes whether or not a handler is set; the handler receives the last chosen
        /// command and direction.
        /// </summary>
        private async void btnConfirmClicked(object sender, EventArgs e)
        {
            if (handler != null)
            {
                handler.GetUTCLocalTimePopupTimePreference(strCommand, IsPositiveAdjustment);
            }
            await Navigation.PopPopupAsync(true).ConfigureAwait(false);
        }
        /// <summary>
        /// Closes without calling the handler, so no adjustment is reported.
        /// </summary>
        public async void btnCancelClicked(object sender, EventArgs args)
        { await Navigation.PopPopupAsync(true).ConfigureAwait(false); }

        /// <summary>
        /// The enabled state is set through the main-thread dispatcher, so it can be called from
        /// any thread and may apply after this method returns.
        /// </summary>
        private void EnableDisableConfirm(bool IsEnable)
        {
            if(!IsEnable)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    btnconfirm.IsEnabled = false;
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    btnconfirm.IsEnabled = true;
                });
            }
        }

        protected override bool OnBackButtonPressed()
        { return base.OnBackButtonPressed(); }
    }
}
