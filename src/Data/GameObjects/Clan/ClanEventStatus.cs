/*
 * Whether a clan event is open or on cooldown.
 */
namespace Data.GameObjects.Clan
{
    public enum ClanEventStatus
    {
        open,
        cooldown
    }
}
