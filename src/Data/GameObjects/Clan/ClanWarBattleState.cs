/*
 * Stages of a clan war battle, from search to end.
 */
namespace Data.GameObjects.Clan
{
    public enum ClanWarBattleState
    {
        search,
        found,
        battle,
        prepared,
        end
    }
}
