/*
 * Applies server diffs to live objects through reflection. mergeObject and mergeDictionary walk
 * the diff's keys and turn each into a Slot, which is either a dictionary entry or a public field
 * or property. The command comes from the key's prefix, or else from the caller. apply then either
 * recurses, appends to a list, removes, or replaces. Replacement values and list items go through
 * MergeObjectUtility.convert, which calls back into mergeObject and mergeList to build new nested
 * values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Common
{
    /// <summary>
    /// Applies state diffs. A key may carry a command prefix: "+name" adds (entries into a
    /// dictionary or object, items to a list, a new value otherwise), "-name" removes (the keys or
    /// items named by the value from a dictionary or list, otherwise the field itself). A key
    /// without a prefix takes the command of the call: Merge goes into dictionaries and objects
    /// that are already there and replaces other values, Set replaces.
    /// </summary>
    public static class MergeObject
    {
        public enum MergeCommand
        {
            Set,
            Merge,
            Add,
            Remove
        }

        /// <summary>
        /// A null or empty key, and any key without a prefix, gives Merge, which commandOf then
        /// swaps for the caller's command.
        /// </summary>
        public static MergeCommand getMergeCommand(string key)
        {
            if (!string.IsNullOrEmpty(key))
            {
                if (key[0] == '+')
                    return MergeCommand.Add;
                if (key[0] == '-')
                    return MergeCommand.Remove;
            }
            return MergeCommand.Merge;
        }

        public static string getFieldName(string key)
        {
            // Strips the single prefix character, so "+items" gives "items"; unprefixed and null
            // keys come back unchanged.
            return getMergeCommand(key) == MergeCommand.Merge ? key : key.Substring(1);
        }

        public static void mergeDictionary(this IDictionary root, Dictionary<string, object> diff, MergeCommand command)
        {
            if (root == null || diff == null)
                return;
            // Entry types come from the generic arguments. Dictionary<int, Hero> turns key "+5"
            // into the int 5 and converts new values to Hero. A non-generic dictionary uses string
            // keys and object values.
            var args = root.GetType().IsGenericType ? root.GetType().GetGenericArguments() : null;
            var keyType = args != null && args.Length == 2 ? args[0] : typeof(string);
            var valueType = args != null && args.Length == 2 ? args[1] : typeof(object);
            foreach (var pair in diff)
            {
                var key = MergeObjectUtility.convert(getFieldName(pair.Key), keyType);
                apply(new DictionarySlot(root, key, valueType), commandOf(pair.Key, command), pair.Value);
            }
        }

        public static void mergeObject(this object target, Dictionary<string, object> diff, MergeCommand command = MergeCommand.Merge)
        {
            if (target == null || diff == null)
                return;
            var dictionary = target as IDictionary;
            if (dictionary != null)
            {
                mergeDictionary(dictionary, diff, command);
                return;
            }

            var type = target.GetType();
            // The update time is stamped whenever the diff names the trigger field, even when no
            // matching member exists.
            var holder = target as IUpdateTimeHolder;
            foreach (var pair in diff)
            {
                var name = getFieldName(pair.Key);
                // A public instance field wins over a property of the same name; names with no
                // writable, non-indexed member are skipped silently.
                var field = type.GetField(name, BindingFlags.Public | BindingFlags.Instance);
                var property = field == null ? type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance) : null;
                if (field != null)
                    apply(new MemberSlot(target, field, null), commandOf(pair.Key, command), pair.Value);
                else if (property != null && property.CanWrite && property.GetIndexParameters().Length == 0)
                    apply(new MemberSlot(target, null, property), commandOf(pair.Key, command), pair.Value);
                if (holder != null && name == holder.triggerFieldName)
                    holder.updatedOnClient = DateTime.UtcNow;
            }
        }

        public static void mergeList(IList target, List<object> source, MergeCommand command)
        {
            if (target == null || source == null)
                return;
            var itemType = listItemType(target.GetType());
            // Items are converted to the element type first so boxed JSON numbers compare equal: a
            // long 2 removes the int 2 from {1, 2, 3}. Only the first equal item is removed.
            if (command == MergeCommand.Remove)
            {
                foreach (var item in source)
                    target.Remove(MergeObjectUtility.convert(item, itemType));
                return;
            }
            // Set and Merge replace the contents and Add appends. With source [3, 4], {1, 2}
            // becomes {3, 4} or {1, 2, 3, 4}.
            if (command != MergeCommand.Add)
                target.Clear();
            foreach (var item in source)
                target.Add(MergeObjectUtility.convert(item, itemType));
        }

        internal static Type listItemType(Type listType)
        {
            if (listType.IsArray)
                return listType.GetElementType();
            return listType.IsGenericType ? listType.GetGenericArguments()[0] : typeof(object);
        }

        private static MergeCommand commandOf(string key, MergeCommand command)
        {
            var own = getMergeCommand(key);
            // The key's own prefix overrides the inherited command, so "-x" inside a Merge call
            // removes x.
            return own == MergeCommand.Merge ? command : own;
        }

        private static bool isContainer(object value)
        {
            // Dictionaries, class instances and structs are containers that a nested diff merges
            // into; strings, primitives, enums and lists are replaced instead.
            return value != null && !(value is string) && !value.GetType().IsPrimitive && !(value is Enum) && !(value is IList);
        }

        private static void apply(Slot slot, MergeCommand command, object value)
        {
            var existing = slot.get();
            var diff = value as Dictionary<string, object>;
            switch (command)
            {
                case MergeCommand.Merge:
                case MergeCommand.Add:
                    if (diff != null && isContainer(existing))
                    {
                        // Unprefixed keys of the nested diff merge even under Add. Writing the
                        // value back keeps changes to a struct, because reflection hands out a
                        // boxed copy.
                        mergeObject(existing, diff, MergeCommand.Merge);
                        slot.set(existing);
                        return;
                    }
                    var list = existing as IList;
                    // On a growable list, Add appends one value or every item of a list. On arrays
                    // and scalars it falls through to replacement, so "+gold": 5 simply sets gold
                    // to 5.
                    if (command == MergeCommand.Add && list != null && !list.IsFixedSize)
                    {
                        mergeList(list, value as List<object> ?? new List<object> { value }, MergeCommand.Add);
                        return;
                    }
                    break;
                case MergeCommand.Remove:
                    var dictionary = existing as IDictionary;
                    // Keys come from a nested diff's keys, a list, or a single string, with
                    // prefixes stripped: "-heroes": ["a", "b"] drops entries a and b.
                    if (dictionary != null && (diff != null || value is List<object> || value is string))
                    {
                        var keyType = dictionary.GetType().IsGenericType ? dictionary.GetType().GetGenericArguments()[0] : typeof(string);
                        IEnumerable keys = diff != null ? (IEnumerable)diff.Keys : value as List<object> ?? new List<object> { value };
                        foreach (var key in keys)
                            dictionary.Remove(MergeObjectUtility.convert(key is string ? getFieldName((string)key) : key, keyType));
                        return;
                    }
                    var items = existing as IList;
                    // A non-null value removes matching list items; any other case clears the slot
                    // itself.
                    if (items != null && !items.IsFixedSize && value != null)
                    {
                        mergeList(items, value as List<object> ?? new List<object> { value }, MergeCommand.Remove);
                        return;
                    }
                    // A dictionary slot loses its key; a member is reset to null or to its type's
                    // zero value.
                    slot.remove();
                    return;
            }
            // Set, Merge onto a non-container, and Add onto a non-list all end here and replace
            // the slot with the converted value.
            slot.set(MergeObjectUtility.convert(value, slot.type));
        }

        private abstract class Slot
        {
            public Type type;
            public abstract object get();
            public abstract void set(object value);
            public abstract void remove();
        }

        private class DictionarySlot : Slot
        {
            private readonly IDictionary _dictionary;
            private readonly object _key;

            public DictionarySlot(IDictionary dictionary, object key, Type valueType)
            {
                _dictionary = dictionary;
                _key = key;
                type = valueType;
            }

            /// <summary>
            /// A missing key reads as null, so a merge into it builds a fresh value instead of
            /// failing.
            /// </summary>
            public override object get() { return _dictionary.Contains(_key) ? _dictionary[_key] : null; }
            public override void set(object value) { _dictionary[_key] = value; }
            public override void remove() { _dictionary.Remove(_key); }
        }

        private class MemberSlot : Slot
        {
            private readonly object _target;
            private readonly FieldInfo _field;
            private readonly PropertyInfo _property;

            public MemberSlot(object target, FieldInfo field, PropertyInfo property)
            {
                _target = target;
                _field = field;
                _property = property;
                type = field != null ? field.FieldType : property.PropertyType;
            }

            public override object get()
            {
                if (_field != null)
                    return _field.GetValue(_target);
                // A write-only property reads as null, so a nested diff replaces it instead of
                // merging into it.
                return _property.CanRead ? _property.GetValue(_target, null) : null;
            }

            public override void set(object value)
            {
                if (_field != null)
                    _field.SetValue(_target, value);
                else
                    _property.SetValue(_target, value, null);
            }

            public override void remove() { set(MergeObjectUtility.convert(null, type)); }
        }
    }
}
