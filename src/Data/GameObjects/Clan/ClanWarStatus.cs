/*
 * Lifecycle status values for a clan war.
 */
namespace Data.GameObjects.Clan
{
    public enum ClanWarStatus
    {
        prepared,
        battle,
        finish,
        search,
        request
    }
}
