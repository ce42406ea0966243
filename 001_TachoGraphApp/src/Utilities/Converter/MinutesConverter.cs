/*
 * Shows a bound minute count through DateTimeHelper.FromMinutesConverter; binding is one way only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TachoGraphApp.Utilities.Converter
{
    public class MinutesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                int timetoConvert = 0;
                // Text that is not an integer leaves 0, which is formatted as zero minutes; a null
                // value throws and yields an empty string instead.
                int.TryParse(value.ToString(), out timetoConvert);
                return DateTimeHelper.FromMinutesConverter(timetoConvert);
            }
            catch (Exception exp)
            {
                ConsoleManager.WriteLine(String.Format("{0}", exp));
                return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
