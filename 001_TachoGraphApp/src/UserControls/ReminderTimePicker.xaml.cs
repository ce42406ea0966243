/*
 * Wraps a TimePicker that opens preset to a given hour and minute. Once the user leaves the picker
 * after the time has changed, it passes the chosen time to a handler shared by every instance.
 * ShowTimePicker marks its preset with one second, so on Android a time still carrying that mark
 * is not reported.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReminderTimePicker : ContentView
    {
        /// <summary>
        /// Static, so a handler set through any instance receives times from all instances.
        /// </summary>
        private static ITimePickerHandler handler;
        private bool is_date_set = false;
        public const string FOCUS_TIMER = "FOCUS_TIMER";
        public ReminderTimePicker()
        {
            InitializeComponent();
            var today = DateTime.Now.TimeOfDay;
            picker.Time = new TimeSpan(today.Hours, today.Minutes, 0);
            picker.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(TimePicker.Time))
                {
                    is_date_set = true;
                }

                // Reports only when focus is lost after at least one Time change, and resets the
                // flag so that each selection reports once.
                if (e.PropertyName == nameof(TimePicker.IsFocused) && !picker.IsFocused && is_date_set)
                {
                    is_date_set = false;
                    if ((picker.Time.Seconds == 1) && (Xamarin.Forms.Device.RuntimePlatform == "Android"))
                    {
                        return;
                    }

                    if (handler != null)
                    {
                        handler.GetPickerTime(picker.Time);
                    }
                }
            };
        }

        public void SetTimePickerHandler(ITimePickerHandler _handler)
        {
            handler = _handler;
        }

        public void ShowTimePicker(TimeSpan TimeOfDay)
        {
            picker.Time = new TimeSpan(TimeOfDay.Hours, TimeOfDay.Minutes, 1);

            if (picker.IsFocused)
            {
                picker.Unfocus();
            }
            // Unfocusing first lets Focus reopen a picker that is already focused.
            picker.Focus();
        }

        public void HideTimePicker()
        {
            picker.Unfocus();
        }

        public TimePicker TimePicker { get { return picker; } }
    }
}
