/*
 * Shared date and time patterns. Several names hold the same pattern, and none carries a zone, so
 * whether output is UTC or local depends only on the DateTime being formatted.
 */
namespace TachoGraphApp.Utilities
{
    public class AppDateFormat
    {
        public static readonly string DateLocalDisplay = "dd.MM.yyyy";
        public static readonly string DateUTCDisplay = "dd.MM.yyyy";
        public static readonly string DateUTCDisplayWithTime = "dd.MM.yyyy HH:mm";
        public static readonly string DateTimeUTCDisplay = "dd.MM.yyyy HH:mm";
        public static readonly string DateTimeUTCDisplayYearFirst = "yyyy.MM.dd HH:mm";
        public static readonly string Time24HoursUTCDisplay = "HH:mm";
        /// <summary>
        /// Twelve-hour hours with no AM/PM part, so 13:05 prints as 01:05.
        /// </summary>
        public static readonly string Time12HoursUTCDisplay = "hh:mm";
        public static readonly string TimeDateUTCDisplayWithSec = "HH:mm:ss dd.MM.yyyy";
        public static readonly string TimeDateUTCDisplayWithoutSec = "HH:mm dd.MM.yyyy";
        
    }
}
