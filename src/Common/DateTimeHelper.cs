using System;
using System.Globalization;

namespace Common
{
    public static class DateTimeHelper
    {
        /// <summary>
        /// Reads a daily time "HH:mm" or "HH:mm:ss" and gives its next moment at or after now as a
        /// unix timestamp in now's clock; e.g. "12:00" at 13:00 gives 12:00 of the next day.
        /// </summary>
        public static long parse(string time, DateTime now)
        {
            var timeOfDay = TimeSpan.Parse(time, CultureInfo.InvariantCulture);
            var result = now.Date + timeOfDay;
            if (result < now)
                result = result.AddDays(1);
            return Utils.dateTimeToUnixTimeStamp(result);
        }
    }
}
