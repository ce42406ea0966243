/*
 * Holds one shared numeric format string; 5.5 formats as "05.50".
 */
using Xamarin.Forms.Internals;

namespace TachoGraphApp.Utilities
{
    [Preserve(AllMembers = true)]
    public static class AppConfig
    {
        public static readonly string TimeFormat = "{0:00.00}";
    }
}
