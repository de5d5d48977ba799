/*
 * Registers the region template library with the container, so ISimpleLibrary<RegionTemplate>
 * resolves to RegionsLibrary. That class only passes the base library its log, its disk storage
 * and its fixed file name.
 */
using Core;
using Platform.Storage;

namespace Game.MapObjects.Library
{
    public class RegionsLibraryInit : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<ISimpleLibrary<RegionTemplate>, RegionsLibrary>();
        }
    }

    /// <summary>
    /// Region templates, keyed by region mission id, from regions.json.
    /// </summary>
    public class RegionsLibrary : SimpleLibrary<RegionTemplate>
    {
        private const string TemplatesFilePath = "regions.json";

        public RegionsLibrary(ILog log, ISimpleDiskStorage simpleStorage)
            : base(log, simpleStorage, TemplatesFilePath)
        {
        }
    }
}
