/*
 * Registers NodeModelsCacheManager as the INodeModelsCacheManager service in the IoC container.
 */
using Core;

public class NodeModelsCacheManagerServiceInitializer : IServiceInitializer
{
    public void registerServices(IIoC ioc)
    {
        ioc.register<INodeModelsCacheManager, NodeModelsCacheManager>();
    }
}
