/*
 * Binds INotificationQueue to NotificationQueue in the container during service registration.
 */
using Core;

namespace GameGUI.Notification
{
    public class NotificationQueueReg : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<INotificationQueue, NotificationQueue>();
        }
    }
}
