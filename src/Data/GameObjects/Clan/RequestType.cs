/*
 * Clan request kinds with fixed values 0 and 1.
 */
namespace Data.GameObjects.Clan
{
    public enum RequestType
    {
        clan_hero_exp = 0,
        clan_join = 1
    }
}
