/*
 * Server method name strings for requests such as level-up, goal checks, sync, mission actions,
 * encounter rewards, tournaments and quest activation, completion and cancellation.
 */
namespace Data.Server
{
    public static class RMName
    {
        public const string LevelUp = "level_up";
        public const string CheckGoals = "quest_check_goals";
        public const string Sync = "sync";
        public const string MissionAction = "mission_action";
        /// <summary>
        /// EncounterCompletion is sent as level_rewards, so the constant's name and its string
        /// differ.
        /// </summary>
        public const string EncounterCompletion = "level_rewards";
        public const string TournamentsUpdate = "tournaments_update";
        /// <summary>
        /// Tournament finish and rewards use the tour_ prefix, while TournamentsUpdate spells out
        /// tournaments.
        /// </summary>
        public const string TournamentFinish = "tour_finish";
        public const string TournamentRewards = "tour_rewards";
        public const string QuestActivate = "quest_activate";
        public const string QuestComplete = "quest_complete";
        public const string QuestCancel = "quest_cancel";
    }
}
