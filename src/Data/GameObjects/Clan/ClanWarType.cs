/*
 * Clan war kinds; ship is the only member.
 */
namespace Data.GameObjects.Clan
{
    public enum ClanWarType
    {
        ship,
    }
}
