/*
 * Collects named stat field producers in groups and builds the field values only when getFields is
 * called. The registration forms differ in when the value is read: the getter forms call the
 * getter at collection time, while the plain value form captures the value at registration.
 * removeGroup drops one group, and Shutdown drops all of them.
 */
using System;
using System.Collections.Generic;

namespace Game.Stat
{
    /// <summary>
    /// A field registered again under the same full name in a group replaces the earlier one.
    /// </summary>
    public class StatDataAggregator : IStatDataAggregator
    {
        private const string LogTag = "StatDataAggregator";

        private readonly ILog _log;
        /// <summary>
        /// Maps each group to its field keys and each key to a producer. Field keys are unique
        /// within a group, not across groups.
        /// </summary>
        private readonly Dictionary<StatFieldsName.FieldGroups, Dictionary<string, Func<EventField>>> _groups =
            new Dictionary<StatFieldsName.FieldGroups, Dictionary<string, Func<EventField>>>();

        public StatDataAggregator(ILog log)
        {
            _log = log;
        }

        public void registerFieldValue(StatFieldsName.FieldGroups group, string name, EventFieldType type, Func<object> getter)
        {
            // The key is the name, a slash and the type, so one name registered with two types
            // keeps two separate fields. The EventField itself carries the plain name.
            register(group, name + "/" + type, () => new EventField(name, type, getter()));
        }

        public void registerFieldValue(StatFieldsName.FieldGroups group, string fieldName, Func<object> getter)
        {
            register(group, fieldName, () => new EventField(fieldName, getter()));
        }

        public void registerFieldValue(StatFieldsName.FieldGroups group, string fieldName, object value)
        {
            // The value is captured now, so later reassignments in the caller are not seen.
            register(group, fieldName, () => new EventField(fieldName, value));
        }

        public void removeGroup(StatFieldsName.FieldGroups group)
        {
            _groups.Remove(group);
        }

        /// <summary>
        /// Reads every getter of the group now; a getter that throws is logged and left out.
        /// </summary>
        public List<EventField> getFields(StatFieldsName.FieldGroups group)
        {
            var result = new List<EventField>();
            foreach (var pair in _groups)
            {
                // All selects every group; any other value selects only that group.
                if (group != StatFieldsName.FieldGroups.All && pair.Key != group)
                    continue;
                foreach (var field in pair.Value)
                {
                    try
                    {
                        result.Add(field.Value());
                    }
                    catch (Exception e)
                    {
                        // Only the exception message is logged, and the remaining fields are still
                        // collected.
                        _log.LogErrorFormat(LogTag, "Field {0} of group {1} failed: {2}", field.Key, pair.Key, e.Message);
                    }
                }
            }
            return result;
        }

        public void Shutdown()
        {
            _groups.Clear();
        }

        private void register(StatFieldsName.FieldGroups group, string fieldName, Func<EventField> field)
        {
            Dictionary<string, Func<EventField>> fields;
            // A group's dictionary is created the first time a field is registered in it.
            if (!_groups.TryGetValue(group, out fields))
                _groups[group] = fields = new Dictionary<string, Func<EventField>>();
            fields[fieldName] = field;
        }
    }
}
