/*
 * Lets the user set an hours, minutes and seconds delay for one reconnect attempt, pre-filled from
 * saved preferences. The constructor stores the attempt number and handler, fills the three
 * pickers and then attaches change handlers. Those handlers keep hrs, mins and secs in step with
 * the picker text. OK passes the attempt and the three values to the handler, while Cancel only
 * closes.
 */
using System;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using TachoGraphApp.Models;
using TachoGraphApp.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimePickerPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Static, so every instance shares it. Constructing a new popup replaces the handler used
        /// by all open ones.
        /// </summary>
        static ITimePickerhandler handler;
        int attempt;
        /// <summary>
        /// These stay 0 unless a saved delay is pre-selected or the user changes a picker.
        /// </summary>
        int hrs = 0, mins = 00, secs = 00;

        public TimePickerPopup(int _attempt, ITimePickerhandler _handler)
        {
            attempt = _attempt;
            handler = _handler;
            InitializeComponent();
            DataBinding();

            // Attached after DataBinding, so the pre-selection there does not run these lambdas.
            // DataBinding sets the fields itself instead.
            pk_hours.SelectedIndexChanged += (object s, EventArgs e) =>
            {
                // Items are zero-padded numbers, so "07" parses to 7. A failed parse yields 0.
                int.TryParse(pk_hours.SelectedItem.ToString(), out int index);
                hrs = index;
            };

            pk_minutes.SelectedIndexChanged += (object s, EventArgs e) =>
            {
                int.TryParse(pk_minutes.SelectedItem.ToString(), out int index);
                mins = index;
            };

            pk_seconds.SelectedIndexChanged += (object s, EventArgs e) =>
            {
                int.TryParse(pk_seconds.SelectedItem.ToString(), out int index);
                secs = index;
            };
        }

        private void DataBinding()
        {
            // Item text is the index padded to two digits, so SelectedIndex and value match (index
            // 23 shows "23").
            for (int i = 0; i <= 23; i++)
            {
                pk_hours.Items.Add(i.ToString("00"));
            }

            for (int i = 0; i <= 59; i++)
            {
                pk_minutes.Items.Add(i.ToString("00"));
                pk_seconds.Items.Add(i.ToString("00"));
            }

            ReconnectModel reconnectModel = null;

            // Missing, blank or null-deserialising JSON falls through to the defaults below. The
            // defaults are then written back so later reads find them.
            string reconnectJson = PreferencesUtil.ReconnectModel;
            if (!string.IsNullOrWhiteSpace(reconnectJson))
            {
                reconnectModel = JsonConvert.DeserializeObject<ReconnectModel>(reconnectJson);
            }

            if (reconnectModel == null)
            {
                reconnectModel = new ReconnectModel
                {
                    Reconnect_First = TimeSpan.FromSeconds(45),
                    Reconnect_Second = TimeSpan.FromMinutes(1),
                    Reconnect_Third = TimeSpan.FromMinutes(2)
                };

                PreferencesUtil.ReconnectModel = JsonConvert.SerializeObject(reconnectModel);
            }

            TimeSpan timeSpan = TimeSpan.Zero;
            if (reconnectModel != null)
            {
                // Only attempts 1, 2 and 3 map to a saved delay. Any other value leaves timeSpan
                // at zero, so no picker is pre-selected.
                switch (attempt)
                {
                    case 1:
                        timeSpan = reconnectModel.Reconnect_First;
                        break;
                    case 2:
                        timeSpan = reconnectModel.Reconnect_Second;
                        break;
                    case 3:
                        timeSpan = reconnectModel.Reconnect_Third;
                        break;
                    default:
                        break;
                }
            }

            // Each picker takes its component, not the total. 45 s gives indices 0, 0, 45, and 2
            // min gives 0, 2, 0. Days are dropped, so 1 day 3 h shows hour 3. Negative spans have
            // negative components, which the >= 0 checks skip.
            if (timeSpan != TimeSpan.Zero)
            {
                if (timeSpan.Hours >=0)
                {
                    pk_hours.SelectedIndex = hrs = timeSpan.Hours;
                }

                if (timeSpan.Minutes >= 0)
                {
                    pk_minutes.SelectedIndex = mins = timeSpan.Minutes;
                }

                if (timeSpan.Seconds >= 0)
                {
                    pk_seconds.SelectedIndex = secs = timeSpan.Seconds;
                }
            }
        }

        async void ButtonOKTapped(object sender, EventArgs e)
        {
            // Reports the values even if the user never changed a picker, so an untouched dialog
            // returns the pre-filled delay.
            if (handler != null)
            {
                handler.GetTime(attempt, hrs, mins, secs);
            }
            await Navigation.PopPopupAsync(true);
        }

        async void ButtonCancelTapped(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync(true);
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
    }
}
