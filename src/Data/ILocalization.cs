/*
 * Localization contract: the current locale key, lookups by one key or by params key parts that
 * fall back to the key, a try-form, extraction of a localized string from a message, and an update
 * with an optional local flag alongside an onUpdated event.
 */
using System;
using System.Collections.Generic;

namespace Data
{
    public interface ILocalization
    {
        event Action onUpdated;
        /// <summary>
        /// The current locale, e.g. en_US.
        /// </summary>
        string key { get; }

        Dictionary<string, string> localesByPath(string keyPath);
        string localizedOrKey(params string[] keyParts);
        string localizedOrKey(string key);
        /// <summary>
        /// Unlike localizedOrKey, this form reports success as a bool and hands the text back
        /// through the out parameter.
        /// </summary>
        bool tryLocalize(string key, out string result);
        bool extractLocalizedStringFromMsg(string msg, out string result);
        void update(bool forceLocal = false);
    }
}
