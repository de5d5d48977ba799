/*
 * Hero factions valued 0 to 5, with debug at 101 and undefined following at 102.
 */
namespace Data.GameObjects
{
    public enum GOHeroFaction
    {
        pirate,
        native,
        eng,
        spanish,
        skeleton,
        neutral,
        debug = 101,
        undefined
    }
}
