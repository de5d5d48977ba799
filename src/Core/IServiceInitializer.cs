/*
 * Contract for a unit that registers its services into a given IIoC container.
 */
namespace Core
{
    public interface IServiceInitializer
    {
        void registerServices(IIoC ioc);
    }
}
