/*
 * Faction choice whose first six members share names and values 0 to 5 with GOHeroFaction, plus
 * random at 6.
 */
namespace Data.GameObjects
{
    public enum GOHeroFactionWithRandom
    {
        pirate,
        native,
        eng,
        spanish,
        skeleton,
        neutral,
        random,
    }
}
