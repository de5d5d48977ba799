/*
 * Kinds of loadable resources: hero, weapon and ship.
 */
namespace Game
{
    public enum ResourceType
    {
        Hero,
        Weapon,
        Ship
    }
}
