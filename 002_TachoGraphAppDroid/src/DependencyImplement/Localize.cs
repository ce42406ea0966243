using System.Globalization;
using System.Threading;
using TachoGraphApp.DependencyInterfaces;
using TachoGraphApp.Droid.DependencyImplement;
using Xamarin.Forms;

[assembly: Dependency(typeof(Localize))]
namespace TachoGraphApp.Droid.DependencyImplement
{
    /// <summary>
    /// The phone's language and time format for the app's texts and times.
    /// </summary>
    public class Localize : ILocalize
    {
        public CultureInfo GetCurrentCultureInfo()
        {
            return CultureInfo.CurrentUICulture;
        }

        public void SetLocale(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        /// <summary>
        /// True when the phone shows times on a 24-hour clock (its short time pattern uses H).
        /// </summary>
        public bool Is24HourFormat()
        {
            return CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern.Contains("H");
        }
    }
}
