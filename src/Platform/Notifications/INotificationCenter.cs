/*
 * Declares local and remote notification handling: registering for both kinds, checking whether
 * notifications are disabled, and reading pending notifications through pop and peek variants. It
 * also covers scheduling by local or UTC time with title, group and tag, cancelling all
 * notifications or one group, and clearing the app icon badge.
 */
using System;
using System.Collections.Generic;

namespace Platform.Notifications {
    public interface INotificationCenter {
        event Action onNotificationTapped;
        event Action<string> onRemoteNotificationRegistered;
        string remoteNotificationToken { get; }

        void registerLocalNotificationSettings();
        void registerForRemoteNotifications();
        void unregisterForNotifications();
        bool isNotificationsDisabled();
        IList<string> popNotifications();
        IList<string> peekNotifications();
        void scheduleNotification(DateTime time, string message, string title, string group, string tag);
        void scheduleNotificationUtc(DateTime utcTime, string message, string title, string group, string tag);
        void cancelAllLocalNotifications();
        void cancelAllLocalNotificationsInGroup(string group);
        void removeAppIconBadgeNumber();
    }
}
