/*
 * Cooldown kinds; clan_hero_exp is the only member.
 */
namespace Data.GameObjects.Clan
{
    public enum CooldownType
    {
        clan_hero_exp
    }
}
