using System.Collections.Generic;
using Data.GameObjects;
using Game.Mission;

namespace Game.Quest
{
    public static partial class QuestHelper
    {
        /// <summary>
        /// True when the mission's initial quest runs with a duration; countdown is the seconds left of it.
        /// </summary>
        public static bool hasPreliminaryEnd(MissionWrapper mission, out int countdown)
        {
            countdown = 0;
            if (mission == null || questDuration(mission.missionTemplate) <= 0)
            {
                return false;
            }

            countdown = questMissionRemainTime(mission.missionTemplate, TheGame.ioc.getClass<IPlayerState>().state.quests.current);
            return true;
        }

        /// <summary>
        /// Seconds left of the mission's timed initial quest: 0 once the quest is no longer current, int.MaxValue when
        /// the mission has no timed quest.
        /// </summary>
        public static int questMissionRemainTime(GOMissionTemplate mission, Dictionary<string, GOPlayerQuest> currentQuests)
        {
            var duration = questDuration(mission);
            if (duration <= 0)
            {
                return int.MaxValue;
            }

            GOPlayerQuest state;
            if (currentQuests == null || !currentQuests.TryGetValue(mission.initial_quest, out state))
            {
                return 0;
            }

            var now = TheGame.ioc.getClass<Server.IServerTime>().nowTimestamp;
            return (int)(state.start_quest + duration - now);
        }

        private static int questDuration(GOMissionTemplate mission)
        {
            if (mission == null || string.IsNullOrEmpty(mission.initial_quest))
            {
                return 0;
            }

            var quest = TheGame.ioc.getClass<IQuestLibrary>().getQuest(mission.initial_quest);
            return quest == null ? 0 : quest.duration;
        }
    }
}
