using System.Collections.Generic;

namespace Game.Stat
{
    public enum StatEventType
    {
        battle_data,
        bundle_load,
        chat_flow,
        client_performance,
        client_reconnect,
        client_ui,
        global_quest_changes,
        hero_flow,
        hero_upgrade,
        push_notification,
        shop_funnel,
        stamina_flow
    }

    /// <summary>
    /// Storage type of a field on the stat backend; it is sent as the suffix of the field name.
    /// </summary>
    public enum EventFieldType
    {
        gd,
        gd16,
        gd32,
        s,
        td,
        td16,
        pd,
        pd16,
        ui8,
        ui16,
        ui32,
        ui64
    }

    /// <summary>
    /// One event for the stat backends. Project and site stay empty until IStat.sendEvent fills
    /// them with its defaults.
    /// </summary>
    public class StatEvent
    {
        public string project;
        public string site;
        public string type;
        public List<EventField> customFields;

        public StatEvent(string type, List<EventField> customFields)
        {
            this.type = type;
            this.customFields = customFields ?? new List<EventField>();
        }

        public StatEvent(StatEventType type, List<EventField> customFields) : this(type.ToString(), customFields)
        {
        }
    }

    /// <summary>
    /// A named value. With a type the name is sent as "name/type", e.g. ("lvl", ui8) as "lvl/ui8";
    /// without one the name is sent as given.
    /// </summary>
    public class EventField
    {
        public readonly string fieldName;
        public readonly object value;

        public EventField(string name, EventFieldType? type, object value)
        {
            fieldName = type.HasValue ? name + "/" + type.Value : name;
            this.value = value;
        }

        public EventField(string fieldName, object value) : this(fieldName, null, value)
        {
        }
    }
}
