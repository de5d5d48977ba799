namespace Game.Quest
{
    public static class CountersHelper
    {
        /// <summary>
        /// Counters of the player state ("counters") that quests and battles read.
        /// </summary>
        public enum CounterType
        {
            pve_battle_victory,
            pvp_building_battle_victory,
            pvp_ship_battle_victory,
            pvp_tournament_battle_victory
        }
    }

    /// <summary>
    /// Keys of the player's remote storage that quests set.
    /// </summary>
    public enum StorageKeys
    {
        currentMission
    }
}
