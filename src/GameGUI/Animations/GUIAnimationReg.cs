/*
 * Registers GUIAnimation as the IoC implementation of IGUIAnimation.
 */
using Core;

namespace GameGUI.Animations
{
    public class GUIAnimationReg : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IGUIAnimation, GUIAnimation>();
        }
    }
}
