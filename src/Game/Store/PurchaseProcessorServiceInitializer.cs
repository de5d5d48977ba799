/*
 * Binds IPurchaseProcessor to PurchaseProcessor when services are registered.
 */
using Core;

namespace Game.Store
{
    public class PurchaseProcessorServiceInitializer : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IPurchaseProcessor, PurchaseProcessor>();
        }
    }
}
