/*
 * Registers StoreConfigReader as the implementation of IStoreConfigReader in the IoC container.
 */
using Core;

namespace Game.Store {
    public class StoreConfigServiceInitializer : IServiceInitializer {
        public void registerServices(IIoC ioc) {
            ioc.register<IStoreConfigReader,StoreConfigReader>();
        }
    }
}
