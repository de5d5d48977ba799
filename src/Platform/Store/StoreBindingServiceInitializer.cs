/*
 * Binds IStoreBinding to StoreBinding with one register call on the container it is given.
 */
using Core;

namespace Platform.Store
{
    public class StoreBindingServiceInitializer : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IStoreBinding, StoreBinding>();
        }
    }
}
