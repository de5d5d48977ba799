/*
 * Public or private clan type in the server data namespace, separate from the GameObjects enum of
 * the same name.
 */
namespace Data.Server.Clan
{
    using Data.GameObjects;

    public enum ClanType
    {
        tpublic,
        tprivate
    }
}
