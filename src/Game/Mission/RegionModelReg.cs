/*
 * Binds a SmartFactory that produces RegionModel as the IRegionModel factory.
 */
using Core;

namespace Game.Mission
{
    public class RegionModelReg : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<ISmartFactory<IRegionModel>, SmartFactory<IRegionModel, RegionModel>>();
        }
    }
}
