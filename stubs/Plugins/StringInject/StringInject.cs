// Plug-in stand-in (stubs/Plugins/StringInject): the StringInject string extensions, which replace
// {key} and {key:format} placeholders; a placeholder with no value stays as it is.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;

namespace StringInject {
    public static class StringInjectExtension {
        private static readonly Regex Placeholder = new Regex(@"\{([^{}:]+)(?::([^{}]*))?\}");

        /// <summary>The values injectAllKeys puts in, by key.</summary>
        public static readonly Dictionary<string, object> Keys = new Dictionary<string, object>();

        /// <summary>Puts in the public fields and properties of the object, by their names.</summary>
        public static string Inject(this string formatString, object injectionObject) {
            if (injectionObject == null) {
                return formatString;
            }
            Type type = injectionObject.GetType();
            return replace(formatString, key => {
                // Public fields are matched here as well as properties. StringInject itself reads
                // the object through TypeDescriptor, so it matches only properties, and a field's
                // placeholder stays as it is there.
                FieldInfo field = type.GetField(key, BindingFlags.Public | BindingFlags.Instance);
                if (field != null) {
                    return Tuple.Create(true, field.GetValue(injectionObject));
                }
                PropertyInfo property = type.GetProperty(key, BindingFlags.Public | BindingFlags.Instance);
                return property != null && property.GetIndexParameters().Length == 0
                    ? Tuple.Create(true, property.GetValue(injectionObject))
                    : Tuple.Create(false, (object)null);
            });
        }

        /// <summary>Puts in one value; a number is first rounded to the given decimal places.</summary>
        public static string InjectSingleValue(this string formatString, string key, object replacementValue, int? decimals = null) {
            if (decimals.HasValue && (replacementValue is float || replacementValue is double || replacementValue is decimal)) {
                replacementValue = Math.Round(Convert.ToDouble(replacementValue), decimals.Value);
            }
            return replace(formatString, k => Tuple.Create(k == key, replacementValue));
        }

        public static string injectAllKeys(this string formatString) {
            return replace(formatString, key => {
                object value;
                bool found = Keys.TryGetValue(key, out value);
                return Tuple.Create(found, value);
            });
        }

        private static string replace(string formatString, Func<string, Tuple<bool, object>> lookup) {
            if (string.IsNullOrEmpty(formatString)) {
                return formatString;
            }
            return Placeholder.Replace(formatString, match => {
                Tuple<bool, object> found = lookup(match.Groups[1].Value);
                if (!found.Item1) {
                    return match.Value;
                }
                string format = match.Groups[2].Success ? "{0:" + match.Groups[2].Value + "}" : "{0}";
                return string.Format(format, found.Item2);
            });
        }
    }
}
