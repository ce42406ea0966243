/*
 * Formats a bound time-of-day value as hours and minutes, using a 24-hour clock when the ILocalize
 * service reports one and a 12-hour clock with AM/PM otherwise.
 */
using System;
using System.Globalization;
using TachoGraphApp.DependencyInterfaces;
using Xamarin.Forms;

namespace TachoGraphApp.Utilities.Converter
{
    /// <summary>
    /// Time converter to show time in least possible unit.
    /// </summary>
    public class TimeDisplayConverter : IValueConverter
    {
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                TimeSpan time = DateTimeHelper.ConvertToTimeSpan(value.ToString());

                // Adding the span to today's midnight turns it into a clock reading: a span of 25
                // hours rolls into tomorrow and shows as 01:00 or 01:00 AM.
                DateTime actualTime = DateTime.Today.Add(time);

                var voiceToText = DependencyService.Resolve<ILocalize>();
                if (voiceToText != null)
                {
                    if (voiceToText.Is24HourFormat())
                    {
                        return actualTime.ToString("HH:mm");
                    }
                    else
                    {
                        return actualTime.ToString("hh:mm tt");
                    }
                }
                else
                {
                    return actualTime.ToString("hh:mm tt");
                }
            }
            catch (Exception exp)
            {
                // Any failure, including a null value or text ConvertToTimeSpan rejects by
                // throwing, returns the input as it came.
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
