using System;
using System.Collections.Generic;

namespace GameGUI.ListView
{
    /// <summary>
    /// A list model whose single changes reach the current list at once, each with an event:
    /// add, remove, replace, and refresh of one item. A filtered-out item changes only the full
    /// list.
    /// </summary>
    public class ItemsListViewEventModel<T> : ItemsListViewModel<T>, IItemsListViewEventModel
    {
        public event Action<object, int> onAdded;
        public event Action<object> onRemoving;
        public event Action<object, object, int> onRefreshed;

        public override void add(T item)
        {
            base.add(item);
            if (!passes(item)) return;
            int index = _current.Count;
            if (_comparison != null)
                while (index > 0 && _comparison(_current[index - 1], item) > 0) index--;
            _current = new List<T>(_current);
            _current.Insert(index, item);
            if (onAdded != null) onAdded(item, index);
        }

        public override void remove(T item)
        {
            int index = _current.IndexOf(item);
            if (index >= 0)
            {
                if (onRemoving != null) onRemoving(item);
                _current = new List<T>(_current);
                _current.RemoveAt(index);
            }
            base.remove(item);
        }

        /// <summary>
        /// The new item takes the old one's place in both lists.
        /// </summary>
        public override void replace(T before, T after)
        {
            base.replace(before, after);
            int index = _current.IndexOf(before);
            if (index < 0) return;
            _current = new List<T>(_current);
            _current[index] = after;
            if (onRefreshed != null) onRefreshed(before, after, index);
        }

        /// <summary>
        /// Matched items are replaced in place, the others removed or added, in the new order.
        /// </summary>
        public override void replace(IEnumerable<T> items, Func<T, T, bool> same)
        {
            var next = new List<T>(items ?? new T[0]);
            foreach (var held in _items.ToArray())
                if (!next.Exists(item => same(held, item))) remove(held);
            foreach (var item in next)
            {
                var held = _items.Find(old => same(old, item));
                if (_items.Contains(item)) continue;
                if (held != null && _items.Contains(held)) replace(held, item);
                else add(item);
            }
            _items = next;
        }

        /// <summary>
        /// The item changed in place: its view is set again.
        /// </summary>
        public void refresh(T item)
        {
            int index = _current.IndexOf(item);
            if (index >= 0 && onRefreshed != null) onRefreshed(item, item, index);
        }

        private bool passes(T item)
        {
            return _filter == null || _filter(item);
        }
    }
}
