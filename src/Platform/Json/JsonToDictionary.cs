/*
 * Converts between JSON text and plain objects. parse runs a recursive-descent Reader over the
 * text and keeps the result only when it is an object. serialize walks a value recursively and
 * picks a form by its runtime type. Parsed objects become Dictionary<string, object>, arrays
 * become List<object>, numbers become int, long or double, and true, false and null become their
 * C# values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace Platform
{
    /// <summary>
    /// A small JSON reader and writer. Objects are written from their public instance fields.
    /// </summary>
    public class JsonToDictionary : IJsonToDictionary
    {
        private const string LogTag = "JsonToDictionary";

        public Dictionary<string, object> parse(string json, bool silent = false)
        {
            // Empty or null input returns null without logging.
            if (string.IsNullOrEmpty(json))
                return null;
            try
            {
                var reader = new Reader(json);
                var value = reader.readValue();
                reader.skipSpace();
                // Only whitespace may follow the value, so text such as {}x is rejected here.
                if (reader.position != json.Length)
                    throw new FormatException("unexpected text at " + reader.position);
                // A valid top-level array, string or number is not an object, so the as-cast turns
                // it into null.
                return value as Dictionary<string, object>;
            }
            catch (FormatException e)
            {
                if (!silent)
                    UnityEngine.Debug.LogError(LogTag + ": " + e.Message);
                return null;
            }
        }

        public string serialize(object value)
        {
            var builder = new StringBuilder();
            write(builder, value);
            return builder.ToString();
        }

        private static void write(StringBuilder builder, object value)
        {
            // Branch order matters. Strings come before IEnumerable so they are not written as
            // character arrays, and bool comes before the primitive branch, which would write
            // True. IDictionary comes before IEnumerable so dictionaries become objects. Enums are
            // written as their name and chars as one-character strings.
            if (value == null)
                builder.Append("null");
            else if (value is string || value is char || value is Enum)
                writeString(builder, value.ToString());
            else if (value is bool)
                builder.Append((bool)value ? "true" : "false");
            else if (value is float || value is double)
            {
                var d = Convert.ToDouble(value);
                // A float is formatted as a float, so 0.1f writes 0.1 rather than its widened
                // double digits. NaN and infinities have no JSON form and are written as null.
                var text = value is float ? ((float)value).ToString("R", CultureInfo.InvariantCulture) : d.ToString("R", CultureInfo.InvariantCulture);
                builder.Append(double.IsNaN(d) || double.IsInfinity(d) ? "null" : text);
            }
            else if (value is IConvertible && value.GetType().IsPrimitive || value is decimal)
                builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            else if (value is IDictionary)
            {
                builder.Append('{');
                var first = true;
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    if (!first)
                        builder.Append(',');
                    first = false;
                    // Keys of any type are turned into strings with the invariant culture, so the
                    // key 1 is written as "1".
                    writeString(builder, Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                    builder.Append(':');
                    write(builder, entry.Value);
                }
                builder.Append('}');
            }
            else if (value is IEnumerable)
            {
                builder.Append('[');
                var first = true;
                foreach (var item in (IEnumerable)value)
                {
                    if (!first)
                        builder.Append(',');
                    first = false;
                    write(builder, item);
                }
                builder.Append(']');
            }
            else
            {
                builder.Append('{');
                var first = true;
                // Any other object is written from its public instance fields only, leaving out
                // properties and private fields. Each field value is written recursively.
                foreach (var field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (!first)
                        builder.Append(',');
                    first = false;
                    writeString(builder, field.Name);
                    builder.Append(':');
                    write(builder, field.GetValue(value));
                }
                builder.Append('}');
            }
        }

        private static void writeString(StringBuilder builder, string text)
        {
            builder.Append('"');
            foreach (var c in text)
            {
                switch (c)
                {
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    case '\b': builder.Append("\\b"); break;
                    case '\f': builder.Append("\\f"); break;
                    default:
                        if (c < ' ')
                            builder.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            builder.Append(c);
                        break;
                }
            }
            builder.Append('"');
        }

        private class Reader
        {
            private readonly string _text;
            /// <summary>
            /// Index of the next unread character. It is public so parse can check that nothing
            /// follows the value.
            /// </summary>
            public int position;

            public Reader(string text)
            {
                _text = text;
            }

            public void skipSpace()
            {
                while (position < _text.Length && char.IsWhiteSpace(_text[position]))
                    position++;
            }

            /// <summary>
            /// Skips whitespace and peeks at the next character without consuming it. Running out
            /// of text is a format error.
            /// </summary>
            private char next()
            {
                skipSpace();
                if (position >= _text.Length)
                    throw new FormatException("unexpected end of text");
                return _text[position];
            }

            /// <summary>
            /// Consumes the expected character after any whitespace, or throws with the position.
            /// </summary>
            private void expect(char c)
            {
                if (next() != c)
                    throw new FormatException("'" + c + "' expected at " + position);
                position++;
            }

            public object readValue()
            {
                // Anything that does not start an object, array, string or literal is tried as a
                // number, and a stray character is reported there as a bad value.
                var c = next();
                switch (c)
                {
                    case '{': return readObject();
                    case '[': return readArray();
                    case '"': return readString();
                    case 't': return readWord("true", true);
                    case 'f': return readWord("false", false);
                    case 'n': return readWord("null", null);
                    default: return readNumber();
                }
            }

            private object readWord(string word, object value)
            {
                // The whole word must match from the current position, so a t that is not followed
                // by rue fails.
                if (string.CompareOrdinal(_text, position, word, 0, word.Length) != 0)
                    throw new FormatException("unknown word at " + position);
                position += word.Length;
                return value;
            }

            private Dictionary<string, object> readObject()
            {
                var result = new Dictionary<string, object>();
                expect('{');
                if (next() == '}')
                {
                    position++;
                    return result;
                }
                while (true)
                {
                    if (next() != '"')
                        throw new FormatException("key expected at " + position);
                    var key = readString();
                    expect(':');
                    // A repeated key keeps its last value.
                    result[key] = readValue();
                    // After a comma the loop requires another key, so a trailing comma as in
                    // {"a":1,} is rejected.
                    if (next() == ',')
                    {
                        position++;
                        continue;
                    }
                    expect('}');
                    return result;
                }
            }

            private List<object> readArray()
            {
                var result = new List<object>();
                expect('[');
                if (next() == ']')
                {
                    position++;
                    return result;
                }
                while (true)
                {
                    // A trailing comma sends readValue onto the closing bracket, and it fails
                    // there as a bad value.
                    result.Add(readValue());
                    if (next() == ',')
                    {
                        position++;
                        continue;
                    }
                    expect(']');
                    return result;
                }
            }

            private string readString()
            {
                expect('"');
                var builder = new StringBuilder();
                while (true)
                {
                    if (position >= _text.Length)
                        throw new FormatException("unterminated string");
                    var c = _text[position++];
                    if (c == '"')
                        return builder.ToString();
                    // Unescaped characters, including raw control characters, are copied as is.
                    if (c != '\\')
                    {
                        builder.Append(c);
                        continue;
                    }
                    if (position >= _text.Length)
                        throw new FormatException("unterminated string");
                    c = _text[position++];
                    switch (c)
                    {
                        case 'n': builder.Append('\n'); break;
                        case 'r': builder.Append('\r'); break;
                        case 't': builder.Append('\t'); break;
                        case 'b': builder.Append('\b'); break;
                        case 'f': builder.Append('\f'); break;
                        case 'u':
                            // Four hex digits must follow the u, and they are read as one UTF-16
                            // code unit.
                            if (position + 4 > _text.Length)
                                throw new FormatException("bad escape at " + position);
                            builder.Append((char)int.Parse(_text.Substring(position, 4), NumberStyles.HexNumber));
                            position += 4;
                            break;
                        // Any other escaped character is kept literally, which covers the escaped
                        // quote, backslash and slash.
                        default: builder.Append(c); break;
                    }
                }
            }

            private object readNumber()
            {
                var start = position;
                var whole = true;
                // The scan only collects candidate characters and the parse below decides whether
                // they are valid, so a malformed run such as 1-2 fails there.
                while (position < _text.Length && "+-0123456789.eE".IndexOf(_text[position]) >= 0)
                {
                    if (".eE".IndexOf(_text[position]) >= 0)
                        whole = false;
                    position++;
                }
                var text = _text.Substring(start, position - start);
                int i;
                long l;
                double d;
                // Whole numbers become int when they fit, otherwise long, otherwise double. So 12
                // gives int, 3000000000 gives long, and 1e3 or 2.5 gives double.
                if (whole && int.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out i))
                    return i;
                if (whole && long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l))
                    return l;
                // An empty run, which comes from a character that no value can start with, fails
                // here.
                if (text.Length > 0 && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    return d;
                throw new FormatException("bad value at " + start);
            }
        }
    }
}
