/*
 * Availability status of a hero.
 */
namespace Data.GameObjects
{
    public enum GOHeroStatus
    {
        open,
        available,
        recovery,
        on_duty
    }
}
