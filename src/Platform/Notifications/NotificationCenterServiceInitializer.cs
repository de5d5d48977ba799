/*
 * Registers NotificationCenter as the INotificationCenter service in the IoC container.
 */
using Core;

namespace Platform.Notifications
{
    public class NotificationCenterServiceInitializer : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<INotificationCenter, NotificationCenter>();
        }
    }
}
