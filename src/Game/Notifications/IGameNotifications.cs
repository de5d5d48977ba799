/*
 * Declares registering, unregistering, cancelling local notifications and rescheduling all
 * notifications.
 */
namespace Game.Notifications
{
    public interface IGameNotifications
    {
        void register();
        void unregister();
        void cancelAllLocalNotifications();
        void rescheduleAllNotifications();
    }
}
