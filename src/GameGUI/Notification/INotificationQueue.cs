/*
 * Declares a disposable server model that accepts notification items to queue.
 */
using System;
using Game;
namespace GameGUI.Notification
{
	public interface INotificationQueue : IServerModel, IDisposable
	{
		void enqueue(NotificationQueueItemData item);
	}
}
