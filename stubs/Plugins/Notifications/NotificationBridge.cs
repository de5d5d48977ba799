// Plug-in stand-in (stubs/Plugins/Notifications): the native local and remote notification bridge.
// Scheduled local notifications are kept in a list; one whose time has passed counts as delivered
// and its tag is handed out by peek/popNotifications. No remote token is ever issued.
using System;
using System.Collections.Generic;

namespace Plugins.Notifications {
    public static class NotificationBridge {
        public class LocalNotification {
            public DateTime utcTime;
            public string message, title, group, tag;
        }

        public static readonly List<LocalNotification> scheduled = new List<LocalNotification>();

        public static event Action onNotificationTapped;
        public static event Action<string> onRemoteNotificationRegistered;

        private static readonly List<string> _delivered = new List<string>();
        private static bool _disabled;

        public static string remoteNotificationToken {
            get { return null; }
        }

        public static void registerLocalNotificationSettings() {
            _disabled = false;
        }

        public static void registerForRemoteNotifications() {
            _disabled = false;
        }

        public static void unregisterForNotifications() {
            _disabled = true;
            scheduled.Clear();
        }

        public static bool isNotificationsDisabled() {
            return _disabled;
        }

        public static void scheduleNotification(DateTime utcTime, string message, string title, string group, string tag) {
            scheduled.Add(new LocalNotification { utcTime = utcTime, message = message, title = title, group = group, tag = tag });
        }

        public static void cancelAllLocalNotifications() {
            scheduled.Clear();
        }

        public static void cancelAllLocalNotificationsInGroup(string group) {
            scheduled.RemoveAll(n => n.group == group);
        }

        public static void removeAppIconBadgeNumber() {
        }

        public static IList<string> peekNotifications() {
            deliver();
            return new List<string>(_delivered);
        }

        public static IList<string> popNotifications() {
            IList<string> result = peekNotifications();
            _delivered.Clear();
            return result;
        }

        private static void deliver() {
            DateTime now = DateTime.UtcNow;
            foreach (LocalNotification n in scheduled.FindAll(n => n.utcTime <= now)) {
                _delivered.Add(n.tag);
                scheduled.Remove(n);
            }
        }
    }
}
