/*
 * Holds locale code constants and an extension method that reduces a locale to its uppercase
 * language prefix.
 */
using System;

namespace Data
{
	public static class Locale
    {
        public const string Portuguese = "pt_BR";
	    public const string English = "en_US";
        public const string Turkish = "tr_TR";
        public const string Russian = "ru_RU";
		public const string Italian = "it_IT";
		public const string Spanish = "es_ES";
		public const string German = "de_DE";
		public const string French = "fr_FR";
		
		/// <summary>
		/// "pt_BR" gives "PT"; null, empty or strings of two characters or fewer are returned
		/// unchanged, without uppercasing.
		/// </summary>
		internal static string shortName(this string locale)
		{
			if(string.IsNullOrEmpty(locale) || locale.Length <= 2)
				return locale;
			return locale.Substring(0,2).ToUpper();
		}
    }
}
