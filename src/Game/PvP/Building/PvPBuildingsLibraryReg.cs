/*
 * Binds ISimpleLibrary<PvPBuildingTemplate> to PvPBuildingsLibrary when services are registered.
 */
using Core;

namespace Game.PvP.Building
{
    public class PvPBuildingsLibraryReg : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<ISimpleLibrary<PvPBuildingTemplate>, PvPBuildingsLibrary>();
        }
    }
}
