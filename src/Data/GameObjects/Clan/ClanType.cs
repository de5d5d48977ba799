/*
 * Whether a clan is public or private.
 */
namespace Data.GameObjects.Clan
{
    public enum ClanType
    {
        tpublic,
        tprivate
    }
}
