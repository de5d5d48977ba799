/*
 * Exposes the static NotificationBridge plugin as an injectable INotificationCenter instance,
 * forwarding each call and event unchanged except for a time zone conversion in
 * scheduleNotification. The events add and remove handlers on the bridge's static events.
 * Subscriptions are therefore shared by all NotificationCenter instances and stay attached until
 * removed, whatever becomes of the instance.
 */
using System;
using System.Collections.Generic;
using Plugins.Notifications;

namespace Platform.Notifications
{
    public class NotificationCenter : INotificationCenter
    {
        public event Action onNotificationTapped
        {
            add
            {
                NotificationBridge.onNotificationTapped += value;
            }
            remove
            {
                NotificationBridge.onNotificationTapped -= value;
            }
        }

        public event Action<string> onRemoteNotificationRegistered
        {
            add
            {
                NotificationBridge.onRemoteNotificationRegistered += value;
            }
            remove
            {
                NotificationBridge.onRemoteNotificationRegistered -= value;
            }
        }

        public string remoteNotificationToken
        {
            get
            {
                return NotificationBridge.remoteNotificationToken;
            }
        }

        public void registerLocalNotificationSettings()
        {
            NotificationBridge.registerLocalNotificationSettings();
        }

        public void registerForRemoteNotifications()
        {
            NotificationBridge.registerForRemoteNotifications();
        }

        public IList<string> popNotifications()
        {
            // popNotifications and peekNotifications both forward straight to the bridge, which
            // decides how they differ.
            return NotificationBridge.popNotifications();
        }

        public IList<string> peekNotifications()
        {
            return NotificationBridge.peekNotifications();
        }

        public void scheduleNotification(DateTime time, string message, string title, string group, string tag)
        {
            // ToUniversalTime converts local times, leaves a DateTime whose Kind is already Utc
            // unchanged, and treats an Unspecified Kind as local.
            NotificationBridge.scheduleNotification(time.ToUniversalTime(), message, title, group, tag);
        }

        public void scheduleNotificationUtc(DateTime utcTime, string message, string title, string group, string tag)
        {
            // The value is passed on without conversion, so it must already be UTC; a local time
            // here would be off by the zone offset.
            NotificationBridge.scheduleNotification(utcTime, message, title, group, tag);
        }

        public void cancelAllLocalNotifications()
        {
            NotificationBridge.cancelAllLocalNotifications();
        }

        public void cancelAllLocalNotificationsInGroup(string group)
        {
            NotificationBridge.cancelAllLocalNotificationsInGroup(group);
        }

        public void removeAppIconBadgeNumber()
        {
            NotificationBridge.removeAppIconBadgeNumber();
        }

        public void unregisterForNotifications()
        {
            NotificationBridge.unregisterForNotifications();
        }

        public bool isNotificationsDisabled()
        {
            return NotificationBridge.isNotificationsDisabled();
        }
    }
}
