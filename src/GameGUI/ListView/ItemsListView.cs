using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.ListView
{
    /// <summary>
    /// Shows the current items of its view model, one prefab copy each under the content, and
    /// follows the model's changes. Clicks on items go to the listeners above the list.
    /// </summary>
    public class ItemsListView : MonoBehaviour
    {
        [Flags]
        public enum ClickType
        {
            None = 0,
            Click = 1,
            DoubleClick = 2,
            Hold = 4
        }

        [SerializeField] private GameObject[] _prefabs;
        [SerializeField] private Transform _content;
        [SerializeField] private ScrollRect _scrollRect;
        [SerializeField] private ClickType _clickable = ClickType.Click;

        /// <summary>
        /// Binds an item's view to its data.
        /// </summary>
        public Action<object, GameObject> onSetData;
        /// <summary>
        /// Rebinds a view from the old data to the new; without it onSetData runs.
        /// </summary>
        public Action<object, object, GameObject> onResetData;
        /// <summary>
        /// Picks the prefab for a data item from the list's prefabs.
        /// </summary>
        public Func<GameObject[], object, GameObject> prefabSelection;
        public event Action<GameObject> onAdded;
        /// <summary>
        /// With a handler, the handler destroys the item; without one the list does.
        /// </summary>
        public event Action<GameObject> onRemoving;

        private readonly List<GameObject> _items = new List<GameObject>();
        private IItemsListViewModel _viewModel;
        private bool _stale;

        public IItemsListViewModel viewModel
        {
            get { return _viewModel; }
            set
            {
                subscribe(_viewModel, false);
                _viewModel = value;
                subscribe(_viewModel, true);
                rebuild();
            }
        }

        private Transform content { get { return _content != null ? _content : transform; } }

        public void scrollOnStart()
        {
            if (_scrollRect != null) _scrollRect.verticalNormalizedPosition = 1;
        }

        private void subscribe(IItemsListViewModel model, bool on)
        {
            if (model == null) return;
            var events = model as IItemsListViewEventModel;
            if (on)
            {
                model.onRefresh += rebuild;
                if (events == null) return;
                events.onAdded += addItem;
                events.onRemoving += removeItem;
                events.onRefreshed += resetItem;
            }
            else
            {
                model.onRefresh -= rebuild;
                if (events == null) return;
                events.onAdded -= addItem;
                events.onRemoving -= removeItem;
                events.onRefreshed -= resetItem;
            }
        }

        /// <summary>
        /// Rows are made while the list is shown, so a row's own Awake has run before its data is bound; a hidden
        /// list (a window loaded before its show) makes them when it is enabled.
        /// </summary>
        private void rebuild()
        {
            _stale = !isActiveAndEnabled;
            if (_stale) return;
            foreach (var item in _items)
                if (item != null) Destroy(item);
            _items.Clear();
            if (_viewModel == null) return;
            for (int i = 0; i < _viewModel.count; i++)
                createItem(_viewModel.getItem(i), i);
        }

        private GameObject createItem(object data, int index)
        {
            GameObject prefab = null;
            if (prefabSelection != null) prefab = prefabSelection(_prefabs, data);
            else if (_prefabs != null && _prefabs.Length > 0) prefab = _prefabs[0];
            var item = prefab != null ? Instantiate(prefab) : new GameObject("Item");
            item.transform.SetParent(content, false);
            item.transform.SetSiblingIndex(index);
            item.SetActive(true);
            var marker = item.GetComponent<DataMarker>() ?? item.AddComponent<DataMarker>();
            marker.data = data;
            _items.Insert(Mathf.Min(index, _items.Count), item);
            listenClicks(item);
            if (onSetData != null) onSetData(data, item);
            return item;
        }

        private void OnEnable()
        {
            if (_stale) rebuild();
        }

        private void addItem(object data, int index)
        {
            if (_stale || !isActiveAndEnabled) { _stale = true; return; }
            var item = createItem(data, index);
            if (onAdded != null) onAdded(item);
        }

        private void removeItem(object data)
        {
            if (_stale) return;
            var item = _items.Find(i => i != null && i.GetComponent<DataMarker>().data == data);
            if (item == null) return;
            _items.Remove(item);
            if (onRemoving != null) onRemoving(item);
            else Destroy(item);
        }

        private void resetItem(object was, object now, int index)
        {
            if (_stale || index < 0 || index >= _items.Count || _items[index] == null) return;
            var item = _items[index];
            item.GetComponent<DataMarker>().data = now;
            if (onResetData != null) onResetData(was, now, item);
            else if (onSetData != null) onSetData(now, item);
        }

        private void listenClicks(GameObject item)
        {
            var button = item.GetComponent<ButtonExtended>();
            if (button == null) return;
            Func<object> data = () => item.GetComponent<DataMarker>().data;
            if ((_clickable & ClickType.Click) != 0)
                button.onClickSingle += () => { foreach (var l in GetComponentsInParent<IItemClickedListener>()) l.onItemClicked(item, data(), this); };
            if ((_clickable & ClickType.DoubleClick) != 0)
                button.onClickDouble += () => { foreach (var l in GetComponentsInParent<IItemDoubleClickedListener>()) l.onItemDoubleClicked(item, data(), this); };
            if ((_clickable & ClickType.Hold) != 0)
            {
                button.onHold += () => { foreach (var l in GetComponentsInParent<IItemHeldListener>()) l.onItemHeld(item, data(), this); };
                button.onHoldCancel += () => { foreach (var l in GetComponentsInParent<IItemHeldListener>()) l.onItemHeldCancel(item, data(), this); };
            }
        }

        private void OnDestroy()
        {
            subscribe(_viewModel, false);
        }
    }
}
