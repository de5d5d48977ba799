/*
 * Side a hero fights on: Player or Enemy.
 */
namespace Data.GameObjects
{
    public enum HeroSide
    {
        Player,
        Enemy
    }
}
