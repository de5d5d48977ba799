/*
 * Detects and masks words from per-locale lists read from storage; en_US words are added for every
 * other locale. Instance keeps a single shared filter and rebuilds it when a different locale is
 * requested. Init compiles all words into one regex alternation in which each letter may match any
 * of its look-alike spellings. RemoveBadWords deletes matches in place, IsFine tests text after
 * stripping non-word characters, and UpdateProfanityString masks whole space-separated words. With
 * no words loaded the pattern stays null, and all three return the input unchanged or true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Data
{
    class ProfanityFilter
    {
        /// <summary>
        /// Keys are Cyrillic letters; values are the spellings accepted for each one.
        /// GetSubstitution regex-escapes each spelling, and letters not listed here match only
        /// themselves.
        /// </summary>
        private readonly Dictionary<char, string[]> _charSubstitutions = new Dictionary<char, string[]> {
            {'а', new[] {"а", "a", "@", "о", "o", "0", "()"}},
            {'б', new[] {"б", "b", "ь", "в", "6"}},
            {'в', new[] {"в", "b", "v", "8"}},
            {'г', new[] {"г", "g"}},
            {'д', new[] {"д", "d"}},
            {'е', new[] {"и", "i", "е", "e", "ё", "э"}},
            {'ж', new[] {"ж", "zh", ")|("}},
            {'з', new[] {"з", "z", "3", "с", "c", "s", "э"}},
            {'и', new[] {"и", "i", "е", "e", "ё", "й", "j", "u"}},
            {'й', new[] {"и", "i", "е", "e", "ё", "й", "j", "u"}},
            {'к', new[] {"к", "k"}},
            {'л', new[] {"л", "l", "/\\"}},
            {'м', new[] {"м", "m"}},
            {'н', new[] {"н", "n"}},
            {'о', new[] {"а", "a", "@", "о", "o", "0", "()"}},
            {'п', new[] {"п", "p"}},
            {'р', new[] {"р", "p", "r"}},
            {'с', new[] {"з", "z", "3", "с", "c", "s", "сц"}},
            {'т', new[] {"т", "t", "+"}},
            {'у', new[] {"у", "y", "u"}},
            {'ф', new[] {"ф", "f"}},
            {'х', new[] {"}{", "х", "x", ")(", "h"}},
            {'ч', new[] {"ч", "ch", "сh", "cн", "сн", "4"}},
            {'ш', new[] {"ш", "sh", "щ"}},
            {'щ', new[] {"ш", "sh", "щ"}},
            {'ц', new[] {"ц", "тс", "ts", "tc", "тс", "tс"}},
            {'э', new[] {"3", "э", "e", "3", "е"}},
            {'ю', new[] {"ю", "йу", "ju", "yu", "|-o", "|-о", "|-0", "|-()"}},
            {'я', new[] {"я", "9", "йа", "ya", "ja", "ia", "yа", "jа", "iа", "уа", "уa"}}
        };

        private string _currentLocale;
        private string _pattern;
        private string _replaceString;

        private ProfanityFilter()
        {
        }

        public void Init(string currentLocale)
        {
            _currentLocale = currentLocale;
            var locedWords = new List<string>(localeBadWords(currentLocale));
            // Appends the en_US list for every other locale; for en_US itself the list is read
            // once.
            if (currentLocale != "en_US")
            {
                locedWords.AddRange(localeBadWords("en_US"));
            }

            var conf = new FilterConfig() {BadWords = locedWords.ToArray(), ReplaceString = string.Empty};
            Init(conf);
        }

        private void Init(FilterConfig config)
        {
            // An empty or missing list returns early, leaving _pattern null so every check passes
            // the input through.
            if (config == null || config.BadWords == null || config.BadWords.Length < 1)
            {
                return;
            }

            var pattern = new StringBuilder("(");
            foreach (var word in config.BadWords)
            {
                pattern.Append("(");
                foreach (var @char in word)
                {
                    // Each character becomes a group that may repeat, so doubled letters still
                    // match; a space becomes "*" and may be absent. For 'д' this appends
                    // "(д\s*|d\s*)+".
                    pattern.Append(string.Format("({0})" + (@char == ' ' ? "*" : "+"), string.Join("|", GetSubstitution(@char))));
                }

                // After each word, any further non-space characters up to a word boundary also
                // match, which covers suffixes. Each word ends with "|" to separate the
                // alternatives.
                pattern.Append(")\\S*\\b");
                pattern.Append("|");
            }

            // Drops the final "|" before closing the outer group.
            pattern.Remove(pattern.Length - 1, 1);
            pattern.Append(")");

            _replaceString = config.ReplaceString;
            _pattern = pattern.ToString();
        }

        public static ProfanityFilter Instance(string currentLocale)
        {
            // Asking for a different locale discards the shared instance, so the next block builds
            // a new one with that locale's words.
            if(_instance != null && _instance._currentLocale != currentLocale)
            {
                Dispose();
            }

            if (_instance == null)
            {
                _instance = new ProfanityFilter();
                _instance.Init(currentLocale);
            }
            return _instance;
        }

        public static void Dispose()
        {
            _instance = null;
        }

        public string RemoveBadWords(string str)
        {
            if (_pattern == null)
            {
                return str;
            }

            // The leading \b makes each match start at a word start. Matches are replaced with
            // _replaceString, which the locale Init sets to empty, so flagged words are deleted.
            return Regex.Replace(str, @"\b" + _pattern, _replaceString, RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
        }

        public bool IsFine(string str)
        {
            if (_pattern == null)
            {
                return true;
            }

            // Stripping spaces, punctuation and underscores first means separated letters are
            // caught: "d.d" is tested as "dd". Without a leading \b, a match may start anywhere in
            // the string.
            str = Regex.Replace(str, @"[\W_]+", string.Empty);

            return !Regex.IsMatch(str, _pattern, RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
        }

        public string UpdateProfanityString(string str)
        {
            if (_pattern == null)
            {
                return str;
            }

            var result = string.Empty;

            // Splits only on single spaces and tests each word after stripping non-word
            // characters. Every word in the output, masked or kept, is followed by one space, so
            // the result ends with a trailing space.
            var words = str.Split(' ');
            foreach (var word in words)
            {
                var tempWord = Regex.Replace(word, @"[\W_]+", string.Empty);

                if (Regex.IsMatch(tempWord, _pattern, RegexOptions.CultureInvariant | RegexOptions.IgnoreCase))
                {
                    result += "****** ";
                }
                else
                {
                    result += word + " ";
                }
            }

            return result;
        }

        private string[] GetSubstitution(char @char)
        {
            if (_charSubstitutions.ContainsKey(@char))
            {
                return _charSubstitutions[@char].Select(c => Regex.Escape(c) + @"\s*").ToArray();
            }

            return new[] {@char.ToString()};
        }

        private static string[] localeBadWords(string locale)
        {

            var storage = TheGame.ioc.getClass<IStorage>(false);

            // Reads a text entry such as "offensive_words_en_US" and splits it on CR and LF with
            // blank lines dropped; a missing entry gives no words.
            string content = storage.readText(string.Format("offensive_words_{0}", locale));
            return content == null ? new string[0] : content.Split(new[] {'\r', '\n'}, StringSplitOptions.RemoveEmptyEntries);
        }

        public class FilterConfig
        {
            public string ReplaceString { get; set; }
            public string[] BadWords { get; set; }
        }

        private static ProfanityFilter _instance;
    }
}
