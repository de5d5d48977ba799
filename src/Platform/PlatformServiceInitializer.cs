/*
 * Binds each platform interface to its implementing class with one register call per pair on the
 * container it is given. How long instances live and when they are built is up to that container's
 * register, not this code. The plain IStorage goes to ResourceLoader, separately from the
 * writable, disk and resources storages bound after it.
 */
using Core;
using Platform.App;
using Platform.AssetBundles;
using Platform.Json;
using Platform.Log;
using Platform.Storage;

namespace Platform
{
    /// <summary>
    /// Registers the platform services: log, JSON, device, storages, resources and the application life cycle.
    /// </summary>
    public class PlatformServiceInitializer : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<ILog, UnityLog>();
            ioc.register<IJsonToDictionary, JsonToDictionary>();
            ioc.register<IJsonParser, JsonParser>();
            ioc.register<IPlatformStuff, PlatformStuff>();
            ioc.register<IStorage, ResourceLoader>();
            ioc.register<IWritableStorage, WritableStorage>();
            ioc.register<ISimpleDiskStorage, SimpleDiskStorage>();
            ioc.register<ISimpleResourcesStorage, SimpleResourcesStorage>();
            ioc.register<IResourceManager, ResourceManager>();
            ioc.register<IAssetsCatalogue, AssetsCatalogue>();
            ioc.register<IApplicationBehaviour, ApplicationBehaviour>();
        }
    }
}
