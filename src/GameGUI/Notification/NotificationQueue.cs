using System.Collections.Generic;
using Core;
using Game;
using Server;
using UnityEngine;

namespace GameGUI.Notification
{
    /// <summary>
    /// Shows notification popups in a column under the global canvas, a few at a time, each once the
    /// one before has come in (its slot is counted when it starts); the rest wait their turn. When a
    /// popup goes, the ones below it move up.
    /// </summary>
    public class NotificationQueue : ServerModel, INotificationQueue
    {
        private const string LogTag = "NotificationQueue";
        public const int MaxShown = 3;

        private readonly IGUILoader _guiLoader;
        private readonly IEventDispatcher _eventDispatcher;
        private readonly Queue<NotificationQueueItemData> _pending = new Queue<NotificationQueueItemData>();
        private readonly List<NotificationQueueItem> _shown = new List<NotificationQueueItem>();
        private NotificationQueueItem _coming;
        private bool _disposed;

        public NotificationQueue(ILog log, IServer server, IGUILoader guiLoader, IEventDispatcher eventDispatcher) : base(log, server)
        {
            _guiLoader = guiLoader;
            _eventDispatcher = eventDispatcher;
            _eventDispatcher.addEventListener(GlobalEventsName.NewMessageNotifQueue, onNewPrivateMessages);
        }

        public int pendingCount { get { return _pending.Count; } }
        public int shownCount { get { return _shown.Count; } }

        public void enqueue(NotificationQueueItemData item)
        {
            _pending.Enqueue(item);
            showNext();
        }

        private void showNext()
        {
            if (_disposed || _coming != null || _shown.Count >= MaxShown || _pending.Count == 0) return;
            var container = Object.FindObjectOfType<GUICanvasGlobalContainer>();
            var item = _guiLoader.loadWidget<NotificationQueueItem>(container != null ? container.notificationQueue : null);
            if (item == null) return;
            _shown.Add(item);
            _coming = item;
            item.onShown += onItemShown;
            item.onDestroyed += () => onItemDestroyed(item);
            item.show(_pending.Dequeue());
        }

        private void onItemShown()
        {
            _coming = null;
            showNext();
        }

        /// <summary>
        /// The chat's private messages from players not yet told of this session: a popup each,
        /// which opens the private room with that player.
        /// </summary>
        private void onNewPrivateMessages(object friendIds)
        {
            foreach (var friendId in (List<long>)friendIds)
                enqueue(new NotificationQueueItemData { type = NotificationQueueItemData.Type.PrivateMessage, id = friendId.ToString() });
        }

        private void onItemDestroyed(NotificationQueueItem item)
        {
            if (_coming == item) _coming = null;
            int index = _shown.IndexOf(item);
            if (index < 0) return;
            _shown.RemoveAt(index);
            for (int i = index; i < _shown.Count; i++)
                if (_shown[i] != null) _shown[i].moveUp();
            showNext();
        }

        public override void Dispose()
        {
            _disposed = true;
            _eventDispatcher.removeEventListener(GlobalEventsName.NewMessageNotifQueue, onNewPrivateMessages);
            _pending.Clear();
            base.Dispose();
        }
    }
}
