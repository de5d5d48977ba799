/*
 * Loads quest templates and rewrites them once after loading. Each template gets its id from its
 * dictionary key. Every action in each node's init and exit lists has its raw data replaced by a
 * typed data object: the factory picks the type from the action's data name, and the convert
 * helper fills it from the raw value. Later lookups read the loaded dictionary directly or through
 * itemById.
 */
using System;
using System.Collections.Generic;
using Data.GameObjects;
using Platform.Storage;

namespace Game.Quest
{
    /// <summary>
    /// Reads quests.json; each node action's data is read from its positional file form into the
    /// data class its name marks.
    /// </summary>
    public class QuestLibrary : SimpleLibrary<QuestTemplate>, IQuestLibrary
    {
        private const string TemplatesFilePath = "quests.json";

        public QuestLibrary(ILog log, ISimpleDiskStorage simpleStorage) : base(log, simpleStorage, TemplatesFilePath)
        {
        }

        public bool containQuest(string questId)
        {
            // An empty or null id returns false before the dictionary is touched, because
            // ContainsKey throws on a null key.
            return !string.IsNullOrEmpty(questId) && _templates.ContainsKey(questId);
        }

        public QuestTemplate getQuest(string questId)
        {
            return itemById(questId);
        }

        public List<QuestTemplate> getQuests(Predicate<QuestTemplate> predicate)
        {
            var result = new List<QuestTemplate>();
            // Scans every template in the dictionary's enumeration order. An empty list means
            // nothing matched.
            foreach (var template in _templates.Values)
            {
                if (predicate(template))
                {
                    result.Add(template);
                }
            }
            return result;
        }

        protected override Dictionary<string, QuestTemplate> loadLibrary()
        {
            var templates = base.loadLibrary();
            // A failed base load passes null straight through, without any post-processing.
            if (templates == null)
            {
                return null;
            }
            var dataFactory = new QuestActionsDataFactory();
            var convertHelper = new ActionsDataConvertHelper();
            foreach (var pair in templates)
            {
                // The id comes from the key and overwrites any id field read from the file.
                pair.Value.id = pair.Key;
                foreach (var phase in pair.Value.nodes.Values)
                {
                    readActions(pair.Key, phase.init, dataFactory, convertHelper);
                    readActions(pair.Key, phase.exit, dataFactory, convertHelper);
                }
            }
            return templates;
        }

        private void readActions(string questId, Dictionary<string, List<GOQuestActionData>> actions,
            QuestActionsDataFactory dataFactory, ActionsDataConvertHelper convertHelper)
        {
            if (actions == null)
            {
                return;
            }
            foreach (var list in actions.Values)
            {
                foreach (var action in list)
                {
                    BaseActionData data = dataFactory.create(action.actionDataName);
                    if (data == null)
                    {
                        _log.LogErrorFormat(LogTag, "quest '{0}': unknown action data '{1}'", questId, action.actionDataName);
                        // An unknown data name is logged, and that action keeps its raw data
                        // unchanged.
                        continue;
                    }
                    if (action.actionData != null)
                    {
                        // When the raw data is null, the new object keeps the values the factory
                        // gave it.
                        convertHelper.parse(data, action.actionData, questId);
                    }
                    // The typed object replaces the raw data in place, so each loaded action is
                    // converted once.
                    action.actionData = data;
                }
            }
        }
    }
}
