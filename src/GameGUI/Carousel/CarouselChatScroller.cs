using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Carousel
{
    /// <summary>
    /// A non-looped carousel gets its content anchored and pivoted at bottom center at the origin,
    /// in place of the base setup. A looped one uses the base Awake.
    /// </summary>
    public class CarouselChatScroller : CarouselVerticalScroller
    {
        protected override void Awake()
        {
            if (!Looped)
            {
                _content.pivot = new Vector2(0.5f, 0);
                _content.anchorMax = _content.anchorMin = new Vector2(0.5f, 0);
                _content.anchoredPosition = Vector2.zero;
            }
            else
                base.Awake();
        }
    }
}
