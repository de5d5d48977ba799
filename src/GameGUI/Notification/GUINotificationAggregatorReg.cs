/*
 * Registers GUINotificationAggregator as the IGUINotificationAggregator implementation when this
 * service initializer runs against the container.
 */
using Core;

namespace GameGUI.Notification
{
    public class GUINotificationAggregatorReg : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IGUINotificationAggregator, GUINotificationAggregator>();
        }
    }
}
