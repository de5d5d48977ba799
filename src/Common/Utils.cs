/*
 * Independent static helpers and extension methods: MD5 and UTF-8 or Base64 encoding, Unix time
 * conversion, enum parsing and flag tests, numeric truncation, rounding and currency steps, and
 * collection helpers that mostly treat a null collection as empty. It also includes LinkedList
 * stack operations, a JSON pretty-printer and two UI helpers built on Unity Text and the game's
 * GUI manager. A few helpers build on each other: the string MD5 hashes UTF-8 bytes, percent
 * conversions reuse the round and floor helpers, and FormatJson uses ForEach with INDENT_STRING.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using GameGUI;
using UnityEngine;

using UnityEngine.UI;
namespace Common
{
	public static class Utils
	{
		public static string MD5(string strToEncrypt)
		{
		    return MD5(stringToByteArray(strToEncrypt));
		}

		/// <summary>
		/// Each byte becomes lowercase hex padded to two digits, so 16 hash bytes always give 32
		/// characters.
		/// </summary>
		public static string MD5(byte[] bytes)
		{
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] res = md5.ComputeHash(bytes);
            string encryptdata = string.Empty;
            for (int i = 0; i < res.Length; i++)
                encryptdata += Convert.ToString(res[i], 16).PadLeft(2, '0');
            return encryptdata.PadLeft(32, '0');
		}

		public static bool isListType(Type sourceType)
		{
			return sourceType.IsGenericType && sourceType.GetGenericTypeDefinition() == typeof(List<>);
		}

		public static bool isDictionaryType(Type sourceType)
		{
			return sourceType.IsGenericType && sourceType.GetGenericTypeDefinition() == typeof(Dictionary<,>);
		}

		public static bool isValueType(Type sourceType)
		{
			return sourceType.IsValueType || sourceType == typeof(string);
		}

		public static T[] subArray<T>(this T[] data, int index)
		{
			return subArray(data, index, data.Length - index);
		}

		/// <summary>
		/// Array.Copy throws when index plus length runs past the source. The one-argument overload
		/// copies from index to the end.
		/// </summary>
		public static T[] subArray<T>(this T[] data, int index, int length)
		{
			T[] result = new T[length];
			Array.Copy(data, index, result, 0, length);
			return result;
		}

		/// <summary>
		/// Subtracting DateTimes ignores Kind, so callers must pass UTC values; the cast to long
		/// drops fractional seconds.
		/// </summary>
		public static readonly DateTime UnixEpochTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
		public static DateTime unixTimeStampToDateTime(this long unixTimeStamp)
		{
			return UnixEpochTime.AddSeconds(unixTimeStamp);
		}

		public static DateTime currentUTCTime()
		{
			return DateTime.UtcNow;
		}

		public static long unixTimestampUTC()
		{
			return dateTimeToUnixTimeStamp(DateTime.UtcNow);
		}

		public static long dateTimeToUnixTimeStamp(this DateTime dateTime)
		{
			return (long)(dateTime - UnixEpochTime).TotalSeconds;
		}

		/// <summary>
		/// stringValue must not be null, because ToLower runs outside the try. Enum.Parse also
		/// accepts numeric strings, including values that no member defines.
		/// </summary>
		public static bool tryParseEnum<T>(this string stringValue, out T enumValue) where T : struct, IConvertible
		{
			enumValue = default(T);
			stringValue = stringValue.ToLower();
			try
			{
				enumValue = (T)Enum.Parse(typeof(T), stringValue, true);
			}
			catch
			{
				return false;
			}
			return true;
		}

		public static bool tryParseEnum<T>(string stringValue, out int intValue) where T : struct, IConvertible
		{
			intValue = 0;
			stringValue = stringValue.ToLower();
			try
			{
				intValue = (int)Enum.Parse(typeof(T), stringValue, true);
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// True when every bit of flagToCheck is set: 5 (101) with 4 gives 4, so true. A zero flag
		/// is always true. Both enums must convert to int.
		/// </summary>
		public static bool checkFlag(this Enum flagValue, Enum flagToCheck)
		{
			int flagValueInt = (int)Convert.ChangeType(flagValue, typeof(int));
			int flagToCheckInt = (int)Convert.ChangeType(flagToCheck, typeof(int));
			return (flagValueInt & flagToCheckInt) == flagToCheckInt;
		}

		/// <summary>
		/// An enum value with no defined member formats as its number, so the two strings match and
		/// the result is false. T's underlying type must be int for the unboxing cast.
		/// </summary>
		public static bool checkValueExists<T>(int index) where T : struct, IConvertible
		{
			return ((T)(object)index).ToString() != index.ToString();
		}

		public static T[] getEnumValues<T>() where T : struct, IConvertible
		{
			return Enum.GetValues(typeof(T)) as T[];
		}

		public static bool enumValuesEqual<T>(T first, T second) where T : struct, IConvertible
		{
			return EqualityComparer<T>.Default.Equals(first, second);
		}

		/// <summary>
		/// Only the first character changes; the rest comes from the original string, so "hELLO"
		/// becomes "HELLO". An empty string throws.
		/// </summary>
		public static string firstToUpper(this string str)
		{
			return str.ToLower().Remove(1).ToUpper() + str.Substring(1);
		}

		/// <summary>
		/// A cast truncates toward zero, so -1.5 gives -1.
		/// </summary>
		public static int floorFloat(this float value)
		{
			return (int)value;
		}

		public static int floorDouble(this double value)
		{
			return (int)value;
		}

		/// <summary>
		/// Convert.ToInt32 rounds halves to even: 2.5 gives 2 and 3.5 gives 4.
		/// </summary>
		public static int roundFloat(this float value)
		{
			return Convert.ToInt32(value);
		}

		public static int roundDouble(this double value)
		{
			return Convert.ToInt32(value);
		}

		public static float roundDoubleToFloat(this double value)
		{
			return Convert.ToSingle(value);
		}

		public static int floatToPercent(this float value)
		{
			return roundFloat(value * 100);
		}

		public static int floatToPercentFloor(this float value)
		{
			return floorFloat(value * 100);
		}

		public static string floatToPercentString(this float value)
		{
			return string.Format("{0}%", floatToPercent(value));
		}

		/// <summary>
		/// Rounds up to a step that grows with the size band. For 12.3 the step is 0.5, and
		/// ceil(24.6) = 25 gives 12.5. Negative values are mirrored, so -12.3 gives -12.5.
		/// </summary>
		public static float simplifyCurrency(this float value)
		{
			if (value < 0f)
				return -1 * simplifyCurrency(Math.Abs(value));
			if (value == 0)
				return 0;
			if (value <= 10)
				return simplifyCurrency(value, .25f);
			if (value <= 20)
				return simplifyCurrency(value, .5f);
			if (value <= 50)
				return simplifyCurrency(value, 1f);
			if (value <= 100)
				return simplifyCurrency(value, 2.5f);
			if (value <= 200)
				return simplifyCurrency(value, 5f);
			if (value <= 500)
				return simplifyCurrency(value, 10f);
			if (value <= 1000)
				return simplifyCurrency(value, 25f);
			if (value <= 2000)
				return simplifyCurrency(value, 50f);
			if (value <= 5000)
				return simplifyCurrency(value, 100f);
			if (value <= 10000)
				return simplifyCurrency(value, 250f);
			if (value <= 20000)
				return simplifyCurrency(value, 500f);
			if (value <= 50000)
				return simplifyCurrency(value, 1000f);
			if (value <= 100000)
				return simplifyCurrency(value, 2500f);
			if (value <= 200000)
				return simplifyCurrency(value, 5000f);
			if (value <= 500000)
				return simplifyCurrency(value, 10000f);
			if (value <= 1000000)
				return simplifyCurrency(value, 25000f);
			return simplifyCurrency(value, 50000f);
		}

		private static float simplifyCurrency(float value, float precision)
		{
			return (float)Math.Ceiling((value / precision)) * precision;
		}

		/// <summary>
		/// An empty list gives false.
		/// </summary>
		public static bool startsWith(this string text, List<string> startsWithOneOfString)
		{
			for (int i = 0; i < startsWithOneOfString.Count; i++)
			{
				if (text.StartsWith(startsWithOneOfString[i]))
				{
					return true;
				}
			}
			return false;
		}

		public static bool InRange<T>(this T value, T from, T to) where T : IComparable<T>
		{
			return value.CompareTo(from) >= 0 && value.CompareTo(to) <= 0;
		}

		/// <summary>
		/// Equality and hash use only Key, so pairs with the same key and different values count as
		/// duplicates in Distinct or a HashSet.
		/// </summary>
		public class KeyComparer<K, V> : IEqualityComparer<KeyValuePair<K, V>> where K : class where V : class
		{
			public KeyComparer()
			{ }

			public bool Equals(KeyValuePair<K, V> x, KeyValuePair<K, V> y)
			{
				// Check whether the compared objects reference the same data. 
				if (object.ReferenceEquals(x, y)) return true;
 
				// Check whether any of the compared objects is null. 
				if (object.ReferenceEquals(x, null) || object.ReferenceEquals(y, null)) return false;
 
				// Check whether the keys are equal. 
				return EqualityComparer<K>.Default.Equals(x.Key, y.Key);
			}

			public int GetHashCode(KeyValuePair<K, V> item)
			{
				// Check whether the object is null 
				if (object.ReferenceEquals(item, null)) return 0;

				// Calculate the hash code from the key. 
				return item.Key.GetHashCode();
			}
		}

		/// <summary>
		/// Copies in 16 KB chunks from each stream's current position until Read returns 0.
		/// </summary>
		public static void copyStreamTo(this Stream input, Stream output)
		{
			byte[] buffer = new byte[16 * 1024]; // Fairly arbitrary size
			int bytesRead;
			while ((bytesRead = input.Read(buffer, 0, buffer.Length)) > 0)
			{
				output.Write(buffer, 0, bytesRead);
			}
		}

		public static string byteArrayToString(byte[] byteArray)
		{
			return Encoding.UTF8.GetString(byteArray);
		}

		public static byte[] stringToByteArray(string text)
		{
			return Encoding.UTF8.GetBytes(text);
		}

		public static string toBase64(this string text)
		{
			return Convert.ToBase64String(stringToByteArray(text));
		}

		/// <summary>
		/// A minus sign counts as a symbol, so -12 gives 3.
		/// </summary>
		public static int getNumberMagnitude(int n)
		{
			//128 -> 3 symbols
			return n.ToString().Length;
		}

	    /// <summary>
	    /// This, has, find and executeUntil treat a null collection as empty; find and executeUntil
	    /// return default(T) when nothing matches.
	    /// </summary>
	    public static void executeForAll<T>(this IEnumerable<T> collection, Action<T> action)
	    {
	        if (collection != null)
	        {
	            foreach (var item in collection)
	            {
	                action(item);
	            }
	        }
	    }

	    public static bool has<T>(this IEnumerable<T> collection, Func<T,bool> predicate)
	    {
	        if (collection != null)
	        {
	            foreach (var item in collection)
	            {
	                if (predicate(item))
	                {
	                    return true;
	                }
	            }
	        }
	        return false;
	    }

	    public static T find<T>(this IEnumerable<T> collection, Func<T,bool> predicate)
	    {
	        if (collection != null)
	        {
	            foreach (var item in collection)
	            {
	                if (predicate(item))
	                {
	                    return item;
	                }
	            }
	        }
	        return default(T);
	    }

        public static T executeUntil<T>(this IEnumerable<T> collection, Func<T, bool> predicate)
	    {
	        if (collection != null)
	        {
	            foreach (var item in collection)
	            {
	                if (predicate(item))
	                {
	                    return item;
	                }
	            }
	        }
	        return default(T);
	    }

	    /// <summary>
	    /// Returns default(T) for an empty sequence, but a null collection throws here.
	    /// </summary>
	    public static T first<T>(this IEnumerable<T> collection)
	    {
            var enumerator = collection.GetEnumerator();
            if (enumerator.MoveNext())
            {
                return enumerator.Current;
            }
            return default(T);
	    }

	    /// <summary>
	    /// Unlike the helpers above, a null collection throws here.
	    /// </summary>
	    public static IList<T> filter<T>(this IEnumerable<T> collection, Func<T,bool> filterMethod)
	    {
	        IList<T> filteredList = new List<T>();
	        foreach (T t in collection)
	        {
	            if (filterMethod(t))
	            {
	                filteredList.Add(t);
	            }
	        }

	        return filteredList;
	    }

	    /// <summary>
	    /// Aggregate throws InvalidOperationException on an empty sequence.
	    /// </summary>
	    public static String join(this IEnumerable<String> source, String separator)
	    {
	        return source.Aggregate((current, next) => current + separator + next);
	    }

        public static void AddOrReplace<TKey,TValue>(this Dictionary<TKey,TValue> dict,TKey key, TValue value)
	    {
	        if (dict.ContainsKey(key))
	        {
	            dict[key] = value;
	        }
	        else
	        {
	            dict.Add(key, value);
	        }
	    }

        public static void AddNotContains<TKey,TValue>(this Dictionary<TKey,TValue> dict,TKey key, TValue value)
	    {
	        if (!dict.ContainsKey(key))
	        {
	            dict.Add(key, value);
	        }
	    }

		/// <summary>
		/// initMethod runs whenever the field is null, so a null result means it runs again on the
		/// next call.
		/// </summary>
		public static T singleInstance<T>(ref T instance, Func<T> initMethod) where T : class
		{
			if (instance == null)
			{
				instance = initMethod();
			}
			return instance;
		}

		/// <summary>
		/// Null items appear as NULL, and null data gives an empty string.
		/// </summary>
		public static string toString<T>(this IEnumerable<T> data, Func<T, object> convert = null)
		{
			List<String> listOfStrings = new List<string>();
			if (data != null)
			{
				foreach (T item in data)
				{
					if (item == null)
					{
						listOfStrings.Add("NULL");
					}
					else
					{
						if (convert != null)
						{
							listOfStrings.Add(convert(item).ToString());
						}
						else
						{
							listOfStrings.Add(item.ToString());
						}
					}
				}
			}
			return String.Join(", ", listOfStrings.ToArray());
		}

		/// <summary>
		/// Finds the count-th occurrence from the end: for "a.b.c" with '.' and count 2, the first
		/// pass finds 3 and the second finds 1. The result is -1 when there are fewer occurrences.
		/// </summary>
		public static int lastIndexOf(this String source, Char c, int count = 1)
		{
			int res = source.LastIndexOf(c);
			while (count > 1 && res != -1)
			{
				// At index 0 there is nothing further back, so the result is -1.
				res = res > 0 ? source.LastIndexOf(c, res - 1) : -1;
				count--;
			}
			return res;
		}

		public static bool tryCast<T>(this object target, Action<T> onSuccessCast) where T : class
		{
			var castedTarget = target as T;
			if (castedTarget != null)
			{
				onSuccessCast(castedTarget);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Elements are compared with object.Equals, and sequences of different lengths are
		/// unequal.
		/// </summary>
		public static bool sequenceEqual(System.Collections.IEnumerable first, System.Collections.IEnumerable second)
		{
			if (first == second)
			{
				return true;
			}
			if ((first == null) || (second == null))
			{
				return false;
			}

			var firstIterator = first.GetEnumerator();
			var secondIterator = second.GetEnumerator();
			while (firstIterator.MoveNext())
			{
				if (!secondIterator.MoveNext())
				{
					return false;
				}
				if (!object.Equals(firstIterator.Current, secondIterator.Current))
				{
					return false;
				}
			}
			if (secondIterator.MoveNext())
			{
				return false;
			}
			return true;
		}

		public static void addNotNull<T>(this IList<T> list, T item) where T : class
		{
			if (item != null)
			{
				list.Add(item);
			}
		}

		/// <summary>
		/// Wraps at both ends: with count 5, next from 4 gives 0 and previous from 0 gives 4.
		/// current must already be in range.
		/// </summary>
		public static int loopedIndex(int current, int count, bool next)
		{
			if (count < 2)
				return current;
			int newIndex = next ? current + 1 : current - 1;
			if (newIndex < 0)
				newIndex = count - 1;
			else if (newIndex == count)
				newIndex = 0;
			return newIndex;
		}

		public static void ForEach<T>(this IEnumerable<T> enumeration, System.Action<T> action)
		{
			foreach (T item in enumeration)
			{
				action(item);
			}
		}
		
		/// <summary>
		/// Outside strings it adds a newline and indent after an opening bracket or comma, a
		/// newline before a closing bracket, and a space after a colon. Existing whitespace is
		/// kept, so compact input works best: {"a":1} becomes {, newline, two spaces, "a": 1,
		/// newline, }.
		/// </summary>
		public static string FormatJson(string str)
		{
			var indent = 0;
			var quoted = false;
			var sb = new StringBuilder();
			for (var i = 0; i < str.Length; i++)
			{
				var ch = str[i];
				switch (ch)
				{
					case '{':
					case '[':
						sb.Append(ch);
						if (!quoted)
						{
							sb.Append("\n");
							Enumerable.Range(0, ++indent).ForEach(item => sb.Append(INDENT_STRING));
						}
						break;
					case '}':
					case ']':
						if (!quoted)
						{
							sb.Append("\n");
                            Enumerable.Range(0, --indent).ForEach(item => sb.Append(INDENT_STRING));
						}
						sb.Append(ch);
						break;
					case '"':
						sb.Append(ch);
						bool escaped = false;
						var index = i;
						// Counts the backslashes right before the quote: an odd number means the
						// quote is escaped and does not toggle the string state, so \" is escaped
						// but \\" is not.
						while (index > 0 && str[--index] == '\\')
							escaped = !escaped;
						if (!escaped)
							quoted = !quoted;
						break;
					case ',':
						sb.Append(ch);
						if (!quoted)
						{
							sb.Append("\n");
							Enumerable.Range(0, indent).ForEach(item => sb.Append(INDENT_STRING));
						}
						break;
					case ':':
						sb.Append(ch);
						if (!quoted)
							sb.Append(" ");
						break;
					default:
						sb.Append(ch);
						break;
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Each key is turned into a string with ToString; a null dictionary gives null.
		/// </summary>
		public static string[] keys(this System.Collections.IDictionary dictionary)
		{
			if (dictionary == null)
				return null;

			var keys = dictionary.Keys;
			var keyStrings = new string[keys.Count];
			var index = 0;
			foreach (var key in keys)
			{
				keyStrings[index] = key.ToString();
				index++;
			}
			return ((string[]) keyStrings);
		}

		/// <summary>
		/// The end of the list is the top of the stack. Peek and Pop throw on an empty list, since
		/// LINQ Last does.
		/// </summary>
		public static T Peek<T>(this LinkedList<T> stack)
		{
			return stack.Last();
		}

		public static LinkedListNode<T> Push<T>(this LinkedList<T> stack, T element)
		{
			return stack.AddLast(element);
		}

		public static T Pop<T>(this LinkedList<T> stack)
		{
			var result = Peek(stack);
			stack.RemoveLast();
			return result;
		}

		private const string INDENT_STRING = "  ";

		/// <summary>
		/// Trimming starts only when the text is wider than the rect minus additionalCut. It then
		/// removes one character at a time until the text fits within a further 40 units, and
		/// appends "...". Setting nick.text on each pass makes preferredWidth measure the shortened
		/// text.
		/// </summary>
		public static void CutNickName(this Text nick, float additionalCut = 0f)
		{
			var spacing = 40;
			var w = nick.rectTransform.rect.width;
			var strNickName = nick.text;
			if (nick.preferredWidth > w - additionalCut)
			{				
				while (nick.preferredWidth > (w - spacing - additionalCut))
				{
				    if (strNickName.Length == 0)
				        break;

					strNickName = strNickName.Substring(0, strNickName.Length - 1);
					nick.text = strNickName;
				}

				nick.text = strNickName + "...";
			}
		}

		/// <summary>
		/// True only when window equals the GUI manager's current window; null gives false.
		/// </summary>
		public static bool checkActiveDialog(this IGUIDialog window)
		{
			if (window == null) return false;

			var wm = TheGame.ioc.getClass<IGUIManager>();
			return window == wm.currentWindow;
		}
	}
}
