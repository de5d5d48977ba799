/*
 * Binds IMissionHelper to MissionHelper when the container's services are registered.
 */
using Core;

namespace Game.Mission
{
    public class MissionHelperReg : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IMissionHelper, MissionHelper>();
        }
    }
}
