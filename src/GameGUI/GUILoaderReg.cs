/*
 * Registers GUILoader as the IoC implementation of IGUILoader.
 */
using Core;

namespace GameGUI
{
    public class GUILoaderReg : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IGUILoader, GUILoader>();
        }
    }
}
