/*
 * Reads and compares parsed JSON trees. The path helpers split dotted paths and walk nested
 * Dictionary<string, object> levels, optionally matching keys after MergeObject strips their + or
 * - prefix. The remaining helpers list every path, read typed values and compare two string lists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Common
{
    /// <summary>
    /// Lookups in parsed JSON by dotted paths such as "wealth.gold".
    /// </summary>
    public static class ObjectUtils
    {
        /// <summary>
        /// The value at path, or null. With ignoreMergeCommand a "+" or "-" prefix on either side
        /// does not matter, and the first matching key wins.
        /// </summary>
        public static object firstByPath(this Dictionary<string, object> root, string path, bool ignoreMergeCommand = false)
        {
            if (root == null || path == null)
                return null;
            return firstByPath(root, path.Split('.'), 0, ignoreMergeCommand);
        }

        public static T firstByPath<T>(this Dictionary<string, object> root, string path, bool ignoreMergeCommand = false)
        {
            var value = firstByPath(root, path, ignoreMergeCommand);
            // The type test is exact, so a boxed long read as int gives 0 rather than a converted
            // number.
            return value is T ? (T)value : default(T);
        }

        private static object firstByPath(Dictionary<string, object> node, string[] segments, int index, bool ignoreMergeCommand)
        {
            if (!ignoreMergeCommand)
            {
                object value;
                // Exact mode needs every segment to be a key as written; a missing key, or a
                // non-dictionary in the middle of the path, gives null.
                if (!node.TryGetValue(segments[index], out value))
                    return null;
                if (index == segments.Length - 1)
                    return value;
                var child = value as Dictionary<string, object>;
                return child == null ? null : firstByPath(child, segments, index + 1, false);
            }

            // Every matching key is tried in order. For path "wealth.gold" with keys "-wealth"
            // then "+wealth", a branch without gold is skipped and the next one is searched.
            var name = MergeObject.getFieldName(segments[index]);
            foreach (var pair in node)
            {
                if (MergeObject.getFieldName(pair.Key) != name)
                    continue;
                // On the last segment the first matching key wins, even when its value is null.
                if (index == segments.Length - 1)
                    return pair.Value;
                var child = pair.Value as Dictionary<string, object>;
                var found = child == null ? null : firstByPath(child, segments, index + 1, true);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Calls action for each value at path, whatever prefixes its keys carry; a value that is
        /// not a dictionary is passed as { key: value }.
        /// </summary>
        public static void forAllByPath(this Dictionary<string, object> root, Action<Dictionary<string, object>> action, string path)
        {
            if (root != null && path != null)
                forAllByPath(root, action, path.Split('.'), 0);
        }

        private static void forAllByPath(Dictionary<string, object> node, Action<Dictionary<string, object>> action, string[] segments, int index)
        {
            var name = MergeObject.getFieldName(segments[index]);
            // Entries are copied first so the action can change this dictionary without breaking
            // the loop.
            foreach (var pair in new List<KeyValuePair<string, object>>(node))
            {
                if (MergeObject.getFieldName(pair.Key) != name)
                    continue;
                var child = pair.Value as Dictionary<string, object>;
                // An intermediate value that is not a dictionary ends its branch without calling
                // the action.
                if (index == segments.Length - 1)
                    action(child ?? new Dictionary<string, object> { { pair.Key, pair.Value } });
                else if (child != null)
                    forAllByPath(child, action, segments, index + 1);
            }
        }

        /// <summary>
        /// Every path in the dictionary under root, prefixes dropped: {a:{+b:1}} under "user" gives
        /// "user.a" and "user.a.b".
        /// </summary>
        public static List<string> flattenDictionary(Dictionary<string, object> dictionary, string root)
        {
            var result = new List<string>();
            if (dictionary == null)
                return result;
            foreach (var pair in dictionary)
            {
                var path = string.IsNullOrEmpty(root) ? getFieldName(pair.Key) : root + "." + getFieldName(pair.Key);
                // Paths come parent first and depth first. Keys that differ only by prefix, such
                // as "+a" and "-a", appear once.
                if (!result.Contains(path))
                    result.Add(path);
                foreach (var inner in flattenDictionary(pair.Value as Dictionary<string, object>, path))
                    if (!result.Contains(inner))
                        result.Add(inner);
            }
            return result;
        }

        public static bool tryGetValue<T>(this Dictionary<string, object> dictionary, string key, out T value)
        {
            object found;
            // Fails on a null dictionary, a missing key or a value of another type, leaving
            // default(T).
            if (dictionary != null && dictionary.TryGetValue(key, out found) && found is T)
            {
                value = (T)found;
                return true;
            }
            value = default(T);
            return false;
        }

        public static bool getInt(object value, out int result)
        {
            result = 0;
            if (value is int)
            {
                result = (int)value;
                return true;
            }
            if (value is long || value is double)
            {
                var number = Convert.ToDouble(value);
                // Longs and doubles outside int range fail. Inside it, Convert rounds to the
                // nearest integer with halves to even, so 2.7 gives 3 and 2.5 gives 2.
                if (number < int.MinValue || number > int.MaxValue)
                    return false;
                result = Convert.ToInt32(number);
                return true;
            }
            // Any other value is parsed from its invariant text, so "42" gives 42 and "4.2" fails.
            return value != null && int.TryParse(value.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
        }

        public static string getFieldName(string key)
        {
            return MergeObject.getFieldName(key);
        }

        /// <summary>
        /// What changed from previous to this list: { added: [...], removed: [...] }.
        /// </summary>
        public static Dictionary<string, object> diff(this List<string> current, List<string> previous)
        {
            // Matching uses List.Contains: current [a, b] against previous [b, c] gives added [a]
            // and removed [c].
            return new Dictionary<string, object>
            {
                { "added", current.FindAll(x => !previous.Contains(x)) },
                { "removed", previous.FindAll(x => !current.Contains(x)) }
            };
        }
    }
}
