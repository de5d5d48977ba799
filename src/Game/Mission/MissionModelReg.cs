/*
 * Binds a SmartFactory that produces MissionModel as the IMissionModel factory.
 */
using Core;

namespace Game.Mission
{
    public class MissionModelReg : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<ISmartFactory<IMissionModel>, SmartFactory<IMissionModel, MissionModel>>();
        }
    }
}
