/*
 * Moves a carousel's content rect by changing its anchored position. The vertical and horizontal
 * subclasses pin the content's pivot and anchors in Awake and reset its position to zero, so later
 * Scroll offsets count from that start. Scroll does nothing while Locked or with no content.
 */
using UnityEngine;

namespace GameGUI.Carousel
{
    public enum CarouselType
    {
        Vertical,
        Horizontal,
        Diagonal
    }

    /// <summary>
    /// The scrolled area of a carousel: its content holds the items. A locked scroller does not
    /// move.
    /// </summary>
    public abstract class CarouselScroller : MonoBehaviour
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped
        }

        [SerializeField] protected RectTransform _content;
        public bool Looped;
        public bool Locked;
        public MovementType Movement = MovementType.Elastic;

        public RectTransform Content { get { return _content; } }
        public abstract CarouselType Direction { get; }

        protected virtual void Awake()
        {
            // Without an assigned content the scroller's own transform is used; the cast gives
            // null if that is no RectTransform, and then Scroll and the subclasses' Awake do
            // nothing.
            if (_content == null) _content = transform as RectTransform;
        }

        /// <summary>
        /// Moves the content by delta along the scroll direction, unless locked.
        /// </summary>
        public void Scroll(float delta)
        {
            if (Locked || _content == null) return;
            var position = _content.anchoredPosition;
            // A positive delta moves horizontal content left and any other direction's content up,
            // so both bring later items into view; e.g. delta 40 from x 0 gives x -40.
            _content.anchoredPosition = Direction == CarouselType.Horizontal ? new Vector2(position.x - delta, position.y) : new Vector2(position.x, position.y + delta);
        }

        public void StopMovement()
        {
        }
    }

    public class CarouselVerticalScroller : CarouselScroller
    {
        public override CarouselType Direction { get { return CarouselType.Vertical; } }

        /// <summary>
        /// The content hangs from the top centre and grows downwards.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            // base.Awake can leave _content null, so the layout step is skipped.
            if (_content == null) return;
            _content.pivot = new Vector2(0.5f, 1);
            _content.anchorMax = _content.anchorMin = new Vector2(0.5f, 1);
            _content.anchoredPosition = Vector2.zero;
        }
    }

    public class CarouselHorizontalScroller : CarouselScroller
    {
        public override CarouselType Direction { get { return CarouselType.Horizontal; } }

        protected override void Awake()
        {
            base.Awake();
            if (_content == null) return;
            // A left-middle pivot and anchor make the content grow rightwards from the left edge.
            _content.pivot = new Vector2(0, 0.5f);
            _content.anchorMax = _content.anchorMin = new Vector2(0, 0.5f);
            _content.anchoredPosition = Vector2.zero;
        }
    }
}
