/*
 * Registers the mission template library, so ISimpleLibrary<GOMissionTemplate> resolves to
 * MissionLibrary. MissionHelper reads its templates through that interface. The library only hands
 * its fixed file name to the base loader.
 */
using Core;
using Data.GameObjects;
using Platform.Storage;

namespace Game.Mission
{
    public class MissionLibraryInit : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<ISimpleLibrary<GOMissionTemplate>, MissionLibrary>();
        }
    }

    /// <summary>
    /// Mission templates, keyed by mission id, from missions.json.
    /// </summary>
    public class MissionLibrary : SimpleLibrary<GOMissionTemplate>
    {
        private const string TemplatesFilePath = "missions.json";

        public MissionLibrary(ILog log, ISimpleDiskStorage simpleStorage)
            : base(log, simpleStorage, TemplatesFilePath)
        {
        }
    }
}
