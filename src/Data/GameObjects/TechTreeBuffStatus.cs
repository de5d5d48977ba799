/*
 * Lock state of a tech tree buff.
 */
namespace Data.GameObjects
{
    public enum TechTreeBuffStatus
    {
        locked, // 0
        unlocked // 1
    }
}
