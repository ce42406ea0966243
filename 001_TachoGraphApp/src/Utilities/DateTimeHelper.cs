/*
 * Converts between Unix epoch times, .NET ticks, DateTime values and display strings, and packs a
 * time into a compact hex string. Two units coexist. Helpers that build from 1970-01-01 read their
 * long as seconds or milliseconds since the epoch, while those calling new DateTime(long) read it
 * as 100-nanosecond .NET ticks since year 1. Display patterns come from AppDateFormat. The
 * string-parsing helpers catch failures and return a fallback (DateTime.MinValue, TimeSpan.Zero, 0
 * or an empty string) instead of throwing.
 */
using System;
using System.Globalization;
using System.Text;

namespace TachoGraphApp.Utilities
{
    public static class DateTimeHelper
    {
        private static readonly DateTime Jan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static long CurrentUnixTimeMillis()
        {
            // Milliseconds since the Unix epoch, truncated by the cast.
            return (long)(DateTime.UtcNow - Jan1st1970).TotalMilliseconds;
        }

        public static bool IsToday(DateTime time)
        {
            // True whenever at most 24 hours have passed since time, and for any future time; it
            // compares elapsed hours, not calendar dates.
            if ((DateTime.Now - time).TotalHours > 24)
                return false;

            return true;
        }

        public static string GetZoneWiseDateTime(string code, string country)
        {
            // The zone is fixed to Europe/Berlin whatever the arguments are. code and country only
            // choose the culture: "de" and "DE" give de-DE, whose "G" pattern prints the date with
            // long time.
            TimeZoneInfo zone = TimeZoneInfo.FindSystemTimeZoneById("Europe/Berlin");
            return TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, zone).ToString("G", new CultureInfo(code + "-" + country));
        }

        public static DateTime GetDateFromUnixSecond(long second)
        {
            // Zero and negative seconds map to DateTime.MinValue; otherwise 86400 gives 1970-01-02
            // 00:00 with Kind Unspecified.
            if (second <= 0)
                return DateTime.MinValue;

            DateTime date = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            date = date.AddSeconds(second);
            return date;
        }

        public static DateTime GetDateFromTicks(long ticks)
        {
            // The argument is read as milliseconds since 1970-01-01, not .NET ticks: 1000 gives
            // 00:00:01 on that day.
            TimeSpan span = TimeSpan.FromMilliseconds(ticks);
            return new DateTime(1970, 1, 1) + span;
        }

        public static DateTime GetUTCTicksToLocalDateTime(long ticks)
        {
            TimeSpan span = TimeSpan.FromMilliseconds(ticks);
            // The epoch-based date has Kind Unspecified, which ToLocalTime treats as UTC before
            // shifting it into the device zone.
            return (new DateTime(1970, 1, 1) + span).ToLocalTime();
        }

        public static string GetUTCTicksToLocalDateTimeString(long ticks, string format)
        {
            TimeSpan span = TimeSpan.FromMilliseconds(ticks);
            DateTime date = new DateTime(1970, 1, 1) + span;
            return date.ToLocalTime().ToString(format);
        }

        public static DateTime GetDefaultDateFromTicks()
        {
            return GetDateFromTicks(CurrentUnixTimeMillis());
        }

        public static string GetUTCStringDateFromTicks(long ticks)
        {
            // new DateTime(long) reads .NET ticks (100-nanosecond units since 0001-01-01), and no
            // zone conversion happens; the ticks are printed as given.
            return new DateTime(ticks).ToString(AppDateFormat.DateTimeUTCDisplay);
        }

        public static long GetUTCDateTimeTicks()
        {
            return DateTime.UtcNow.Ticks;
        }

        public static long GetUTCDateTimeTicksNext7days()
        {
            DateTime nextWeek = DateTime.UtcNow.AddDays(7);
            return nextWeek.Ticks;
        }

        public static string GetLocalStringDateFromTicks(long ticks)
        {
            return new DateTime(ticks).ToString(AppDateFormat.DateLocalDisplay);
        }

        public static string GetUTCStringTimeFromTicks(long ticks)
        {
            return new DateTime(ticks).ToString(AppDateFormat.Time24HoursUTCDisplay);
        }

        public static string GetDateTimeFromTicksByFromat(long ticks, string format)
        {
            return new DateTime(ticks).ToString(format);
        }

        public static long GetUnixSeconds(DateTime dateTime)
        {
            try
            {
                // ToUniversalTime shifts Local and Unspecified values out of the device zone and
                // leaves Utc values unchanged. Fractions of a second are truncated, and any
                // exception yields 0.
                DateTime universal = dateTime.ToUniversalTime();
                TimeSpan span = universal.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
                return (long)span.TotalSeconds;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public static long GetUnixMilliseconds(DateTime dateTime)
        {
            try
            {
                DateTime universal = dateTime.ToUniversalTime();
                TimeSpan span = universal.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
                return (long)span.TotalMilliseconds;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public static string DateFormatter(long ms)
        {
            // ms goes straight into new DateTime, so it is read as .NET ticks; FormatDate and
            // FormatTime do the same.
            return new DateTime(ms).ToString(AppDateFormat.TimeDateUTCDisplayWithoutSec);
        }

        public static string FormatDate(long ms)
        {
            return new DateTime(ms).ToString(AppDateFormat.DateLocalDisplay);
        }

        public static long ConvertDateTimeToTicks(DateTime dtInput)
        {
            return dtInput.Ticks;
        }

        public static long GetTicksFromDate(string dtInput)
        {
            // Unparsable text becomes DateTime.MinValue, whose Ticks is 0.
            return ToDateTime(dtInput).Ticks;
        }

        public static long GetTimeStampFromDateTime(string dtInput)
        {
            // Whole UTC seconds times 1000, so the result always ends in 000.
            return new DateTimeOffset(ToDateTime(dtInput).ToUniversalTime()).ToUnixTimeSeconds() * 1000;
        }

        public static DateTimeOffset FromUnixTimeSeconds(long seconds)
        {
            // The limits are DateTimeOffset's minimum and maximum in Unix seconds.
            // 621355968000000000 is the tick count of 1970-01-01, so 0 seconds gives 1970-01-01
            // 00:00 +00:00.
            if (seconds < -62135596800L || seconds > 253402300799L)
                throw new ArgumentOutOfRangeException("seconds", seconds, "");

            return new DateTimeOffset(seconds * 10000000L + 621355968000000000L, TimeSpan.Zero);
        }

        public static DateTimeOffset FromUnixTimeMilliseconds(long milliseconds)
        {
            if (milliseconds < -62135596800000L || milliseconds > 253402300799999L)
                throw new ArgumentOutOfRangeException("milliseconds", milliseconds, "");

            // 10,000 ticks per millisecond, with the same epoch offset as the seconds version.
            return new DateTimeOffset(milliseconds * 10000L + 621355968000000000L, TimeSpan.Zero);
        }

        public static long GetTicksFromTimeSpan(string timeSpan)
        {
            // "01:30" parses as 1 h 30 min and gives 54,000,000,000 ticks; unparsable text gives
            // 0.
            return ToTimeSpan(timeSpan).Ticks;
        }

        public static string FormatTime(long ms)
        {
            return new DateTime(ms).ToString(AppDateFormat.Time24HoursUTCDisplay);
        }

        public static string FromMinutesConverter(long mins)
        {
            if (mins <= 0)
                return "0 mins";

            StringBuilder builder = new StringBuilder();
            // 1440 minutes per day. 1500 gives 1 day with 60 left, so the result is "1 days 1 hrs
            // " with a trailing space, because the zero minutes part is left out.
            long days = mins / 1440;
            long remainder = mins % 1440;
            long hours = remainder / 60;
            long minutes = remainder % 60;

            if (days > 0)
                builder.Append(days.ToString() + " days ");

            if (hours > 0)
                builder.Append(hours.ToString() + " hrs ");

            if (minutes > 0)
                builder.Append(minutes.ToString() + " mins");

            return builder.ToString();
        }

        public static string GetDtcoTimeString(long dtcoTime)
        {
            string formatted = GetDateTimeFromTicksByFromat(dtcoTime, AppDateFormat.TimeDateUTCDisplayWithSec);
            // Fixed offsets into the HH:mm:ss dd.MM.yyyy layout: hours at 0, minutes at 3, seconds
            // at 6, day at 9, month at 12, year at 15.
            int seconds = int.Parse(formatted.Substring(6, 2));
            int minutes = int.Parse(formatted.Substring(3, 2));
            int hours = int.Parse(formatted.Substring(0, 2));
            int month = int.Parse(formatted.Substring(12, 2));
            int day = int.Parse(formatted.Substring(9, 2));
            int year = int.Parse(formatted.Substring(15, 4));

            // Each part becomes two lowercase hex digits: seconds divided by 4, day as (day - 1) *
            // 4, year as year - 1985. For example, 13:45:30 on 02.03.2020 gives 07, 2d, 0d, 03, 04
            // and 23, so the result is "072d0d030423".
            string secondsHex = (seconds / 4).ToString("x");
            if (secondsHex.Length < 2)
                secondsHex = "0" + secondsHex;

            string minutesHex = minutes.ToString("x");
            if (minutesHex.Length < 2)
                minutesHex = "0" + minutesHex;

            string hoursHex = hours.ToString("x");
            if (hoursHex.Length < 2)
                hoursHex = "0" + hoursHex;

            string monthHex = month.ToString("x");
            if (monthHex.Length < 2)
                monthHex = "0" + monthHex;

            string dayHex = ((day - 1) * 4).ToString("x");
            if (dayHex.Length < 2)
                dayHex = "0" + dayHex;

            // Years after 2240 need three hex digits, which lengthens the result.
            string yearHex = (year - 1985).ToString("x");
            if (yearHex.Length < 2)
                yearHex = "0" + yearHex;

            return secondsHex + minutesHex + hoursHex + monthHex + dayHex + yearHex;
        }

        public static string UTCDateTimeAsString
        {
            get
            {
                return DateTime.UtcNow.ToString(AppDateFormat.TimeDateUTCDisplayWithoutSec);
            }
        }

        public static long UTCDateTimeAsLong
        {
            get
            {
                DateTime date = DateTime.UtcNow;
                string text = UTCDateTimeAsString;
                try
                {
                    // Parsing the minute-precision string drops the seconds. The parse uses the
                    // current culture, and if it throws, the full UtcNow with seconds is kept.
                    date = DateTime.Parse(text);
                }
                catch (Exception)
                {
                }
                return date.Ticks;
            }
        }

        public static long DateTimeWeekUptoNextWeek
        {
            get
            {
                // Same seconds-dropping round trip as UTCDateTimeAsLong, then moved seven days
                // ahead.
                DateTime date = DateTime.UtcNow;
                string text = UTCDateTimeAsString;
                try
                {
                    date = DateTime.Parse(text);
                }
                catch (Exception)
                {
                }
                return date.AddDays(7).Ticks;
            }
        }

        public static DateTime ToDateTime(this string value)
        {
            DateTime result = DateTime.MinValue;
            try
            {
                // TryParse does not throw on bad text and sets result to MinValue on failure, so
                // null or unparsable input returns DateTime.MinValue.
                DateTime.TryParse(value, out result);
            }
            catch (Exception)
            {
            }
            return result;
        }

        public static TimeSpan ToTimeSpan(this string value)
        {
            TimeSpan result = TimeSpan.Zero;
            try
            {
                // Failure leaves TimeSpan.Zero; ConvertToTimeSpan below behaves the same as a
                // non-extension method.
                TimeSpan.TryParse(value, out result);
            }
            catch (Exception)
            {
            }
            return result;
        }

        public static TimeSpan ConvertToTimeSpan(string value)
        {
            TimeSpan result = TimeSpan.Zero;
            try
            {
                TimeSpan.TryParse(value, out result);
            }
            catch (Exception)
            {
            }
            return result;
        }

        public static TimeSpan ToTimePart(this DateTime dateTime)
        {
            TimeSpan result = default(TimeSpan);
            try
            {
                // Formats the time with the device time pattern from Utility and parses it back as
                // a TimeSpan; an empty pattern or any parse failure returns zero.
                string format = Utility.GetDeviceTimeFormat();
                if (string.IsNullOrEmpty(format))
                    return result;

                result = TimeSpan.Parse(dateTime.ToString(format));
            }
            catch (Exception)
            {
            }
            return result;
        }

        public static DateTime FirstDayOfMonth(this DateTime value)
        {
            return new DateTime(value.Year, value.Month, 1);
        }

        public static int DaysInMonth(this DateTime value)
        {
            return DateTime.DaysInMonth(value.Year, value.Month);
        }

        public static DateTime LastDayOfMonth(this DateTime value)
        {
            // Midnight on the month's last day; any date in February 2024 gives 29 February.
            return new DateTime(value.Year, value.Month, value.DaysInMonth());
        }

        public static long GetTicksFromDateTime(string dateTime, string format)
        {
            long ticks = 0;
            try
            {
                DateTime date = DateTime.UtcNow;
                // A null provider means the current culture; the text must match format exactly,
                // and any failure returns 0 ticks.
                date = DateTime.ParseExact(dateTime, format, null);
                ticks = date.Ticks;
            }
            catch (Exception)
            {
            }
            return ticks;
        }

        public static string GetDateTimeWithFormat(string dateTime, string format)
        {
            string result = string.Empty;
            try
            {
                DateTime date = DateTime.UtcNow;
                date = DateTime.ParseExact(dateTime, format, null);
                // Parsing and reformatting with the same pattern normalizes the text; a mismatch
                // returns an empty string.
                result = date.ToString(format);
            }
            catch (Exception)
            {
            }
            return result;
        }
    }
}
