using System;

namespace Data
{
    public static class DateTimeLocExtension
    {
        /// <summary>
        /// Localization key of the date's month, in the form of the day keys: "month.1" to "month.12".
        /// </summary>
        public static string getKeyMonthName(this DateTime dateTime)
        {
            return string.Format("month.{0}", dateTime.Month);
        }
    }
}
