/*
 * Converts quest action data objects to and from the loosely typed values stored in quest files,
 * using reflection over their public fields. getActionDataFields orders each type's fields by
 * ActionFieldAttribute.fieldOrderId and caches that list. parse and serialize both walk the same
 * list, so a value's position in the file list matches a field's slot. A type with exactly one
 * field is stored as that field's bare value instead of a one-item list. parseField also coerces
 * enums, floats and lists, which serializeField leaves unchanged. NodeActionExtensions supplies
 * the ActionFieldDependencyAttribute check that serialize uses to leave fields out.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Reflection;
using Common;


namespace Game.Quest
{
    public class ActionsDataConvertHelper
    {
        const string LogTag = "ActionsDataConvertHelper";

        ILog _log;
        /// <summary>
        /// Ordered field lists keyed by the runtime type of the action data; filled on first
        /// request and never cleared, so the reflection and numbering checks run once per type.
        /// </summary>
        Dictionary<Type, List<FieldInfo>> fieldsCache = new Dictionary<Type, List<FieldInfo>>();

        public ActionsDataConvertHelper()
        {
            _log = TheGame.ioc.getClass<ILog>();
        }

        /// <summary>
        /// Fills the fields of actionData from fileData, one file value per ordered field;
        /// questFileName is used only in the mismatch log.
        /// </summary>
        public void parse(object actionData, object fileData, string questFileName)
        {
            bool fromCache;
            List<FieldInfo> fields = getActionDataFields(actionData, out fromCache);

            // A one-field type stores the bare value, not a list, matching what serialize writes
            // for it.
            if (fields.Count == 1)
            {
                parseField(actionData, fields[0], fileData);
                return;
            }
            List<object> data = new List<object>();
            // A non-list value is treated as a single-item list.
            if (fileData.GetType().isGenericList())
            {
                data = (List<object>)fileData;
            }
            else
            {
                data.Add(fileData);
            }

            int loopCount;
            int dataCount = data.Count;
            int fieldCount = fields.Count;
            if (dataCount != fieldCount)
            {
                // Logged only when this call built the field list, so each type reports at most
                // once per helper instance.
                if (!fromCache)
                {
                    _log.LogErrorFormat(LogTag, "number of quest data parameters for '{0}' in file '{1}' and action class mismatch! Need reexport!",
                        actionData.GetType().Name, questFileName);
                }
                // On a mismatch the loop follows the field count and the check below skips missing
                // values. Example: 3 fields and 2 values fill fields 0 and 1; 3 fields and 4
                // values ignore the fourth value.
                loopCount = fieldCount;
            }
            else
            {
                loopCount = dataCount;
            }

            for (int i = 0; i < loopCount; i++)
            {
                FieldInfo field = fields[i];
                // Null slots left by gaps in the numbering are skipped.
                if (field != null && i < data.Count)
                {
                    parseField(actionData, field, data[i]);
                }
            }
        }

        /// <summary>
        /// Returns the bare converted value for a one-field type, otherwise a list of converted
        /// field values in field order.
        /// </summary>
        public object serialize(object actionData)
        {
            List<FieldInfo> fields = getActionDataFields(actionData);
            if (fields.Count == 1)
            {
                // The dependency check below is not applied on this path.
                return serializeField(fields[0].GetValue(actionData));
            }

            List<object> fieldsData = new List<object>();
            for (int i = 0; i < fields.Count; i++)
            {
                FieldInfo field = fields[i];
                if (field == null)
                {
                    throw new NullReferenceException(string.Format("action '{0}' has wrong ActionFieldAttribute numeration. Need fix!", actionData.GetType().Name));
                }
                // Skipped fields are left out, not padded, so later values shift left; parse keeps
                // the positions right only when skipped fields come after all written ones.
                if (!actionData.fieldUsable(fields, field))
                {
                    _log.LogFormat(LogTag, "skipping field '{0}' cause ActionFieldDependencyAttribute not met", field.Name);
                    continue;
                }
                fieldsData.Add(serializeField(field.GetValue(actionData)));
            }

            return fieldsData;
        }

        List<FieldInfo> getActionDataFields(object actionData)
        {
            bool fromCache;
            return getActionDataFields(actionData, out fromCache);
        }

        /// <summary>
        /// Returns the cached ordered list for the type, or builds it by putting each public field
        /// in the slot given by its ActionFieldAttribute.fieldOrderId.
        /// </summary>
        List<FieldInfo> getActionDataFields(object actionData, out bool fromCache)
        {
            Type actionDataType = actionData.GetType();
            fromCache = false;
            if (fieldsCache.ContainsKey(actionDataType))
            {
                fromCache = true;
                return fieldsCache[actionDataType];
            }

            // GetFields returns public fields only, in no guaranteed order.
            FieldInfo[] fields = actionDataType.GetFields();
            List<FieldInfo> fieldsOrdered = new List<FieldInfo>();
            for (int i = 0; i < fields.Length; i++)
            {
                FieldInfo field = fields[i];
                // A field without the attribute is appended at the current end, so its slot
                // depends on the fields placed before it.
                int targetIndex = fieldsOrdered.Count;
                if (field.containsAttribute<ActionFieldAttribute>())
                {
                    var af = field.GetCustomAttributes(typeof(ActionFieldAttribute), false);
                    ActionFieldAttribute actionField = af[0] as ActionFieldAttribute;
                    targetIndex = actionField.fieldOrderId;
                }
                insertAtIndexReplace(field, targetIndex, fieldsOrdered);
            }

            // Null slots mean a fieldOrderId was skipped; the list is still cached, and serialize
            // later throws when it reaches such a slot.
            if (fieldsOrdered.has(field => field == null))
            {
                _log.LogErrorFormat(LogTag, "action '{0}' has wrong ActionFieldAttribute numeration. Need fix and reexport!", actionDataType.Name);
            }

            fieldsCache.Add(actionDataType, fieldsOrdered);

            return fieldsOrdered;
        }

        /// <summary>
        /// Places target at targetIndex, padding with nulls as needed. Example: with 1 entry and
        /// targetIndex 3, complet is 2, so three nulls bring the list to 4 entries and slot 3 is
        /// set. With targetIndex below the count nothing is added.
        /// </summary>
        void insertAtIndexReplace(FieldInfo target, int targetIndex, List<FieldInfo> fields)
        {
            int complet = targetIndex - fields.Count;
            for (int i = 0; i <= complet; i++)
            {
                fields.Add(null);
            }
            FieldInfo current = fields[targetIndex];
            // On a duplicate fieldOrderId the later field replaces the earlier one after the error
            // is logged.
            if (current != null)
            {
                _log.LogErrorFormat(LogTag, "action field '{0}' and '{1}' have identical fieldOrderId! Need fix!",
                    current.Name, target.Name);
            }
            fields[targetIndex] = target;
        }

        /// <summary>
        /// Bools, loot lists and Position2D are stored in the file form produced by serializeField;
        /// every type not listed here is assigned as is.
        /// </summary>
        void parseField(object currentData, FieldInfo field, object setData)
        {
            if (field.FieldType == typeof(bool))
            {
                field.SetValue(currentData, parseAsBool(setData));
            }
            else if (field.FieldType.BaseType == typeof(Enum))
            {
                // Enum types are recognised by their BaseType being Enum.
                field.SetValue(currentData, parseAsEnum(setData, field.FieldType));
            }
            else if (field.FieldType == typeof(float))
            {
                field.SetValue(currentData, parseFloat(setData));
            }
            else if (field.FieldType == typeof(List<GraphEditor.Loot>))
            {
                field.SetValue(currentData, parseAsLoot(setData));
            }
            else if (field.FieldType == typeof(List<string>))
            {
                // Elements that are not strings become null.
                field.SetValue(currentData, (setData as List<object>).ConvertAll<string>((obj) => obj as string));
            }
            else if (field.FieldType.isGenericList())
            {
                // Any other list goes through MergeObjectUtility.asList with the field's element
                // type.
                field.SetValue(currentData, MergeObjectUtility.asList(setData as List<object>, field.FieldType.listUnderlyingType()));
            }
            else if (field.FieldType == typeof(Data.Position2D))
            {
                field.SetValue(currentData, parsePosition2D(setData));
            }
            else
            {
                // Ints, strings and other types are stored unconverted, so the file value must
                // already fit the field type.
                field.SetValue(currentData, setData);
            }
        }

        bool parseAsBool(object data)
        {
            // The value must be a boxed int; 1 gives true and any other int false, the inverse of
            // serializeAsBool.
            return (int)data == 1 ? true : false;
        }

        object parseAsEnum(object data, Type enumType)
        {
            // Works from the value's text, so either an enum member name or its numeric value
            // parses.
            return Enum.Parse(enumType, data.ToString());
        }

        float parseFloat(object data)
        {
            // Accepts any boxed number or numeric string.
            return Convert.ToSingle(data);
        }

        /// <summary>
        /// Reads the form that serializeAsLoot writes: a string after the item name is the
        /// inventory name, and a value after the count is the chance.
        /// </summary>
        List<GraphEditor.Loot> parseAsLoot(object data)
        {
            // Example: ["sword", "bag", 2, 0.5] gives itemName sword, inventoryName bag, count 2
            // and chance 0.5, while ["sword", 2] leaves inventoryName and chance at Loot's
            // defaults.
            return (data as List<object>).ConvertAll((obj) =>
            {
                List<object> lootData = obj as List<object>;
                GraphEditor.Loot loot = new GraphEditor.Loot();
                loot.itemName = lootData[0] as string;
                int index = 1;
                if (lootData[index] is string)
                {
                    loot.inventoryName = lootData[index++] as string;
                }
                loot.count = Convert.ToInt32(lootData[index++]);
                if (index < lootData.Count)
                {
                    loot.chance = parseFloat(lootData[index]);
                }
                return loot;
            });
        }

        Data.Position2D parsePosition2D(object data)
        {
            Data.Position2D res = new Data.Position2D();

            // Expects the "x;y" text written by serializeAsPosition2D; with fewer than two parts
            // the result keeps its default coordinates.
            string[] pos = (data as string).Split(';');
            if (pos.Length >= 2)
            {
                // A part that fails to parse sets that coordinate to 0; parsing here and
                // formatting in serializeAsPosition2D both use the current culture.
                float.TryParse(pos[0], out res.x);
                float.TryParse(pos[1], out res.y);
            }

            return res;
        }

        /// <summary>
        /// Only bools, loot lists and Position2D are converted; enums, floats, strings and other
        /// lists pass through unchanged.
        /// </summary>
        object serializeField(object data)
        {
            if (data is bool)
            {
                return serializeAsBool((bool)data);
            }
            else if (data is List<GraphEditor.Loot>)
            {
                return serializeAsLoot(data);
            }
            else if (data is Data.Position2D)
            {
                return serializeAsPosition2D(data as Data.Position2D);
            }

            return data;
        }

        object serializeAsBool(bool data)
        {
            return data ? 1 : 0;
        }

        object serializeAsLoot(object data)
        {
            List<GraphEditor.Loot> loots = data as List<GraphEditor.Loot>;
            List<List<object>> lootData = new List<List<object>>();
            foreach (GraphEditor.Loot loot in loots)
            {
                List<object> o = new List<object>();
                o.Add(loot.itemName);
                // Optional parts are left out entirely, which parseAsLoot detects by element type
                // and by list length.
                if (!string.IsNullOrEmpty(loot.inventoryName))
                {
                    o.Add(loot.inventoryName);
                }
                o.Add(loot.count);
                // A chance of 1 or more is not written.
                if (loot.chance < 1f)
                {
                    o.Add(loot.chance);
                }

                lootData.Add(o);
            }

            return lootData;
        }

        object serializeAsPosition2D(Data.Position2D data)
        {
            return string.Format("{0};{1}", data.x, data.y);
        }

    }

    public static class NodeActionExtensions
    {
        /// <summary>
        /// True when every ActionFieldDependencyAttribute on field names a field in fields whose
        /// current value equals the attribute's allowedValue; a field with no such attribute is
        /// always usable.
        /// </summary>
        public static bool fieldUsable(this object action, IEnumerable<FieldInfo> fields, FieldInfo field) 
        {
            var depends = field.GetCustomAttributes(typeof(ActionFieldDependencyAttribute), true);

            foreach (ActionFieldDependencyAttribute att in depends)
            {
                object v = action.valueByName(fields, att.fieldName);
                // object.Equals on boxed values needs the same type and value, so an enum field
                // must be compared with a value of that same enum type.
                if (!object.Equals(v, att.allowedValue))
                {
                    return false;
                }
            }
            return true;
        }

        public static object valueByName(this object action, IEnumerable<FieldInfo> fields, string name)
        {
            foreach (FieldInfo f in fields)
            {
                if (f.Name == name)
                {
                    return f.GetValue(action);
                }
            }

            // An unknown name yields null, which fails any dependency whose allowed value is not
            // null.
            return null;
        }
    }
}
