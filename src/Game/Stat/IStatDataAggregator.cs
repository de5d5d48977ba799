using System;
using System.Collections.Generic;

namespace Game.Stat
{
    /// <summary>
    /// Keeps field getters by group; their values are read when an event asks for the group.
    /// </summary>
    public interface IStatDataAggregator
    {
        void registerFieldValue(StatFieldsName.FieldGroups group, string name, EventFieldType type, Func<object> getter);
        void registerFieldValue(StatFieldsName.FieldGroups group, string fieldName, Func<object> getter);
        void registerFieldValue(StatFieldsName.FieldGroups group, string fieldName, object value);
        void removeGroup(StatFieldsName.FieldGroups group);
        List<EventField> getFields(StatFieldsName.FieldGroups group);
        void Shutdown();
    }
}
