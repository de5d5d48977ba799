/*
 * Registers BundlesDownloader as the IoC implementation of IBundlesDownloader.
 */
using Core;

namespace Platform.AssetBundles
{
    public class BundlesDownloaderServiceInitializer : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IBundlesDownloader, BundlesDownloader>();
        }
    }
}
