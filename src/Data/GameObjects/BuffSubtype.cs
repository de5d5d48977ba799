/*
 * Buff subtypes with fixed numeric values 0 to 2.
 */
namespace Data.GameObjects
{
    public enum BuffSubtype
    {
        Attack = 0,
        Defend = 1,
        Passive = 2
    }
}
