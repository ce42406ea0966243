/*
 * Formats a bound date value as day.month.year plus a clock time, using a 24-hour clock when the
 * ILocalize service reports one and a 12-hour clock with AM/PM otherwise. A value that does not
 * parse shows as "NA". Binding is one way, since ConvertBack returns null.
 */
using System;
using System.Globalization;
using TachoGraphApp.DependencyInterfaces;
using Xamarin.Forms;

namespace TachoGraphApp.Utilities.Converter
{
    public class DateTimeDisplayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                DateTime dateTime = DateTime.MinValue;
                // A failed parse leaves MinValue, so unparsable text and a real MinValue both show
                // "NA"; the text is parsed with the current culture.
                DateTime.TryParse(value.ToString(), out dateTime);

                if (dateTime == DateTime.MinValue)
                {
                    return "NA";
                }

                var voiceToText = DependencyService.Resolve<ILocalize>();
                // If no ILocalize implementation resolves, the 12-hour format is used.
                if (voiceToText != null)
                {
                    if (voiceToText.Is24HourFormat())
                    {
                        return dateTime.ToString("dd.MM.yyyy HH:mm");
                    }
                    else
                    {
                        return dateTime.ToString("dd.MM.yyyy hh:mm tt");
                    }
                }
                else
                {
                    return dateTime.ToString("dd.MM.yyyy hh:mm tt");
                }
            }
            catch (Exception exp)
            {
                // A null value makes ToString throw, so null comes back unchanged.
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
