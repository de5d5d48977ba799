/*
 * Result codes of a clan join check with fixed values 0 to 8, where 0 is canjoin.
 */
namespace Data.GameObjects.Clan
{
    public enum JoinReason
    {
        canjoin = 0,
        onclan = 1,
        cooldown = 2,
        ratingfailed = 3,
        powerfailed = 4,
        ratingpowerfailed = 5,
        reject = 6,
        clanInWar = 7,
        requested = 8
    }
}
