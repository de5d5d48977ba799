/*
 * Hero rarity tiers valued 0 to 4, with debug set apart at 101.
 */
namespace Data.GameObjects
{
    public enum GOHeroRarity
    {
        common,
        uncommon,
        rare,
        legendary,
        epic,
        debug = 101
    }
}
