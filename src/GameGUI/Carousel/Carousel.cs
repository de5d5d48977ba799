/*
 * Lays out a data list as recycled items under a scroller's content. Init copies the data and
 * calls showAll, which binds item i to data i, taking items from the spare pool before asking the
 * factory for new ones. It places each item by its index and then moves the surplus items to the
 * pool, cleared and hidden. Items are never destroyed here; the created and removed callbacks let
 * the owner track them.
 */
using System;
using System.Collections.Generic;
using GameGUI.Carousel;
using UnityEngine;

namespace GameGUI
{
    /// <summary>
    /// An item a carousel shows; Init binds it to its data.
    /// </summary>
    public interface ICarouselItem<T> : IDisposable
    {
        T Data { get; }
        RectTransform Rect { get; }
        void Init(T data);
        void Clear();
    }

    /// <summary>
    /// Makes the carousel's items under the given parent.
    /// </summary>
    public interface ICarouselFactory<T>
    {
        ICarouselItem<T> Create(RectTransform parent);
    }

    /// <summary>
    /// Shows a data list through items from a factory, laid out in rows of itemsInRow along the
    /// scroller's direction (diagonal shifts each row sideways).
    /// </summary>
    public class Carousel<T>
    {
        protected readonly CarouselScroller _scroller;
        protected readonly ICarouselFactory<T> _factory;
        protected readonly Action<ICarouselItem<T>> _onItemCreated;
        protected readonly Action<ICarouselItem<T>> _onItemRemoved;
        protected readonly int _itemsInRow;
        protected readonly CarouselType _type;
        protected readonly List<ICarouselItem<T>> _items = new List<ICarouselItem<T>>();
        /// <summary>
        /// Cleared, hidden items waiting for reuse; showAll takes them from the end.
        /// </summary>
        private readonly List<ICarouselItem<T>> _spare = new List<ICarouselItem<T>>();
        protected List<T> _data = new List<T>();

        /// <summary>
        /// Runs when scrolling reaches the last data item.
        /// </summary>
        public Action swapEnd;

        /// <summary>
        /// The layout direction comes from the scroller, or Vertical when there is no scroller.
        /// </summary>
        public Carousel(CarouselScroller scroller, ICarouselFactory<T> factory, Action<ICarouselItem<T>> onItemCreated = null, Action<ICarouselItem<T>> onItemRemoved = null, int itemsInRow = 1)
            : this(scroller, factory, onItemCreated, onItemRemoved, scroller != null ? scroller.Direction : CarouselType.Vertical, itemsInRow)
        {
        }

        public Carousel(CarouselScroller scroller, ICarouselFactory<T> factory, Action<ICarouselItem<T>> onItemCreated, Action<ICarouselItem<T>> onItemRemoved, CarouselType type)
            : this(scroller, factory, onItemCreated, onItemRemoved, type, 1)
        {
        }

        private Carousel(CarouselScroller scroller, ICarouselFactory<T> factory, Action<ICarouselItem<T>> onItemCreated, Action<ICarouselItem<T>> onItemRemoved, CarouselType type, int itemsInRow)
        {
            _scroller = scroller;
            _factory = factory;
            _onItemCreated = onItemCreated;
            _onItemRemoved = onItemRemoved;
            _type = type;
            // A row size below 1 becomes 1, so the division and modulo in place never divide by
            // zero.
            _itemsInRow = Mathf.Max(1, itemsInRow);
        }

        public List<T> Data { get { return _data; } }

        /// <summary>
        /// keepItems reuses the items already made for the first data entries.
        /// </summary>
        public virtual void Init(IList<T> data, bool keepItems = false, Action onStart = null, Action onEnd = null)
        {
            // Without keepItems, every item is cleared, hidden and reported removed before it is
            // bound again. With keepItems, existing items are rebound in place and only those past
            // the new data count are dropped.
            if (!keepItems) dropItems(0);
            // The list is copied, so later changes to the caller's list do not reach the carousel;
            // null gives an empty list.
            _data = new List<T>(data ?? new T[0]);
            if (onStart != null) onStart();
            showAll();
            if (onEnd != null) onEnd();
        }

        public void ResetScroller()
        {
            if (_scroller != null && _scroller.Content != null) _scroller.Content.anchoredPosition = Vector2.zero;
        }

        /// <summary>
        /// Binds every item again to its data, e.g. after the data changed inside.
        /// </summary>
        public void UpdateCurrentItems()
        {
            // Data hands out the live list, so its length can differ from the item count until the
            // next Init.
            for (int i = 0; i < _items.Count && i < _data.Count; i++)
                _items[i].Init(_data[i]);
        }

        public void ReplaceData(T before, T after)
        {
            // IndexOf uses the default equality and finds only the first match; a before that is
            // not in the list changes nothing.
            int index = _data.IndexOf(before);
            if (index < 0) return;
            _data[index] = after;
            // A data entry without an item only has its data replaced.
            if (index < _items.Count) _items[index].Init(after);
        }

        protected void showAll()
        {
            for (int i = 0; i < _data.Count; i++)
            {
                // The pool is used before the factory, so the factory runs only when no spare item
                // is left.
                if (i >= _items.Count && _spare.Count > 0)
                {
                    _items.Add(_spare[_spare.Count - 1]);
                    _spare.RemoveAt(_spare.Count - 1);
                }
                else if (i >= _items.Count)
                {
                    var item = _factory.Create(_scroller != null ? _scroller.Content : null);
                    _items.Add(item);
                    if (_onItemCreated != null) _onItemCreated(item);
                }
                _items[i].Init(_data[i]);
                place(_items[i], i);
            }
            dropItems(_data.Count);
        }

        protected void dropItems(int from)
        {
            // Walks backwards so RemoveAt does not shift the indices still to visit. For example,
            // 5 items for 3 entries sends the items at indices 4 and 3 to the pool.
            for (int i = _items.Count - 1; i >= from; i--)
            {
                var item = _items[i];
                _items.RemoveAt(i);
                item.Clear();
                if (item.Rect != null) item.Rect.gameObject.SetActive(false);
                _spare.Add(item);
                if (_onItemRemoved != null) _onItemRemoved(item);
            }
        }

        protected void place(ICarouselItem<T> item, int index)
        {
            var rect = item.Rect;
            if (rect == null) return;
            rect.gameObject.SetActive(true);
            // Each item uses its own size as the cell size, so the grid lines up only when all
            // items share one size.
            var size = rect.rect.size;
            int row = index / _itemsInRow, column = index % _itemsInRow;
            Vector2 position;
            // Example with itemsInRow 3 and 100x50 items: index 5 is row 1, column 2. Horizontal
            // places it at (100, -100), Vertical at (200, -50) and Diagonal at (250, -50).
            if (_type == CarouselType.Horizontal)
                position = new Vector2(row * size.x, -column * size.y);
            else
                position = new Vector2(column * size.x + (_type == CarouselType.Diagonal ? row * size.x / 2 : 0), -row * size.y);
            rect.anchoredPosition = position;
        }
    }
}
