using System;
using System.Collections.Generic;

namespace Game.Quest
{
    /// <summary>
    /// The quest templates of the dictionaries, by quest id.
    /// </summary>
    public interface IQuestLibrary : ISimpleLibrary<QuestTemplate>
    {
        bool containQuest(string questId);
        /// <summary>
        /// Null for an unknown id.
        /// </summary>
        QuestTemplate getQuest(string questId);
        List<QuestTemplate> getQuests(Predicate<QuestTemplate> predicate);
    }
}
