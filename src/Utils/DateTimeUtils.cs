/*
 * Formats times and durations as display text: a duration in hours, minutes and seconds, a UTC ISO
 * 8601 timestamp, a coarse hour-bucket label for a minute count, and a relative "ago" phrase for
 * recent dates. Every member is static and stands alone, with no shared state.
 */
using System;
using System.Globalization;

namespace AcarsLib.Utils
{
    public static class DateTimeUtils
    {
        /// <summary>
        /// Hours count the whole span, days included, so 1 day 2 hours 5 minutes gives
        /// "26h 05m 00s". Minutes always show, even when zero.
        /// </summary>
        public static string HumanReadableTime(TimeSpan time, bool includeSeconds = true)
        {
            var hours = ((int) time.TotalHours).ToString().PadLeft(2, '0');
            var min = time.Minutes.ToString().PadLeft(2, '0');
            var str = $"{min}m";
            // Hours appear only once the span reaches a full hour, so 45 minutes 30 seconds gives
            // "45m 30s".
            if ((int) time.TotalHours > 0)
                str = $"{hours}h " + str;

            if (!includeSeconds)
                return str;

            var sec = time.Seconds.ToString().PadLeft(2, '0');
            str = $"{str} {sec}s";

            return str;
        }

        public static string ToIso8601(DateTime dt)
        {
            // After ToUniversalTime the K specifier writes "Z", so the output is always in UTC. A
            // DateTime of Unspecified kind is treated as local time before it is converted.
            return dt.ToUniversalTime().ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ssK", CultureInfo.InvariantCulture);
        }

        public static string TimeRangeString(int minutes)
        {
            // Arms are tried in order, so a value lands in the first bound it does not exceed: 45
            // gives "0-1hr" and 61 gives "1-2hr". Zero and negative values give "0-30m", and
            // anything over 1200 gives "> 20hr".
            return minutes switch
            {
                <= 30 => "0-30m",
                <= 60 => "0-1hr",
                <= 120 => "1-2hr",
                <= 180 => "2-3hr",
                <= 240 => "3-4hr",
                <= 300 => "4-5hr",
                <= 360 => "5-6hr",
                <= 420 => "6-7hr",
                <= 480 => "7-8hr",
                <= 540 => "8-9hr",
                <= 600 => "9-10hr",
                <= 660 => "10-11hr",
                <= 720 => "11-12hr",
                <= 780 => "12-13hr",
                <= 840 => "13-14hr",
                <= 900 => "14-15hr",
                <= 960 => "15-16hr",
                <= 1020 => "16-17hr",
                <= 1080 => "17-18hr",
                <= 1140 => "18-19hr",
                <= 1200 => "19-20hr",
                _ => "> 20hr"
            };
        }

        /// <summary>
        /// Compares d with the local DateTime.Now. It returns null for future dates and for spans
        /// of 31 days or more.
        /// </summary>
        public static string GetPrettyDate(DateTime d)
        {
            // 1.
            // Get time span elapsed since the date.
            var s = DateTime.Now.Subtract(d);

            // 2.
            // Get total number of days elapsed.
            var dayDiff = (int) s.TotalDays;

            // 3.
            // Get total number of seconds elapsed.
            var secDiff = (int) s.TotalSeconds;

            if (dayDiff is < 0 or >= 31)
                return null;

            if (dayDiff == 0)
            {
                if (secDiff < 7200)
                {
                    // Less than 2 hours.
                    if (secDiff < 120)
                    {
                        // Less than a minute.
                        if (secDiff < 60)
                            return "just now";

                        return "1 minute ago";
                    }

                    // Minutes round down, so 150 seconds gives "2 minutes ago" and 3599 seconds
                    // gives "59 minutes ago".
                    if (secDiff < 3600)
                        // Less than 1 hour.
                        return $"{Math.Floor((double) secDiff / 60)} minutes ago";

                    return "1 hour ago";
                }

                // Less than 24 hours.
                if (secDiff < 86400)
                    return $"{Math.Floor((double) secDiff / 3600)} hours ago";
            }

            // Handle days.
            if (dayDiff == 1)
                // 1 day
                return "yesterday";

            if (dayDiff < 7)
                // Less than 7 days.
                return $"{dayDiff} days ago";

            // Weeks round up, so 10 days gives ceil(10/7) = 2, "2 weeks ago", and 30 days gives "5
            // weeks ago".
            if (dayDiff < 31)
                // Less than 31 days.
                return $"{Math.Ceiling((double) dayDiff / 7)} weeks ago";

            return null;
        }
    }
}
