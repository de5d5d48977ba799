/*
 * Single-method contract for anything driven by tickTack calls.
 */
namespace Core
{
    public interface ITicktackable
    {
        void tickTack();
    }
}
