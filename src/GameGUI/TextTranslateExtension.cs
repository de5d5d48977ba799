/*
 * Extension methods for Text and TextMeshProUGUI labels. translate remembers each label's first
 * text as its key in a weak table and shows that key's localization. format fills placeholders in
 * whatever text the label shows now.
 */
using System.Runtime.CompilerServices;
using Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI
{
    /// <summary>
    /// translate takes the text a label first had as its localization key, so translating again
    /// gives the template anew; format fills the template's {0}, {1}... placeholders.
    /// </summary>
    public static class TextTranslateExtension
    {
        /// <summary>
        /// Weakly keyed, so an entry goes away with its component and never keeps the component
        /// alive.
        /// </summary>
        private static readonly ConditionalWeakTable<Component, string> _keys = new ConditionalWeakTable<Component, string>();

        public static Text translate(this Text target)
        {
            // Example: a label holding "menu/level" shows its template; after format(3), calling
            // translate again shows the template, not a lookup of the formatted text.
            target.text = localized(target, target.text);
            return target;
        }

        public static TextMeshProUGUI translate(this TextMeshProUGUI target)
        {
            target.text = localized(target, target.text);
            return target;
        }

        public static Text format(this Text target, params object[] args)
        {
            // Uses the current text, so format after translate fills the localized template;
            // string.Format throws FormatException on malformed placeholders.
            target.text = string.Format(target.text, args);
            return target;
        }

        public static TextMeshProUGUI format(this TextMeshProUGUI target, params object[] args)
        {
            target.text = string.Format(target.text, args);
            return target;
        }

        private static string localized(Component target, string text)
        {
            // The factory runs only on the first call for a component, so later text changes never
            // alter its key.
            var key = _keys.GetValue(target, _ => text);
            return TheGame.ioc.getClass<ILocalization>().localizedOrKey(key);
        }
    }
}
