/*
 * Categories that a damage value can carry in battle.
 */
namespace Data.Battle
{
    public enum DamageType
    {
        Base,
        Mod,
        Hate,
        Crit,
        QTE,
        Modification
    }
}
