/*
 * Loads string tables for the current and default locales and answers key lookups, falling back to
 * the default locale. The constructor reads both locale names from the platform and calls
 * update(true), so the first load uses packed Resources assets. Later update() calls prefer
 * zlib-compressed files in writable storage and use the packed asset only when no file exists.
 * Each table is parsed from JSON and then merged with a second "meia" table; the second table adds
 * only keys the first lacks. Lookups return the key itself when no locale has it and log an error.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using StringInject;
using Common;
using System.Linq;
using Platform;

namespace Data
{
    public class Localization : ILocalization
    {
        private const string LogTag = "Localization";
        private const string LocalePath = "localization/{0}/l.lng";
        private const string LocaleMeiaPath = "localization-meia/{0}/l.lng";
        private const string ResourcePath = "packed_localization_{0}";

        private readonly ILog _log;
        private readonly IWritableStorage _storage;
        private readonly IArchiver _archiver;
        private readonly IPlatformStuff _platform;

        private readonly string _currentLocale;
        private readonly string _defaultLocale;

        public event Action onUpdated;
        public string key { get { return _currentLocale; } }

        /// <summary>
        /// Maps a locale name to its parsed table; a locale has an entry only after loading
        /// succeeds, so lookups check ContainsKey before indexing.
        /// </summary>
        private readonly IDictionary<string, Dictionary<string, object>> _localeDicts =
            new Dictionary<string, Dictionary<string, object>>();


        private readonly IJsonToDictionary _jsonToDict;

        public Localization(IWritableStorage storage, IArchiver archiver, IJsonToDictionary jsonToDict, IPlatformStuff platform, ILog log)
        {
            _log = log;
            _storage = storage;
            _platform = platform;
            _archiver = archiver;
            _jsonToDict = jsonToDict;

            _currentLocale = _platform.getCurrentLocale();
            _defaultLocale = _platform.getDefaultLocale();

            // Passing true skips storage on this first load and reads only the packed resources.
            update(true);
        }

        public Dictionary<string, string> localesByPath(string keyPath)
        {
            Dictionary<string, string> localesTosearch = new Dictionary<string, string>();

            // Uses the default table when the current locale is not loaded; if neither is loaded,
            // the indexer throws KeyNotFoundException. The match is a StartsWith prefix test:
            // keyPath "ui/" returns every key beginning with "ui/".
            string activeLocale = _localeDicts.ContainsKey(_currentLocale) ? _currentLocale : _defaultLocale;
            foreach(var curDict in _localeDicts[activeLocale])
            {
                if (curDict.Key.StartsWith(keyPath))
                {
                    localesTosearch.Add(curDict.Key, curDict.Value.ToString());
                }
            }

            return localesTosearch;
        }

        public string localizedOrKey(params string[] keyParts)
        {
            // Joins the parts with '/': ("menu", "title") looks up "menu/title".
            string key = string.Join("/", keyParts);
            return localizedOrKey(key);
        }

        public string localizedOrKey(string key)
        {
            return innerGetLocalizedString(key);
        }

        public bool tryLocalize(string key, out string result)
        {
            return tryLocalize(_currentLocale, key, out result);
        }

        /// <summary>
        /// Recurses at most once. A missing locale, a missing key, or a null value in a non-default
        /// locale retries in the default locale. In the default locale, a missing key returns the
        /// key itself and false, while a null value gives an empty string and true.
        /// </summary>
        private bool tryLocalize(string locale, string key, out string result)
        {
            object res;

            // && binds tighter than ||, so the null-value test only applies outside the default
            // locale; a null in the default table falls through to the empty-string branch below.
            if (!_localeDicts.ContainsKey(locale) || !_localeDicts[locale].TryGetValue(key, out res) || res == null && locale != _defaultLocale)
            {
                if (locale != _defaultLocale)
                {
                    return tryLocalize(_defaultLocale, key, out result);
                }

                result = key;
                _log.LogErrorFormat(LogTag, "The key '{0}' doesn't exist", key);
                return false;
            }

            if (res == null)
            {
                _log.LogErrorFormat(LogTag, "Empty value for key '{0}' in default locale", key);
                result = String.Empty;
            }
            else
            {
                result = res.ToString();
                // Turns literal backslash-n pairs from the JSON text into real newline characters.
                result = result.Replace("\\n", "\n");
                try
                {
                    // A NullReferenceException from injectAllKeys is swallowed, leaving the text
                    // with newlines replaced but with no keys injected.
                    result = result.injectAllKeys();
                }
                catch (NullReferenceException)
                {
                }
            }

            return true;
        }

        private string innerGetLocalizedString(string key)
        {
            string result;
            // The bool result is ignored because result is always set: to the translation, to an
            // empty string, or to the key.
            this.tryLocalize(key, out result);
            return result;
        }

        public void update(bool forceLocal = false)
        {
            _log.Log(LogTag, "(Re)reading localization dictionaries...");

            // Loads the default locale before the current one; when both names are equal, the
            // second call rebuilds the same entry. onUpdated fires after both loads, even if a
            // load left a locale untouched.
            loadLocales(_defaultLocale, forceLocal);
            loadLocales(_currentLocale, forceLocal);

            if (onUpdated != null)
            {
                onUpdated();
            }
        }

        /// <summary>
        /// If the storage file exists and loading is not forced, it is decompressed; otherwise the
        /// packed asset is used. If no packed asset exists either, the locale's previous table
        /// stays in place and the meia merge is skipped.
        /// </summary>
        private void loadLocales(string localeToLoad, bool forceLocal = false)
        {
            var locArcBytes = _storage.readFile(String.Format(LocalePath, localeToLoad));
            byte[] locBytes;

            if (locArcBytes == null || forceLocal)
            {
                locBytes = this.loadPacked(localeToLoad);
                if (locBytes == null)
                {
                    return;
                }
            }
            else
            {
                locBytes = _archiver.decompressZlib(locArcBytes);
            }

            _localeDicts[localeToLoad] = readDictionary(locBytes);

            //meia
            var meiaArcBytes = _storage.readFile(String.Format(LocaleMeiaPath, localeToLoad));
            // If decompression yields null, readDictionary logs an error and returns an empty
            // table, so the merge still runs.
            var meiaBytes = _archiver.decompressZlib(meiaArcBytes);
            var meiaDict = readDictionary(meiaBytes);
            // Entries already in the main table win: main {a:1} with meia {a:2, b:3} gives {a:1,
            // b:3}. The result replaces the stored table.
            _localeDicts[localeToLoad] = Enumerable.Concat(_localeDicts[localeToLoad], 

                meiaDict.Where(x => !_localeDicts[localeToLoad].Keys.Contains(x.Key)))
                .ToDictionary(kvp => kvp.Key, kvp => kvp.Value); 
        }

        /// <summary>
        /// A null byte array gives an empty table plus an error log, so the caller still stores an
        /// entry for the locale.
        /// </summary>
        private Dictionary<string, object> readDictionary(byte[] decompressed)
        {
            if (decompressed == null)
            {
                _log.LogError(LogTag, "Couldn't read localization dictionary");
                return new Dictionary<string, object>();
            }

            string jsDict = Common.Utils.byteArrayToString(decompressed);
            return _jsonToDict.parse(jsDict, true);
        }

        private byte[] loadPacked(string locale)
        {
            // For locale "en_US" this loads the TextAsset "packed_localization_en_US"; a missing
            // asset returns null.
            string path = String.Format(ResourcePath, locale);
            TextAsset textAsset = Resources.Load<TextAsset>(path);

            if (textAsset == null)
            {
                _log.LogError(LogTag, "no packed loc in " + path);
                return null;
            }
            return textAsset.bytes;
        }

        /// <summary>
        /// Tries the current locale's tags and then the default locale's; if neither pair is found,
        /// result is the whole message and the return value is false.
        /// </summary>
        public bool extractLocalizedStringFromMsg(string msg, out string result)
        {
            if (tryExtractLocalizedStringFromMsg(msg, _currentLocale, out result))
            {
                return true;
            }

            if (tryExtractLocalizedStringFromMsg(msg, _defaultLocale, out result))
            {
                return true;
            }

            result = msg;
            return false;
        }

        private bool tryExtractLocalizedStringFromMsg(string msg, string locale, out string result)
        {
            // Tags are built from the short locale name. With short name "en", "Hi [en]Hello[/en]"
            // yields "Hello". Only the first opening tag counts, the closing tag is searched after
            // it, and "[en][/en]" yields an empty string with true.
            locale = Data.Locale.shortName(locale);

            string openTag = String.Format("[{0}]", locale);
            string closeTag = String.Format("[/{0}]", locale);

            int openIndex = msg.IndexOf(openTag);
            if (openIndex < 0)
            {
                result = String.Empty;
                return false;
            }
            openIndex += openTag.Length;

            int closeIndex = msg.IndexOf(closeTag, openIndex);
            if (closeIndex < 0)
            {
                result = String.Empty;
                return false;
            }

            result = msg.Substring(openIndex, closeIndex - openIndex);
            return true;
        }
    }
}
