using System.Collections.Generic;
using GameGUI.Carousel;

namespace GameGUI
{
    /// <summary>
    /// The chat's carousel: newest message first, older pages appended, and a first visible item
    /// that skipping moves on.
    /// </summary>
    public class ChatCarousel<T> : Carousel<T>
    {
        private int _firstVisible;

        public ChatCarousel(CarouselScroller scroller, ICarouselFactory<T> factory) : base(scroller, factory)
        {
        }

        public override void Init(IList<T> data, bool keepItems = false, System.Action onStart = null, System.Action onEnd = null)
        {
            _firstVisible = 0;
            base.Init(data, keepItems, onStart, onEnd);
        }

        /// <summary>
        /// The full list after a history page was added; the shown items stay where they are.
        /// </summary>
        public void UpdateDataHistory(List<T> data)
        {
            _data = new List<T>(data);
            showAll();
        }

        public void InsertNewMessage(T message)
        {
            _data.Insert(0, message);
            showAll();
        }

        public void DeleteData(T data)
        {
            if (!_data.Remove(data)) return;
            showAll();
            _firstVisible = UnityEngine.Mathf.Clamp(_firstVisible, 0, UnityEngine.Mathf.Max(0, _data.Count - 1));
        }

        public void UpdateData(T before, T after)
        {
            ReplaceData(before, after);
        }

        /// <summary>
        /// Scrolls one item further; at the last one swapEnd asks for more.
        /// </summary>
        public void SkipItem()
        {
            if (_firstVisible >= _data.Count - 1)
            {
                if (swapEnd != null) swapEnd();
                return;
            }
            if (_firstVisible < _items.Count && _items[_firstVisible].Rect != null && _scroller != null)
                _scroller.Scroll(_items[_firstVisible].Rect.rect.height);
            _firstVisible++;
        }

        public T GetFirstVisibleElement()
        {
            return _firstVisible < _data.Count ? _data[_firstVisible] : default(T);
        }
    }
}
