/*
 * Turns a bound DateTime into a message-group heading. It shows the localised "messaging_today"
 * text when Utility.GetTimeDifference against today's date has zero whole days, and otherwise the
 * date as weekday, day, month and year.
 */
using System;
using System.Globalization;
using TachoGraphApp.Localisation;
using Xamarin.Forms;

namespace TachoGraphApp.Utilities.Converter
{
    public class MessagingGroupConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string retValue = string.Empty;
            try
            {
                if (value == null)
                {
                    return string.Empty;
                }

                TimeSpan difference = Utility.GetTimeDifference((DateTime)value, DateTime.Now.Date);
                if (difference.Days == 0)
                {
                    retValue = TranslateExtension.ProvideValue("messaging_today");
                }
                else
                {
                    // No format provider is passed, so day and month names follow the current
                    // culture.
                    retValue = ((DateTime)value).ToString("ddd, dd MMM yyyy");
                }
            }
            catch (Exception exp)
            {
                // A value that is not a DateTime fails the cast and ends here, leaving the empty
                // heading.
                ConsoleManager.WriteLine(String.Format("{0}", exp));
            }
            return retValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
