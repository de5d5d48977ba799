using System;
using System.Collections.Generic;
using Platform;
using UnityEngine;

namespace GameGUI.Notification
{
    /// <summary>
    /// Shows a badge on its object while the aggregator holds notifications of its types: the
    /// count of them, or "!".
    /// </summary>
    public class Notifiable : MonoBehaviour
    {
        protected readonly LazyInjection<IGUINotificationAggregator> _aggregator = new LazyInjection<IGUINotificationAggregator>();
        protected Transform _container;
        protected bool _showCount;
        protected NotificationType[] _types = new NotificationType[0];
        protected NotificationWidget _widget;
        protected Dictionary<NotificationType, List<string>> _last;
        private Action<NotificationWidget> _onWidgetCreated;
        private bool _registered;

        /// <summary>
        /// A handler added after the badge was made gets it at once.
        /// </summary>
        public event Action<NotificationWidget> onWidgetCreated
        {
            add { _onWidgetCreated += value; if (_widget != null) value(_widget); }
            remove { _onWidgetCreated -= value; }
        }

        /// <summary>
        /// The badge goes on the child named containerName, or on this object.
        /// </summary>
        public void init(string containerName, bool showCount, params NotificationType[] types)
        {
            _container = transform.findChildRecursive(containerName) ?? transform;
            _showCount = showCount;
            _types = types ?? new NotificationType[0];
            unregister();
            _aggregator.instance.addNotifiable(this, _types);
            _registered = true;
        }

        public void update(Dictionary<NotificationType, List<string>> notifications)
        {
            _last = notifications;
            var shown = select(notifications ?? new Dictionary<NotificationType, List<string>>());
            int count = shown.count();
            NotificationUtils.updatedWidget(ref _widget, count > 0, _container, _showCount ? (object)count : "!", widgetCreated);
        }

        /// <summary>
        /// The notifications this badge counts.
        /// </summary>
        protected virtual Dictionary<NotificationType, List<string>> select(Dictionary<NotificationType, List<string>> notifications)
        {
            return notifications;
        }

        private void widgetCreated(NotificationWidget widget)
        {
            _widget = widget;
            if (_onWidgetCreated != null) _onWidgetCreated(widget);
        }

        private void unregister()
        {
            if (_registered && _aggregator.safeInstance != null) _aggregator.safeInstance.removeNotifiable(this);
            _registered = false;
        }

        protected virtual void OnDestroy()
        {
            unregister();
        }
    }

    /// <summary>
    /// A badge for one notification id: shows while that id is among its types' notifications.
    /// </summary>
    public class NotifiableTarget : Notifiable
    {
        private string _notificationId;

        public void init(string notificationId)
        {
            _notificationId = notificationId;
            if (_last != null) update(_last);
        }

        protected override Dictionary<NotificationType, List<string>> select(Dictionary<NotificationType, List<string>> notifications)
        {
            var result = new Dictionary<NotificationType, List<string>>();
            foreach (var pair in notifications)
                if (pair.Value != null && pair.Value.Contains(_notificationId))
                    result[pair.Key] = new List<string> { _notificationId };
            return result;
        }

        /// <summary>
        /// Drops this id's notifications from the aggregator, which hides the badge.
        /// </summary>
        public void removeNotification()
        {
            foreach (var type in _types)
                _aggregator.instance.removeNotification(type, _notificationId);
            if (_widget != null) _widget.hide();
        }
    }
}
