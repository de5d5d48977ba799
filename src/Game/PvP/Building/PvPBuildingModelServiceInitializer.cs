using Core;

namespace Game.PvP.Building
{
    /// <summary>
    /// Each building window and site gets its own building model from this factory.
    /// </summary>
    public class PvPBuildingModelServiceInitializer : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<ISmartFactory<IPvPBuildingModel>, SmartFactory<IPvPBuildingModel, PvPBuildingModel>>();
        }
    }
}
