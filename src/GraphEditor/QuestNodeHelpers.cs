/*
 * Describes, for each quest requirement or goal entity name, which comparison operators the editor
 * may offer and which input fields a row uses. A shared baseFields table is merged with
 * requirement-only or goal-only extras into two dictionaries that are built on first read and
 * cached. QuestRequirements holds the values of one row and can be copied field by field.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GraphEditor
{
	public static class QuestRequirementsHelper
	{
		private static readonly List<string> ConditionsEmpty = new List<string>();
		private static readonly List<string> ConditionsAndOr = new List<string>() { "&&", "||" };
		private static readonly List<string> ConditionsEquality = new List<string>() { "=", "!=" };
		private static readonly List<string> ConditionsCompare = new List<string>()	{ "<", "<=", "=", "!=", ">=", ">" };
		/// <summary>
		/// "all" goes in front of the compare operators, giving all, &lt;, &lt;=, =, !=, &gt;=,
		/// &gt;.
		/// </summary>
		private static readonly List<string> ConditionsPvPBuildings = new List<string> { "all" }.Concat(ConditionsCompare).ToList();
		/// <summary>
		/// Holds the same entries as ConditionsAndOr followed by ConditionsCompare, written out as
		/// one list.
		/// </summary>
		private static readonly List<string> ConditionsCompareAndOr = new List<string>() { "&&", "||", "<", "<=", "=", "!=", ">=", ">" };
		private static readonly string[] ConditionAdd = new string[] { "+" };
		/// <summary>
		/// Union keeps first-seen order and drops repeats, so this list is &amp;&amp;, ||, &lt;,
		/// &lt;=, =, !=, &gt;=, &gt;, +.
		/// </summary>
		private static readonly List<string> ConditionsAll = new List<string>(ConditionsAndOr.Union(ConditionsCompare.Union(ConditionAdd)));

		/// <summary>
		/// Constructor arguments run conditions, isCount, isValue, then the optional singleValue,
		/// hasParameter and concatValueAndCount; note that isCount comes before isValue. Entries
		/// share the static condition lists, so changing one entry's list changes it for every
		/// entry that uses it.
		/// </summary>
		private static readonly Dictionary<string, EntityFields> baseFields = new Dictionary<string, EntityFields>
		{
			{ "none", new EntityFields(ConditionsEmpty, false, false) },
			{ "flag", new EntityFields(ConditionsAndOr, false, true) },
			{ "no_flag", new EntityFields(ConditionsAndOr, false, true) },
			{ "quest_complete", new EntityFields(ConditionsAndOr, false, true) },
			{ "level", new EntityFields(ConditionsCompare, true, false) },
			{ "exp", new EntityFields(ConditionsCompare, true, false) },
			{ "gold", new EntityFields(ConditionsCompare, true, false) },
            { "premium", new EntityFields(ConditionsCompare, true, false) },
			{ "episode_complete", new EntityFields(ConditionsAndOr, false, true) },
			{ "available_quest_with_tags", new EntityFields(ConditionsAndOr, false, true) },
			{ "not_available_quest_with_tags", new EntityFields(ConditionsAndOr, false, true) },
			{ "node_init_complete", new EntityFields(ConditionsEmpty, false, false) },
			{ "pvp_building_captured", new EntityFields(ConditionsPvPBuildings, true, false) },
			{ "quest_with_tag_and_status", new EntityFields(ConditionsAndOr, true, true, true) },
			{ "vip_points", new EntityFields(ConditionsCompare, true, false) },
			{ "vip_status", new EntityFields(ConditionsCompare, false, true, true) },
			{ "forever_vip_status", new EntityFields(ConditionsCompare, false, true, true) },
			{ "hero_open", new EntityFields(ConditionsAndOr, false, true) },
			{ "hero_available", new EntityFields(ConditionsAndOr, false, true) },
			{ "daily_reward", new EntityFields(ConditionsEquality, false, true, true) },
			{ "daily_reward_owned", new EntityFields(ConditionsEquality, true, false) },
			{ "hero_upgrade", new EntityFields(ConditionsEquality, true, false) },
			{ "matchmaking_rating", new EntityFields(ConditionsCompare, true, false) },
			{ "tournament_join_available", new EntityFields(ConditionsEquality, true, false) },
			{ "hero_task_complete", new EntityFields(ConditionsAndOr, false, true) },
			{ "hero_count", new EntityFields(ConditionsCompare, true, false) },
			{ "hero_faction_count", new EntityFields(ConditionsCompare, true, true, true) },
			{ "hero_rarity_count", new EntityFields(ConditionsCompare, true, true, true) },
			{ "hero_task_with_class", new EntityFields(ConditionsAndOr, true, true, false) },
			{ "tour_place", new EntityFields(ConditionsCompare, true, false) },
			{ "regdate", new EntityFields(ConditionsCompare, false, true, true) },
			{ "stash_exists", new EntityFields(ConditionsAndOr, false, true) },
			{ "stash_value", new EntityFields(ConditionsCompare, true, true, false, true, true) }
		};

        /// <summary>
        /// Layout for one entity: the allowed operators, plus flags for which value, count and
        /// parameter inputs a row has.
        /// </summary>
        public class EntityFields
        {
            public List<string> conditions = new List<string>();
            public bool isValue;
            public bool isCount;
            public bool singleValue;
            public bool hasParameter;
            public bool concatValueAndCount;

            public EntityFields()
            {

            }

            public EntityFields(List<string> conditions, bool isCount, bool isValue, bool singleValue = false, bool hasParameter = false, bool concatValueAndCount = false)
            {
                this.conditions = conditions;
                this.hasParameter = hasParameter;
                this.isCount = isCount;
                this.isValue = isValue;
                this.singleValue = singleValue;
                this.concatValueAndCount = concatValueAndCount;
            }

            /// <summary>
            /// Counts the inputs a row needs: one for a non-empty operator list, one for a
            /// parameter, plus value and count, which merge into one input when concatValueAndCount
            /// is set. stash_value gives 1 + 1 + max(1, 1) = 3, level gives 1 + 0 + (1 + 0) = 2,
            /// and none gives 0.
            /// </summary>
            public int fieldsCount
            {
                get
                {
                    int vc = isValue ? 1 : 0;
                    int nc = isCount ? 1 : 0;
                    return (conditions.Count > 0 ? 1 : 0) + (hasParameter ? 1 : 0) + (concatValueAndCount ? Math.Max(vc, nc) : vc + nc);
                }
            }
        }

		private static readonly Dictionary<string, EntityFields> _requirementsEntityFieldsOther = new Dictionary<string, EntityFields>
		{
			{ "inventory", new EntityFields(ConditionsCompareAndOr, true, true) },
			{ "counter", new EntityFields(ConditionsCompare,true, true) },
			{ "nodes", new EntityFields(ConditionsAndOr, false, true) },
            { "total_hero_weight", new EntityFields(ConditionsCompare, true, false) },
            { "global_rating", new EntityFields(ConditionsCompare, true, false) }
		};

        private static readonly Dictionary<string, EntityFields> _goalsEntityFieldsOther = new Dictionary<string, EntityFields>
		{
            { "inventory", new EntityFields(ConditionsAll, true, true) },
            { "counter", new EntityFields(ConditionsCompare.Union(ConditionAdd).ToList(), true, true) },
        };

        private static Dictionary<string, EntityFields> _requirementsEntityFields;
        public static Dictionary<string, EntityFields> requirementsEntityFields
        {
            get
            {
                // The first read builds and stores the merged table. Later reads return that same
                // instance, so changes made by callers persist.
                return initDictionary(ref _requirementsEntityFields, _requirementsEntityFieldsOther);
            }
        }

        private static Dictionary<string, EntityFields> _goalsEntityFields;
        public static Dictionary<string, EntityFields> goalsEntityFields
        {
            get
            {
                return initDictionary(ref _goalsEntityFields, _goalsEntityFieldsOther);
            }
        }

        /// <summary>
        /// Fills the backing field through ref only while it is still null, copying baseFields and
        /// then adding the extras. Add throws ArgumentException if an extra repeats a base key, so
        /// the extra tables must use names absent from baseFields.
        /// </summary>
        private static Dictionary<string, EntityFields> initDictionary(ref Dictionary<string, EntityFields> target, Dictionary<string, EntityFields> other)
        {
            if (target != null)
                return target;

            target = new Dictionary<string, EntityFields>(baseFields);
            foreach (var item in other)
            {
                target.Add(item.Key, item.Value);
            }
            return target;
        }

    }

    public class QuestRequirements
    {
        public string entity;
        public string condition;
        public string parameter;
        /// <summary>
        /// Starts empty rather than null, unlike entity, condition and parameter.
        /// </summary>
        public string value = string.Empty;
        public int count;

        public QuestRequirements()
        {

        }

        /// <summary>
        /// Copies each field; all of them are strings or an int, so the copy shares no mutable
        /// state with its source.
        /// </summary>
        public QuestRequirements(QuestRequirements requirements)
        {
            entity = requirements.entity;
            condition = requirements.condition;
            parameter = requirements.parameter;
            value = requirements.value;
            count = requirements.count;
        }
    }
}
