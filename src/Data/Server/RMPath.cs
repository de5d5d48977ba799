/*
 * String constants that name dotted data paths, plus a helper that roots a path under user.
 */
using System;

namespace Data.Server
{
    public static class RMPath
    {
        public const string Wealth = "wealth";
        public const string Premium = "wealth.premium";
        public const string Gold = "wealth.gold";
        public const string BattlePoints = "wealth.battle_points";
        public const string AutoBattlePoints = "wealth.autobattle_points";
        public const string ClanPoints = "wealth.clan_points";
        public const string TechPoints = "wealth.tech_points";
        public const string VipPoints = "wealth.vip_points";
        public const string InventoryByType = "inventory.by_type";
        public const string Experience = "exp";
        public const string Tournaments = "tournaments";
        public const string PvpRating = "pvp.rating";
        public const string QuestCurrent = "quests.current";
        /// <summary>
        /// The leading + and the -current segment are part of the path text and pass through
        /// addUserAlias unchanged.
        /// </summary>
        public const string QuestCompleted = "+quests.completed";
        public const string QuestRemovedFromCurrent = "quests.-current";
        public const string VIPStatus = "vip_status";

        /// <summary>
        /// Prepends "user." with no checks: Gold gives "user.wealth.gold", and QuestCompleted gives
        /// "user.+quests.completed".
        /// </summary>
        public static string addUserAlias(String path)
        {
            return "user." + path;
        }
    }
}
