/*
 * War-related states of a clan, covering the player's own clan, unavailability, several
 * availability variants, war and strength conditions, and two protection states.
 */
namespace Data.GameObjects.Clan
{
    public enum ClanWarState
    {
        player_clan,
        not_available,
        available,
        available_in_war,
        available_in_cooldown,
        available_not_leader,
        clan_in_war,
        clan_is_weak,
        clan_is_stronger,
        protected_defend,
        protected_born,
    }
}
