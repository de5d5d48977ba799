/*
 * Layout contract for a list view. It pairs an enum of layout kinds with an interface that turns a
 * scroll offset into a visible index range and an item index into a position, and that reports
 * canvas and viewport sizes, spacing, padding and extra positions.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Controls
{
    public enum ListViewLayoutType
    {
        Cell,
        Horizontal,
        VerticalAdaptable,
        Vertical
    }

    public interface IListViewLayout
    {
        Vector2 CanvasSize { get; }
        Vector2 ViewportSize { get; set; }
        Vector2 ItemSpacing { get; set; }
        Vector2 ItemSize { get; set; }
        RectOffset Padding { get; set; }
        Vector2 ContextSize { get; set; }

        /// <summary>
        /// Results come back through the ref arguments rather than a return value, so callers pass
        /// variables they already hold; poolingItems is passed through to the implementation.
        /// </summary>
        void GetVisibleRange(Vector2 scrollOffset, bool poolingItems, ref int firstIndex, ref int lastIndex);

        void GetItemPosition(int index, ref Vector3 position);

        void GetCanvasSize(ref Vector2 size);

        List<Vector2> GetExtraPositions();
    }
}
