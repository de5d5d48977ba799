/*
 * Finds step data of one type across a quest's nodes by walking, for each node, its init and then
 * its exit action dictionaries, list by list, and returning the first match; the private overload
 * does the walk over one dictionary.
 */
using System;
using System.Collections.Generic;
using Data.GameObjects;

namespace Game.Quest
{
    public static partial class QuestHelper
    {
        /// <summary>
        /// The first action data of type T in the quest's nodes, init before exit, that the
        /// predicate accepts; null when there is none.
        /// </summary>
        public static T findAction<T>(QuestTemplate quest, Predicate<T> predicate) where T : BaseActionData
        {
            foreach (var phase in quest.nodes.Values)
            {
                // The ?? searches exit only when init yields nothing, so a match in a node's init
                // wins over one in its exit.
                var found = findAction(phase.init, predicate) ?? findAction(phase.exit, predicate);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private static T findAction<T>(Dictionary<string, List<GOQuestActionData>> actions, Predicate<T> predicate) where T : BaseActionData
        {
            // A node may lack init or exit actions; that counts as no match rather than an error.
            if (actions == null)
            {
                return null;
            }
            foreach (var list in actions.Values)
            {
                foreach (var action in list)
                {
                    // The as-cast gives null for data of another type, so such actions are skipped
                    // without calling the predicate.
                    var data = action.actionData as T;
                    if (data != null && predicate(data))
                    {
                        return data;
                    }
                }
            }
            return null;
        }
    }
}
