/*
 * Registers GearModel as the IoC implementation of IGearModel.
 */
using Core;

namespace GameGUI.Windows.Gear
{
    public class GearModelServiceInitializer : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IGearModel, GearModel>();
        }
    }
}
