using System.Collections.Generic;
using Data.GameObjects;
using Game.Auxiliary;
using Game.Requirements;

namespace Game.Quest
{
    /// <summary>
    /// Tags a quest template carries.
    /// </summary>
    public enum QuestTags
    {
        autostart,
        autocomplete,
        interface_show,
        daily_reward
    }

    /// <summary>
    /// A quest from the quests dictionary: its nodes with their actions, rewards, requirements and
    /// display data. id is the dictionary key.
    /// </summary>
    public class QuestTemplate : IRequirementsObject
    {
        public string id;
        public QuestType type;
        public Dictionary<string, GOQuestPhase> nodes = new Dictionary<string, GOQuestPhase>();
        public RecompenseHelper rewards;
        public List<Requirement> reqs = new List<Requirement>();
        public List<string> tags = new List<string>();
        /// <summary>
        /// Seconds the quest lasts once started.
        /// </summary>
        public int duration;
        public string region;
        public string picture;
        public bool disabled;

        public string getQuestType()
        {
            return type.ToString();
        }

        public bool hasTag(QuestTags tag)
        {
            return tags != null && tags.Contains(tag.ToString());
        }

        /// <summary>
        /// Shown to the player: tagged interface_show and not disabled.
        /// </summary>
        public bool isVisible()
        {
            return !disabled && hasTag(QuestTags.interface_show);
        }
    }
}
