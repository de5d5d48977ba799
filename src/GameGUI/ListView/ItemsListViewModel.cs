using System;
using System.Collections;
using System.Collections.Generic;

namespace GameGUI.ListView
{
    /// <summary>
    /// Items for a list view: all items, and the current ones that pass the filter, in sort
    /// order. Changes reach the current list on refresh; while no view follows the list, replaced
    /// items reach it at once.
    /// </summary>
    public class ItemsListViewModel<T> : IItemsListViewModel
    {
        protected List<T> _items = new List<T>();
        protected List<T> _current = new List<T>();
        protected Func<T, bool> _filter;
        protected Comparison<T> _comparison;

        public event Action onRefresh;

        public ItemsListViewModel()
        {
        }

        public ItemsListViewModel(IEnumerable<T> items)
        {
            replace(items);
            _current = build();
        }

        /// <summary>
        /// A new list on every refresh, so a list read earlier keeps its items.
        /// </summary>
        public List<T> current { get { return _current; } }
        public IList currentList { get { return _current; } }
        public int count { get { return _current.Count; } }

        public object getItem(int i)
        {
            return _current[i];
        }

        public T getItem(Predicate<T> match)
        {
            return _items.Find(match);
        }

        /// <summary>
        /// Looks through all items, filtered out or not.
        /// </summary>
        public bool has(Func<T, bool> match)
        {
            foreach (var item in _items)
                if (match(item)) return true;
            return false;
        }

        public void filter(Func<T, bool> match)
        {
            _filter = match;
        }

        public void sort(Comparison<T> comparison)
        {
            _comparison = comparison;
        }

        public virtual void add(T item)
        {
            _items.Add(item);
        }

        public virtual void remove(T item)
        {
            _items.Remove(item);
        }

        public virtual void replace(IEnumerable<T> items)
        {
            _items = items == null ? new List<T>() : new List<T>(items);
            if (onRefresh == null) _current = build();
        }

        /// <summary>
        /// same tells which new item stands for which held one; this model simply takes the new
        /// list.
        /// </summary>
        public virtual void replace(IEnumerable<T> items, Func<T, T, bool> same)
        {
            replace(items);
        }

        public virtual void replace(T before, T after)
        {
            int index = _items.IndexOf(before);
            if (index >= 0) _items[index] = after;
        }

        public virtual void refresh(bool forceUpdate = false)
        {
            var rebuilt = build();
            bool changed = forceUpdate || rebuilt.Count != _current.Count;
            for (int i = 0; !changed && i < rebuilt.Count; i++)
                changed = !EqualityComparer<T>.Default.Equals(rebuilt[i], _current[i]);
            _current = rebuilt;
            if (changed && onRefresh != null) onRefresh();
        }

        protected List<T> build()
        {
            var result = _filter == null ? new List<T>(_items) : _items.FindAll(item => _filter(item));
            if (_comparison != null) sortStable(result, _comparison);
            return result;
        }

        private static void sortStable(List<T> list, Comparison<T> comparison)
        {
            var indexed = new List<KeyValuePair<int, T>>();
            for (int i = 0; i < list.Count; i++) indexed.Add(new KeyValuePair<int, T>(i, list[i]));
            indexed.Sort((a, b) => { int c = comparison(a.Value, b.Value); return c != 0 ? c : a.Key.CompareTo(b.Key); });
            for (int i = 0; i < list.Count; i++) list[i] = indexed[i].Value;
        }
    }
}
