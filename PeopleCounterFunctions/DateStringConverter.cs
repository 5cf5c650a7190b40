/*
 * Formats DateTime values as the time stamp or as a yyyy-MM-dd date, and parses the stamp back,
 * always in the invariant culture so the machine's settings don't change the text.
 */
using System;
using System.Globalization;

namespace PeopleCounterFunctions
{
    /// <summary>
    /// Time stamps of logs, reports and caches: 19 characters, "yyyy-MM-dd:HH-mm-ss".
    /// </summary>
    public static class DateStringConverter
    {
        const string TimeFormat = "yyyy-MM-dd:HH-mm-ss";

        public static string GetCurrentFormattedTime(ValueType time)
        {
            return ((DateTime)time).ToString(TimeFormat, CultureInfo.InvariantCulture);
        }

        public static string GetCurrentFormattedDate(ValueType date)
        {
            return ((DateTime)date).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Surrounding blanks are trimmed; any other difference from the pattern, such as a date
        /// alone, throws FormatException.
        /// </summary>
        public static DateTime GetDateTime(string time)
        {
            return DateTime.ParseExact(time.Trim(), TimeFormat, CultureInfo.InvariantCulture);
        }
    }
}
