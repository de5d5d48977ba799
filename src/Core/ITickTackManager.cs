/*
 * Tick source that is itself tickable and accepts registration and removal of other tickables.
 */
namespace Core
{
    public interface ITickTackManager : ITicktackable
    {
        void register(ITicktackable ticktackable);
        void unregister(ITicktackable ticktackable);
    }
}
