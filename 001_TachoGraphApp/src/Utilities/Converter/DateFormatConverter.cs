// Shows a DateTime as a date (dd.MM.yyyy) in the driver activity detail pages.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TachoGraphApp.Utilities.Converter
{
    public class DateFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DateTime date ? date.ToString(AppDateFormat.DateLocalDisplay) : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
