/*
 * Builds localized duration strings from seconds or a TimeSpan. Unit names come from localization
 * entries that are split on commas and cached lazily, one array per unit. For days, hours and
 * minutes the "time.short" list is followed by the "other/time" list, so index 0 holds the short
 * name and later indices feed the plural choice in toNameFull. Seconds use only the short list.
 * Each format method either picks the largest unit with a count of at least 1, chaining showTime
 * or showTimeFull through ??, or builds clock-style text from TimeSpan parts.
 */
using System;
using Data;
using Platform;
using UnityEngine;

namespace Common
{
	public static class TimeFormatter
	{
		/// <summary>
		/// Read once, during static initialization. TheGame.ioc must already provide IPlatformStuff
		/// when TimeFormatter is first used, and a later locale change is not seen.
		/// </summary>
		private static readonly String locale = TheGame.ioc.getClass<IPlatformStuff>().getCurrentLocale();
		private const String NumberWithName = "{0:D1}{1}";
		private const String NumberWithSpaceName = "{0:D1} {1}";
		private const String TimerWithName = "{0:D1}{1} ";

		/// <summary>
		/// Each cache is null until its property is first read and is never rebuilt afterwards.
		/// </summary>
		private static String[] __days;
		private static String[] __hours;
		private static String[] __minutes;
		private static String[] __seconds;

		private static String[] _days
		{
			get
			{
				if (__days == null)
				{
					__days = collectArrays("day");
				}
				return __days;
			}
		}

		private static String[] _hours
		{
			get
			{
				if (__hours == null)
				{
					__hours = collectArrays("hour");
				}
				return __hours;
			}
		}
		private static String[] _minutes
		{
			get
			{
				if (__minutes == null)
				{
					__minutes = collectArrays("minute");
				}
				return __minutes;
			}
		}
		private static String[] _seconds
		{
			get
			{
				if (__seconds == null)
				{
					__seconds = arrayByPath("time.short.second");
				}
				return __seconds;
			}
		}

		/// <summary>
		/// With a one-entry short list "a" and an other list "b,c,d", the result is [a,b,c,d].
		/// toNameFull then picks from indices 1 to 3.
		/// </summary>
		private static String[] collectArrays(String value)
		{
			String[] csv = arrayByPath("time.short." + value);
			String[] csvInTimes = arrayByPath("other/time/" + value);
		    var returning = new System.Collections.Generic.List<string>();
            returning.AddRange(csv);
            returning.AddRange(csvInTimes);
            return returning.ToArray();
		}

        /// <summary>
        /// A value without commas gives a one-element array.
        /// </summary>
        private static String[] arrayByPath(String path)
        {
            return TheGame.ioc.getClass<ILocalization>().localizedOrKey(path).Split(',');
        }

        private static String getKeyByPath(String path)
        {
            return TheGame.ioc.getClass<ILocalization>().localizedOrKey(path);
        }
        
		public static String formatTimeShort(this int seconds, bool increment = true)
		{
			return formatTimeShort(TimeSpan.FromSeconds(seconds), increment);
		}

		/// <summary>
		/// Takes the largest unit whose whole count is at least 1, using the short name. With
		/// increment on, one is added: 90 minutes gives TotalHours 1 and shows 2. Under a minute it
		/// falls back to seconds padded to two digits, so 5 s becomes 05.
		/// </summary>
		public static String formatTimeShort(this TimeSpan span, bool increment = true)
		{
			var sTime = showTime((int)span.TotalDays, _days, increment) ??
				showTime((int)span.TotalHours, _hours, increment) ??
				showTime((int)span.TotalMinutes, _minutes, increment);

			if (sTime != null) return sTime;
				
			int seconds = (int)span.TotalSeconds;
			return string.Format("{0:D2}{1}", seconds, toName(seconds, _seconds));
		}

		public static String formatTimeVerbose(this int seconds, bool increment = true)
		{
			return formatTimeVerbose(TimeSpan.FromSeconds(seconds), increment);
		}

		/// <summary>
		/// No seconds fallback exists here, so a span under one minute returns null.
		/// </summary>
		public static String formatTimeVerbose(this TimeSpan span, bool increment = true)
		{
			var sTime = showTimeFull((int)span.TotalDays, _days, increment) ??
				showTimeFull((int)span.TotalHours, _hours, increment) ??
				showTimeFull((int)span.TotalMinutes, _minutes, increment);

			return sTime;
		}

		/// <summary>
		/// Same as formatTimeShort with increment off, so counts are truncated: 90 minutes shows 1
		/// with the hour name.
		/// </summary>
		public static String formatTimeShortRoundDown(this TimeSpan span)
		{
			var sTime = showTime((int)span.TotalDays, _days, false) ??
				showTime((int)span.TotalHours, _hours, false) ??
				showTime((int)span.TotalMinutes, _minutes, false);

			if (sTime != null) return sTime;

			int seconds = (int)span.TotalSeconds;
			return string.Format("{0:D2}{1}", seconds, toName(seconds, _seconds));
		}

        /// <summary>
        /// The day count is truncated. With showDays false the text still ends in the space from
        /// the format, for example "3 ".
        /// </summary>
        public static String formatTimeDays(this int seconds, bool showDays = true)
        {
            var span = TimeSpan.FromSeconds(seconds);
            int days = (int)span.TotalDays;
            return String.Format(NumberWithSpaceName, days, showDays ? toNameFull(days, _days) : String.Empty);
        }

        public static String formatTimeMedium(this int seconds)
		{
			return formatTimeMedium(TimeSpan.FromSeconds(seconds));
		}
        
		/// <summary>
		/// Shows the two largest units, the second only when it is nonzero, always with index-0
		/// names. For example, 26h30m has days 1 and hours 2, giving day 1 and hour 2; minutes are
		/// dropped. 90 minutes gives 1 hour 30 minutes, and 45 s gives seconds only.
		/// </summary>
		public static String formatTimeMedium(this TimeSpan span)
		{
			String result;
			if (span.TotalDays >= 1)
			{
				int days = (int)span.TotalDays;
				int hours = (int)(span - TimeSpan.FromDays(days)).TotalHours;

				if (hours > 0)
				{
					result = String.Format("{0:D1}{1} {2:D1}{3}", days, _days[0], hours, _hours[0]);
				}
				else
				{
					result = String.Format(NumberWithName, days, _days[0]);
				}
			}
			else if (span.TotalHours >= 1)
			{
				int hours = (int)span.TotalHours;
				int minutes = (int)(span - TimeSpan.FromHours(hours)).TotalMinutes;

				if (minutes > 0)
				{
					result = String.Format("{0:D1}{1} {2:D1}{3}", hours, _hours[0], minutes, _minutes[0]);
				}
				else
				{
					result = String.Format(NumberWithName, hours, _hours[0]);
				}
			}
			else if (span.TotalMinutes >= 1)
			{
				int minutes = (int)span.TotalMinutes;
				result = String.Format(NumberWithName, minutes, _minutes[0]);
			}
			else
			{
				int seconds = (int)span.TotalSeconds;
				result = String.Format(NumberWithName, seconds, _seconds[0]);
			}

			return result;
		}

        /// <summary>
        /// Days use the total day count and hours use the Hours component, both with full plural
        /// names. Zero hours or minutes become "00:". For 1 day 2 h 3 m 4 s the pattern is 1, day
        /// name, space, 2, hour name, space, then 03:04.
        /// </summary>
        public static String formatTimeLongTimer(this TimeSpan span)
        {
			string days = span.TotalDays >= 1 ? String.Format(TimerWithName, (int)span.TotalDays, toNameFull((int)span.TotalDays, _days)) : String.Empty;
			string hours = span.Hours >= 1 ? String.Format(TimerWithName, span.Hours, toNameFull(span.Hours, _hours)) : "00:";
            string minutes = span.Minutes >= 1 ? span.Minutes.ToString("D2") + ":" : "00:";
            string seconds = span.Seconds.ToString("D2"); ;
            return days + hours + minutes + seconds;
        }

	    /// <summary>
	    /// The tests are strictly greater than 1, so exactly one day falls through to 24 hours.
	    /// Anything under two minutes shows 1 minute through the Max clamp.
	    /// </summary>
	    public static String formatTimeOneWord(this TimeSpan span)
	    {
            if (span.TotalDays > 1)
            {
                return String.Format(NumberWithSpaceName, (int)span.TotalDays, _days[0]);
            }

	        if (span.TotalHours > 1)
	        {
	            return String.Format(NumberWithSpaceName, (int)span.TotalHours, _hours[0]);
	        }

            int minutes = Mathf.Max((int)span.TotalMinutes, 1);//cutted above 1 minute
            return String.Format(NumberWithSpaceName, minutes, _minutes[0]);
	    }

		/// <summary>
		/// Only days get a name. Hours, minutes and seconds come from the TimeSpan components as
		/// two-digit hh:mm:ss, with "00:" for zero parts.
		/// </summary>
		public static String formatTimeShortTimer(this TimeSpan span)
        {
            string days = span.TotalDays >= 1 ? String.Format(TimerWithName, (int)span.TotalDays, _days[0]) : String.Empty;
            string hours = span.Hours >= 1 ? span.Hours.ToString("D2") + ":" : "00:";
            string minutes = span.Minutes >= 1 ? span.Minutes.ToString("D2") + ":" : "00:";
            string seconds = span.Seconds.ToString("D2");;
            return days + hours + minutes + seconds;
        }

        /// <summary>
        /// The hours count is the total and minutes are the remainder. The minutes-only text is
        /// built first, so the zero-hours case returns it unchanged. time_ago is used as a format
        /// string with one placeholder; under a minute the time_now text is returned instead.
        /// </summary>
        public static String formatTimeLeft(this TimeSpan span)
        {
            var totalTime = String.Empty;
            int hours = (int)span.TotalHours;
            int minutes = (int) (span - TimeSpan.FromHours(hours)).TotalMinutes;

            var timeAgo = getKeyByPath("clans/clan_window/chat/time_ago");
            var timeNow = getKeyByPath("clans/clan_window/chat/time_now");
            var time = getKeyByPath("time.short.minute");
            var time1 = getKeyByPath("time.short.hour");
            totalTime = String.Format(timeAgo, minutes + time);
            // Whole days are counted into the hours, so 1 day 2 hours shows as 26 hours.
            if (hours == 0 && minutes == 0)
            {
                totalTime = timeNow;
                return totalTime;
            }
            if (hours != 0 && minutes == 0)
            {
                totalTime = String.Format(timeAgo, hours + time1);
                return totalTime;
            }
            if (hours != 0 && minutes != 0)
            {
                totalTime = String.Format(timeAgo, hours + time1 + " " + minutes + time);
                return totalTime;
            }
            return totalTime;
        }

		public static String formatTimeLong(this int seconds)
		{
			return formatTimeLong(TimeSpan.FromSeconds(seconds));
		}

		/// <summary>
		/// Hours come from TotalHours, so 26 h shows 26: and the part is omitted under an hour. 65
		/// s gives 01:05.
		/// </summary>
		public static String formatTimeLong(this TimeSpan span)
		{
			string hours = span.TotalHours >= 1 ? ((int)span.TotalHours).ToString("D2") + ":" : String.Empty;
			string minutes = span.Minutes >= 1 ? span.Minutes.ToString("D2") + ":" : "00:";
			string seconds = span.Seconds.ToString("D2"); ;
			return hours + minutes + seconds;
		}

		/// <summary>
		/// Returning null for counts below 1 lets callers fall through with ?? to the next smaller
		/// unit.
		/// </summary>
		private static String showTime(int value, String[] names, bool increment = true)
		{
			if (value < 1) return null;

			if(increment) value++;

			return string.Format(NumberWithName, value, toName(value, names));
		}

		private static String showTimeFull(int value, String[] names, bool increment = true)
		{
			if (value < 1) return null;

			if (increment) value++;

			return string.Format(NumberWithSpaceName, value, toNameFull(value, names));
		}

		/// <summary>
		/// The number is ignored; the short name at index 0 is always used.
		/// </summary>
		private static String toName(this int number, String[] names)
		{
			return names[0];
		}

		/// <summary>
		/// For ru_RU, pos1 is the last digit and pos2 is the tens digit times ten. Traces: 11 to 19
		/// give index 3, 21 gives index 1, 23 gives index 2, and 25 gives index 3. In that locale
		/// the arrays need four entries. Other locales use index 1 for exactly 1 and index 2 for
		/// any other number.
		/// </summary>
		private static String toNameFull(this int number, String[] names)
		{
			switch (locale)
			{
				case "ru_RU":
					int pos1 = number % 10;
					int pos2 = (number % 100 - pos1);
					if (pos2 == 10 /*11-19*/) return names[3];
					if (pos1 == 1 /*1-21*/) return names[1];
					if (Utils.InRange(pos1, 2, 4)) return names[2];
					return names[3];
                default:
                    if (number == 1) return names[1];
                    return names[2];
			}
		}
	}
}
