/*
 * Defines the subscription template record of product id, rewards and period. It loads those
 * templates from subscriptions.json through SimpleLibrary and registers the library in the IoC
 * container as ISimpleLibrary<Subscription>.
 */
using Game.Auxiliary;
using Core;
using Platform.Storage;

namespace Game.Store
{
    public class Subscription
    {
        public RecompenseHelper rewards = null;
        /// <summary>
        /// StoreScreenModel.findSubscription compares this value with a pack's product_id.
        /// </summary>
        public string product_id = null;
        public int period = 0;
    }
    
    public class SubscriptionLibraryServiceInitializer : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<ISimpleLibrary<Store.Subscription>, SubscriptionLibrary>();
        }
    }
    
    public class SubscriptionLibrary : SimpleLibrary<Subscription>
    {
        private const string TemplatesFilePath = "subscriptions.json";

        public SubscriptionLibrary(ILog log, ISimpleDiskStorage simpleStorage) : 
            base(log, simpleStorage, TemplatesFilePath)
        {
        }
    }
}
