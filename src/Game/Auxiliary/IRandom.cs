/*
 * Seedable random source that returns doubles from next.
 */
namespace Game.Auxiliary
{
    public interface IRandom
    {
        void init(int seed);
        double next();
    }
}
