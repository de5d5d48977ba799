/*
 * Declares a notification aggregator: listeners register for chosen notification types, and
 * callers clear a type, clear one notification, or mark a type seen.
 */
using System;
using Game;
namespace GameGUI.Notification
{
	public interface IGUINotificationAggregator : IServerModel, IDisposable
	{
		void addNotifiable(Notifiable listener, params NotificationType[] notificationTypes);
		void removeNotifiable(Notifiable listener);
		void removeNotifications(NotificationType notificationType);
		void removeNotification(NotificationType notificationType, string notification);
		void seenNotifications(NotificationType notificationType);
	}
}
