using System;
using System.Globalization;

namespace AllShareCore.Util
{
    /// <summary>
    /// Reads the dates that the library database and the playlist files hold as text (written with
    /// the invariant culture, e.g. "2012-05-01", "05/01/2012" or "2012-05-01T10:00:00").
    /// </summary>
    public static class DateTimeToStringConverter
    {
        /// <summary>Empty or unreadable text gives DateTime.MinValue, the value of a date never set.</summary>
        public static DateTime ConvertStringToDateTime(string text)
        {
            DateTime value;
            if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out value))
            {
                return value;
            }
            return DateTime.MinValue;
        }
    }
}
