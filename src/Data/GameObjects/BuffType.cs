/*
 * Buff categories with implicit values starting at zero.
 */
namespace Data.GameObjects
{
    public enum BuffType
    {
        Positive, // 0
        Negative, // 1
        Passive, // 2
        Tactic, // 3
        Modifier, // 4
        Buff // 5
    }
}
