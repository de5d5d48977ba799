/*
 * Binds IRegionObjectsInteractor to RegionObjectsInteractor when services are registered.
 */
using Core;

namespace Game.Mission
{
    public class RegionObjectsInteractorReg : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IRegionObjectsInteractor, RegionObjectsInteractor>();
        }
    }
}
