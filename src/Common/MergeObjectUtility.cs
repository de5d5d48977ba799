/*
 * Converts parsed JSON values into typed objects. convert picks a path by the target type: it
 * builds lists and arrays through MergeObject.mergeList and objects through
 * MergeObject.mergeObject. Those call convert again for every nested value, so the two classes
 * recurse into each other until only scalars are left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Common
{
    /// <summary>
    /// Maps parsed JSON values (dictionaries, lists, numbers, strings) onto typed objects: public
    /// fields and properties by name, nested objects, dictionaries, lists and arrays, enums from
    /// names or numbers, and numbers of any kind. A class marked [CustomParser] is built by its
    /// parser.
    /// </summary>
    public static class MergeObjectUtility
    {
        public static T asObject<T>(this Dictionary<string, object> source)
        {
            // A null source gives default(T) without going through convert.
            return source == null ? default(T) : (T)asObject(source, typeof(T));
        }

        public static object asObject(object source, Type type)
        {
            return convert(source, type);
        }

        public static IList asList(List<object> source, Type itemType)
        {
            if (source == null)
                return null;
            // A new List of the item type is filled with Set, which clears it and converts each
            // item.
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
            MergeObject.mergeList(list, source, MergeObject.MergeCommand.Set);
            return list;
        }

        /// <summary>
        /// Merges the dictionary into target and gives target back.
        /// </summary>
        public static T mergeTo<T>(this Dictionary<string, object> source, T target)
        {
            MergeObject.mergeObject(target, source, MergeObject.MergeCommand.Merge);
            return target;
        }

        internal static object convert(object value, Type type)
        {
            // Null becomes the zero value for non-nullable value types (0 for int) and null for
            // everything else.
            if (value == null)
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            // Untyped targets keep scalars as they are. Dictionaries are copied into a new
            // Dictionary<string, object> with their key prefixes applied and stripped, and lists
            // are copied into List<object>.
            if (type == typeof(object))
            {
                var dictionary = value as Dictionary<string, object>;
                var list = value as List<object>;
                if (dictionary != null)
                    return convert(dictionary, typeof(Dictionary<string, object>));
                return list != null ? asList(list, typeof(object)) : value;
            }
            type = Nullable.GetUnderlyingType(type) ?? type;

            var parser = type.GetCustomAttribute<CustomParserAttribute>(false);
            // A new parser instance receives the raw value on every conversion.
            if (parser != null)
                return ((ICustomParser)Activator.CreateInstance(parser.parserType)).parse(value);

            if (type.IsEnum)
            {
                if (value is string)
                {
                    object result;
                    // Names match case-insensitively and an unknown name gives the enum's zero
                    // value; numbers map through their integer value.
                    return Enum.TryParse(type, (string)value, true, out result) ? result : Activator.CreateInstance(type);
                }
                return Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            if (type == typeof(string))
                return value as string ?? Convert.ToString(value, CultureInfo.InvariantCulture);
            // Strings are true only as "1" or "true" in any case, so "yes" is false; numbers are
            // true when they are non-zero.
            if (type == typeof(bool) && !(value is bool))
                return value is string ? (string)value == "1" || string.Equals((string)value, "true", StringComparison.OrdinalIgnoreCase) : Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0;
            // Uses invariant-culture ChangeType, so a long 3 becomes an int 3. An out-of-range
            // number or a non-numeric string throws.
            if (type.IsPrimitive || type == typeof(decimal))
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);

            var source = value as List<object>;
            // Arrays and lists are built only from a JSON list; any other value gives null.
            if (type.IsArray)
            {
                var items = asList(source, type.GetElementType());
                if (items == null)
                    return null;
                var array = Array.CreateInstance(type.GetElementType(), items.Count);
                items.CopyTo(array, 0);
                return array;
            }
            if (typeof(IList).IsAssignableFrom(type))
            {
                if (source == null)
                    return null;
                var list = (IList)Activator.CreateInstance(type);
                MergeObject.mergeList(list, source, MergeObject.MergeCommand.Set);
                return list;
            }

            var fields = value as Dictionary<string, object>;
            // A value that is not a dictionary is kept only if it already has the target type.
            if (fields == null)
                return type.IsInstanceOfType(value) ? value : null;
            // The true flag allows non-public parameterless constructors; members the diff does
            // not name keep their constructor defaults.
            var target = Activator.CreateInstance(type, true);
            MergeObject.mergeObject(target, fields, MergeObject.MergeCommand.Merge);
            return target;
        }
    }

    /// <summary>
    /// Builds objects of the marked class from parsed JSON values.
    /// </summary>
    public interface ICustomParser
    {
        object parse(object source);
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class CustomParserAttribute : Attribute
    {
        public Type parserType { get; private set; }

        public CustomParserAttribute(Type parserType)
        {
            this.parserType = parserType;
        }
    }

    /// <summary>
    /// An object that notes when the field named triggerFieldName last came from the server.
    /// </summary>
    public interface IUpdateTimeHolder
    {
        DateTime updatedOnClient { get; set; }
        string triggerFieldName { get; }
    }
}
