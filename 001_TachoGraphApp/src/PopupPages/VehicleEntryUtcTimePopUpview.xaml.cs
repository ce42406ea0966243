/*
 * Shows a popup that lets the user move a DTCO clock by one minute, forward or back, and builds
 * the hex command for that change. The constructor keeps the reply string and the DTCO time.
 * UpdateTime then decodes the minute byte and the quarter-second byte from the reply and fills the
 * date and time labels. Each plus or minus press first decodes again from the untouched reply,
 * adjusts those bytes, and moves the hour and date fields through CarryHour when the minute wraps.
 * It then shows the time one minute off. Confirm passes the command and its direction to the
 * static handler and closes the popup, while Cancel only closes it.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Globalization;
using TachoGraphApp.Interfaces;
using TachoGraphApp.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VehicleEntryUtcTimePopUpview : PopupPage
    {
        /// <summary>
        /// The minute and whole seconds decoded from the reply; each button press overwrites them
        /// with adjusted values.
        /// </summary>
        int intMin, intSecs;
        /// <summary>
        /// Byte-wide hex text for the seconds and minute fields that go into strCommand.
        /// </summary>
        private string hexMin = string.Empty, hexSecs = string.Empty;
        private readonly long CurrentTimeDtco;
        string strCommand;
        private readonly string Option = string.Empty;
        /// <summary>
        /// Being static, this is shared by every instance, so the popup created most recently
        /// decides which handler Confirm calls.
        /// </summary>
        static IEntryVehicleUTCLocalTimePopup handler;
        DateTime currentDateTime;
        bool IsPositiveAdjustment;
        DateTime CurrentDateTime;
        /// <summary>
        /// Each flag blocks a second press of the same button until the other one is pressed, so
        /// the time never moves more than one minute from the DTCO value.
        /// </summary>
        bool IsMinusClicked = false, IsPlusClicked = false;
        public VehicleEntryUtcTimePopUpview(IEntryVehicleUTCLocalTimePopup _handler, string replyData, long currentTimeDtco)
        {
            InitializeComponent();
            handler = _handler;
            Option = replyData;
            CurrentTimeDtco = currentTimeDtco;
            // UpdateTime must run first, since it sets the currentDateTime that is copied on the
            // next line.
            UpdateTime(CurrentTimeDtco);
            CurrentDateTime = currentDateTime;
            // Confirm stays disabled until a plus or minus press has built strCommand.
            EnableDisableConfirm(false);
            IsMinusClicked = false; IsPlusClicked = false;
        }

        private void UpdateTime(long millisecs)
        {
            // A reply shorter than 10 characters makes the minute Substring throw, and the empty
            // catch swallows it, so the fields keep their old values.
            try
            {
                // DateTime(long) reads the value as ticks.
                currentDateTime = new DateTime(millisecs).ToLocalTime();
                date.Text = currentDateTime.ToString(Utility.GetDeviceShortDateFormat(), CultureInfo.CurrentCulture);
                time.Text = currentDateTime.ToString(Utility.GetDisplayDeviceShortTimeFromatWithAMPM(), CultureInfo.CurrentCulture);

                //mins
                hexMin = Option.Substring(8, 2);
                // Characters 8-9 hold the minute in hex; for example, "1e" becomes 30.
                intMin = Convert.ToInt32(hexMin, 16);

                //secs
                hexSecs = Option.Substring(6, 2);
                intSecs = Convert.ToInt32(hexSecs, 16);
                // Characters 6-7 count quarter seconds; for example, "5c" is 92, which this
                // division turns into 23 s.
                intSecs /= 4;
            }
            catch (Exception)
            {

            }

        }

        private void EnableDisableConfirm(bool IsEnable)
        {
            if (!IsEnable)
            {
                // The button change is posted to the main thread, so this works when it is called
                // from another thread.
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

        private void Minus1MinutesClicked(object sender, EventArgs e)
        {
            try
            {
                if (!IsMinusClicked)
                {
                    // Starting again from the reply means switching from plus to minus does not
                    // build on the plus result.
                    UpdateTime(CurrentTimeDtco);
                    IsMinusClicked = true;
                    EnableDisableConfirm(true);
                    add1.Source = "img_circle_enabled";
                    minus1.Source = "img_circle_disabled";
                    lbladd.TextColor = (Color)Application.Current.Resources["SteelBlueColor"];
                    lbladdmin.TextColor = (Color)Application.Current.Resources["SteelBlueColor"];
                    lblminus.TextColor = (Color)Application.Current.Resources["OffWhiteColor"];
                    lblminusmin.TextColor = (Color)Application.Current.Resources["OffWhiteColor"];
                    btnconfirm.BackgroundColor = (Color)Application.Current.Resources["ButtonBlueColor"];

                    // Worked example: minute 10 with 20 s gives -38, which is 562 total seconds,
                    // so the minute becomes 9 ("09") and 22 s is written back as 88 quarter
                    // seconds ("58").
                    intSecs -= 58;
                    int hourCarry = 0;

                    if (intSecs < 0)
                    {
                        // Despite its name, totalMins counts seconds.
                        int totalMins = (intMin * 60) + intSecs;
                        // At minute 0 the borrow reaches the hour: 20 s less 58 s is minute 59
                        // and 22 s of the hour before.
                        if (totalMins < 0)
                        {
                            totalMins += 3600;
                            hourCarry = -1;
                        }
                        int normalizedMins = totalMins / 60;
                        intSecs = (totalMins % 60) * 4;
                        hexMin = normalizedMins.ToString("x", CultureInfo.CurrentCulture);
                    }
                    else
                    {
                        // With no borrow, 59 s becomes 1 s, sent as "04", and the minute keeps the
                        // hex text that UpdateTime read.
                        intSecs = intSecs * 4;
                    }

                    hexSecs = intSecs.ToString("x", CultureInfo.CurrentCulture);

                    // The command fields are one byte each, so a single hex digit is padded to
                    // two.
                    if (hexSecs.Length < 2)
                    {
                        hexSecs = "0" + hexSecs;
                    }

                    if (hexMin.Length < 2)
                    {
                        hexMin = "0" + hexMin;
                    }

                    IsPositiveAdjustment = false;
                    // Characters 10-21 of the reply are carried over, with the hour and date moved
                    // by a borrow. A shorter reply drops them completely.
                    string rest = Option.Length >= 22 ? CarryHour(Option.Substring(10, 12), hourCarry) : "";
                    // The command is the fixed prefix, then the seconds byte, then the minute
                    // byte, then the carried-over rest.
                    strCommand = "2EFE07" + hexSecs + hexMin + rest;

                    // The label shows the DTCO time one minute earlier, worked out from
                    // CurrentTimeDtco rather than from the bytes.
                    currentDateTime = new DateTime(CurrentTimeDtco).AddMinutes(-1).ToLocalTime();
                    date.Text = currentDateTime.ToString(Utility.GetDeviceShortDateFormat(), CultureInfo.CurrentCulture);
                    time.Text = currentDateTime.ToString(Utility.GetDisplayDeviceShortTimeFromatWithAMPM(), CultureInfo.CurrentCulture);
                    IsPlusClicked = false;
                }
            }
            catch (Exception)
            {
                // On any failure both flags are cleared and Confirm is disabled, so a half-built
                // command cannot be confirmed.
                IsMinusClicked = false; IsPlusClicked = false;
                EnableDisableConfirm(false);
            }

        }

        private void Add1MinutesClicked(object sender, EventArgs e)
        {
            try
            {
                if (!IsPlusClicked)
                {
                    // The same restart from the reply keeps a switch from minus to plus from
                    // building on the minus result.
                    UpdateTime(CurrentTimeDtco);
                    IsPlusClicked = true;
                    EnableDisableConfirm(true);
                    minus1.Source = "img_circle_enabled";
                    add1.Source = "img_circle_disabled";
                    lbladd.TextColor = (Color)Application.Current.Resources["OffWhiteColor"];
                    lbladdmin.TextColor = (Color)Application.Current.Resources["OffWhiteColor"];
                    btnconfirm.BackgroundColor = (Color)Application.Current.Resources["ButtonBlueColor"];
                    lblminus.TextColor = (Color)Application.Current.Resources["SteelBlueColor"];
                    lblminusmin.TextColor = (Color)Application.Current.Resources["SteelBlueColor"];

                    intMin += 1;
                    int hourCarry = 0;
                    // Minute 59 carries into the hour.
                    if (intMin == 60)
                    {
                        intMin = 0;
                        hourCarry = 1;
                    }
                    hexMin = intMin.ToString("x", CultureInfo.CurrentCulture);

                    if (hexMin.Length < 2)
                    {
                        hexMin = "0" + hexMin;
                    }

                    IsPositiveAdjustment = true;
                    // The seconds byte is copied unchanged from the reply, or left empty if the
                    // reply is shorter than 8 characters.
                    string sec = Option.Length >= 8 ? Option.Substring(6, 2) : "";
                    string rest = Option.Length >= 22 ? CarryHour(Option.Substring(10, 12), hourCarry) : "";
                    strCommand = "2EFE07" + sec + hexMin + rest;

                    currentDateTime = new DateTime(CurrentTimeDtco).AddMinutes(1).ToLocalTime();
                    date.Text = currentDateTime.ToString(Utility.GetDeviceShortDateFormat(), CultureInfo.CurrentCulture);
                    time.Text = currentDateTime.ToString(Utility.GetDisplayDeviceShortTimeFromatWithAMPM(), CultureInfo.CurrentCulture);
                    IsMinusClicked = false;
                }
            }
            catch (Exception)
            {
                IsMinusClicked = false; IsPlusClicked = false;
                EnableDisableConfirm(false);
            }
        }

        /// <summary>
        /// Moves the hour, month, day and year fields at the start of rest by the given hours,
        /// from the DTCO's time; the day field counts quarter days, as the DTCO sends it.
        /// </summary>
        private string CarryHour(string rest, int hours)
        {
            // When there is no carry, the hour and date fields are sent exactly as the reply gave
            // them.
            if (hours == 0)
            {
                return rest;
            }
            // t is the DTCO time moved by the given hours, so a carry past midnight also moves the
            // day, and past month or year end the month and year too.
            var t = new DateTime(CurrentTimeDtco).AddHours(hours);
            // Worked example: day 5 at hour 13 gives hour "0d" and a day field of (5-1)*4+1+13/6 =
            // 19, or "13". The last four characters of the 12-character rest are kept.
            return t.Hour.ToString("x2", CultureInfo.InvariantCulture) + t.Month.ToString("x2", CultureInfo.InvariantCulture)
                + ((t.Day - 1) * 4 + 1 + t.Hour / 6).ToString("x2", CultureInfo.InvariantCulture)
                + (t.Year - 1985).ToString("x2", CultureInfo.InvariantCulture) + rest.Substring(8);
        }

        private async void Btnconfirm_Clicked(object sender, EventArgs e)
        {
            // With no handler the popup simply closes and no command is passed on.
            if (handler != null)
            {
                // strCommand is set only by a plus or minus press, and Confirm stays disabled
                // until one happens.
                handler.GetUTCLocalTimePopupTimePreference(strCommand, IsPositiveAdjustment);
            }

            await Navigation.PopPopupAsync().ConfigureAwait(false);
        }

        public async void btnCancel(object sender, EventArgs args)
        {
            // Cancel closes the popup without calling the handler, so no command is passed on.
            await Navigation.PopPopupAsync().ConfigureAwait(false);

        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
    }


}
