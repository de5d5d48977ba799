/*
 * Source of IRandom instances, with a seed that defaults to 0.
 */
namespace Game.Auxiliary
{
    public interface IPseudorandomTable
    {
        IRandom getRandomizer(int seed = 0);
    }
}
