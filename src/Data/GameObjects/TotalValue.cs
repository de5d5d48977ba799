/*
 * A plain pair of integers, a total and a value, as used by ProfilePvP's holding field.
 */
namespace Data.GameObjects
{
    public class TotalValue
    {
        public int total;
        public int value;
    }
}
