// Turns true into false and false into true (IsEnabled/IsVisible bound to the opposite flag).
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TachoGraphApp.Utilities.Converter
{
    public class BoolInverseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }
    }
}
