using Core;

namespace Game.Mission
{
    /// <summary>
    /// Registers the mission helper and the factories of mission and region models.
    /// </summary>
    public class MissionServiceInitializer : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IMissionHelper, MissionHelper>();
            ioc.register<ISmartFactory<IMissionModel>, SmartFactory<IMissionModel, MissionModel>>();
            ioc.register<ISmartFactory<IRegionModel>, SmartFactory<IRegionModel, RegionModel>>();
        }
    }
}
