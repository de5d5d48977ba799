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
            var questId = mission == null ? null : mission.missionTemplate.initial_quest;
            if (string.IsNullOrEmpty(questId))
            {
                return false;
            }

            var quest = TheGame.ioc.getClass<IQuestLibrary>().getQuest(questId);
            Data.GameObjects.GOPlayerQuest state;
            if (quest == null || quest.duration <= 0
                || !TheGame.ioc.getClass<IPlayerState>().state.quests.current.TryGetValue(questId, out state))
            {
                return false;
            }

            var now = TheGame.ioc.getClass<Server.IServerTime>().nowTimestamp;
            countdown = (int)(state.start_quest + quest.duration - now);
            return true;
        }
    }
}
