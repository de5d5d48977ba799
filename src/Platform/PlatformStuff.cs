/*
 * Supplies device and platform facts from Unity and .NET: clock time, save paths under
 * persistentDataPath, screen size, device ids, locale codes, asset unloading and random numbers.
 * One instance serves all three interfaces. Locale strings come in two forms. getCurrentLocale
 * returns underscore codes and caches the system language on first use, while the static
 * getCurrentCultureCode returns hyphenated culture names and reads the language on each call.
 */
using System;
using UnityEngine;
using Platform.Storage;

namespace Platform
{
    public class PlatformStuff : IPlatformStuff, IPlatformTime, IPlatformRandomizer
    {
        private SystemLanguage? _currentLanguage = null;
        private System.Random _random = new System.Random();

        private LazyInjection<Core.ISettings> _settings = new LazyInjection<Core.ISettings>();

        public DateTime now
        {
            get
            {
                return DateTime.Now;
            }
        }

        public DateTime nowUtc
        {
            get
            {
                return DateTime.UtcNow;
            }
        }

        public string persistentPath
        {
            get
            {
                return FileUtility.appendToPath(Application.persistentDataPath, "data");
            }
        }

        public string localSavePath
        {
            get
            {
                // The localsave folder inside persistentPath.
                return FileUtility.appendToPath(Application.persistentDataPath, "data/localsave");
            }
        }

        public string version
        {
            get
            {
                return Application.version;
            }
        }

        public int getScreenWidth()
        {
            return Screen.width;
        }

        public int getScreenHeight()
        {
            return Screen.height;
        }

        public string getDefaultLocale()
        {
            return languageToLocale(SystemLanguage.English);
        }

        /// <summary>
        /// The system language is read once and kept, so a change during the session is not picked
        /// up here.
        /// </summary>
        public string getCurrentLocale()
        {
            if (!_currentLanguage.HasValue)
            {
                _currentLanguage = Application.systemLanguage;
            }

            return languageToLocale(_currentLanguage.Value);
        }

        public string getDeviceId()
        {
            return SystemInfo.deviceUniqueIdentifier;
        }

        public string getDeviceModel()
        {
            string deviceModel = "PC";

            deviceModel = SystemInfo.deviceModel;

            return deviceModel;
        }

        public string getIPAddress()
        {
            return Network.player.externalIP;
        }

        public void unloadUnusedAssets(bool gcCollect = false)
        {
            // Collecting and waiting for finalizers first lets managed references be released
            // before Unity scans for unreferenced assets.
            if (gcCollect)
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            Resources.UnloadUnusedAssets();
        }

        public int randomIndex(int maximum)
        {
            // Returns 0 to maximum - 1. The second overload includes minimum and excludes maximum,
            // so (2, 5) gives 2, 3 or 4. System.Random throws on a negative maximum or on a
            // minimum above maximum.
            return _random.Next(maximum);
        }

        public int randomIndex(int minimum, int maximum)
        {
            return _random.Next(minimum, maximum);
        }

        /// <summary>
        /// Languages without a case, as well as English, map to en_US, and Portuguese maps to the
        /// Brazilian pt_BR.
        /// </summary>
        private static string languageToLocale(SystemLanguage language)
        {
            switch (language)
            {
                case SystemLanguage.French:
                    return "fr_FR";

                case SystemLanguage.German:
                    return "de_DE";

                case SystemLanguage.Italian:
                    return "it_IT";
                    
                case SystemLanguage.Spanish:
                    return "es_ES";

                case SystemLanguage.Russian:
                    return "ru_RU";

                case SystemLanguage.Portuguese:
                    return "pt_BR";
                    
                case SystemLanguage.Turkish:
                    return "tr_TR";

                case SystemLanguage.English:
                default:
                    return "en_US";
            }
        }

		/// <summary>
		/// Covers the same languages as languageToLocale but with hyphens: German gives de-DE where
		/// getCurrentLocale gives de_DE.
		/// </summary>
		public static string getCurrentCultureCode()
        {
            switch(Application.systemLanguage)
            {
                case SystemLanguage.French:
                    return "fr-FR";
		    case SystemLanguage.German:
		        return "de-DE";
		    case SystemLanguage.Russian:
		        return "ru-RU";
		    case SystemLanguage.Turkish:
		        return "tr-TR";
            case SystemLanguage.Italian:
                return "it-IT";
            case SystemLanguage.Spanish:
                return "es-ES";
		    case SystemLanguage.Portuguese:
		        return "pt-BR";
		    case SystemLanguage.English:
                    return "en-US";
            default:
                    return "en-US";
            }
        }
    }
}
