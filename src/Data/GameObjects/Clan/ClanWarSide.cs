/*
 * Which side a clan is on in a war.
 */
namespace Data.GameObjects.Clan
{
    public enum ClanWarSide
    {
        attackers,
        defenders
    }
}
