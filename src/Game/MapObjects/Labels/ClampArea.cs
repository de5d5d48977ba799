/*
 * Keeps pointer-mode labels inside the visible area and stops labels on the same edge from
 * stacking. Each LateUpdate drops destroyed labels, collects labels in pointer mode, refreshes
 * their positions and clamps them to the Min–Max rectangle. It then spreads labels pinned to the
 * top or bottom edge along x, and labels pinned to the left or right edge along y, sorting each
 * row or column and setting sibling order to match. Labels join and leave through add and remove,
 * and Start must run before the first LateUpdate so the bounds exist.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game.MapObjects.Labels
{
    public class ClampArea : MonoBehaviour
    {
        /// <summary>
        /// Minimum spacing, in anchored units, between neighbouring pointers on one edge.
        /// </summary>
        const int AllowedOverlap = 100;

        List<LabelWithPointer> _labels = new List<LabelWithPointer>();
        List<LabelWithPointer> _pointers = new List<LabelWithPointer>();

        /// <summary>
        /// Scratch lists for the current edge row or column, reused every frame instead of
        /// allocating new lists.
        /// </summary>
        List<LabelWithPointer> _listOne = new List<LabelWithPointer>();
        List<LabelWithPointer> _listTwo = new List<LabelWithPointer>();

        RectTransform _rectTransform;

        /// <summary>
        /// Min comes from offsetMin, and Max from the container size plus offsetMax; a 1920x1080
        /// container with offsetMax (-50, -40) gives Max (1870, 1040).
        /// </summary>
        Vector2 Min;
        Vector2 Max;

        private void Start()
        {
            _rectTransform = GetComponent<RectTransform>();

            var rect = SceneObjects.LabelsContainer.instance.rect;
            Min = _rectTransform.offsetMin;
            Max = new Vector2(rect.width + _rectTransform.offsetMax.x, rect.height + _rectTransform.offsetMax.y);
        }

        public void add(LabelWithPointer label)
        {
            _labels.Add(label);
        }

        public void remove(LabelWithPointer label)
        {
            _labels.Remove(label);
        }

        void LateUpdate()
        {
            //cleanup list of all labels
            for (int i = _labels.Count - 1; i >= 0; i--)
            {
                LabelWithPointer label = _labels[i];

                // Destroyed Unity objects compare equal to null, so they are dropped here; walking
                // backwards keeps the remaining indices valid while the list shrinks.
                if (label == null)
                {
                    remove(label);
                }
            }
            findAll(_labels, delegate(LabelWithPointer item) {return item.isPointerMode;}, ref _pointers);

            var rect = SceneObjects.LabelsContainer.instance.rect;
            for (int i = 0; i < _pointers.Count; i++)
            {
                LabelWithPointer label = _pointers[i];
                // The base position is refreshed first so the clamp applies to this frame's
                // position.
                label.updatePositionBase();
                label.anchoredPosition = new Vector2(Mathf.Clamp(label.anchoredPosition.x, Min.x, Max.x), Mathf.Clamp(label.anchoredPosition.y, Min.y, Max.y));
            }

            _pointers.Sort(compareHorizontal);
            // Exact float equality works because Mathf.Clamp returns the bound itself for any
            // label outside it; labels merely near the edge are not treated as pinned.
            findAll(_pointers, delegate(LabelWithPointer item) {return item.anchoredPosition.y == Max.y;}, ref _listOne);
            findAll(_pointers, delegate(LabelWithPointer item) {return item.anchoredPosition.y == Min.y;}, ref _listTwo);

            fixHorizontalOverlap(_listOne);
            fixHorizontalOverlap(_listTwo);

            // The rows were adjusted only along x, so sorting by y still finds the labels pinned
            // to the side edges.
            _pointers.Sort(compareVertical);

            findAll(_pointers, delegate(LabelWithPointer item) {return item.anchoredPosition.x == Min.x;}, ref _listOne);
            findAll(_pointers, delegate(LabelWithPointer item) {return item.anchoredPosition.x == Max.x;}, ref _listTwo);

            fixVerticalOverlap(_listOne);
            fixVerticalOverlap(_listTwo);
        }

        void fixHorizontalOverlap(List<LabelWithPointer> sortedRow)
        {
            for (int i = 0; i < sortedRow.Count - 1; i++)
            {
                LabelWithPointer pointer = sortedRow[i];
                LabelWithPointer nextPointer = sortedRow[i + 1];
                int restCount = sortedRow.Count - i - 1;

                pointer.transform.SetSiblingIndex(i);
                fixHorizontalOverlap(pointer, nextPointer, restCount);
            }
        }

        /// <summary>
        /// Reserves room so every remaining pointer fits at AllowedOverlap spacing before Max.x,
        /// then pushes the next pointer right if it sits closer than that spacing. With Max.x 1000
        /// and pointers at 950, 960 and 990, the first moves to 800, the second to 900 and the
        /// third to 1000.
        /// </summary>
        void fixHorizontalOverlap(LabelWithPointer pointer, LabelWithPointer nextPointer, int restCount)
        {
            float disposition = pointer.anchoredPosition.x + AllowedOverlap * (restCount);

            if (disposition > Max.x)
            {
                pointer.anchoredPosition = new Vector2(Max.x - AllowedOverlap * restCount, pointer.anchoredPosition.y);
            }

            float nextDisposition = pointer.anchoredPosition.x + AllowedOverlap;

            if (nextPointer.anchoredPosition.x < nextDisposition)
            {
                nextPointer.anchoredPosition = new Vector2(nextDisposition, nextPointer.anchoredPosition.y);
            }
        }

        void fixVerticalOverlap(List<LabelWithPointer> sortedColumn)
        {
            for (int i = 0; i < sortedColumn.Count - 1; i++)
            {
                LabelWithPointer pointer = sortedColumn[i];
                LabelWithPointer nextPointer = sortedColumn[i + 1];
                int restCount = sortedColumn.Count - i - 1;

                pointer.transform.SetSiblingIndex(i);
                fixVerticalOverlap(pointer, nextPointer, restCount);
            }
        }

        /// <summary>
        /// Applies the same rule as the horizontal pass, along y against Max.y.
        /// </summary>
        void fixVerticalOverlap(LabelWithPointer pointer, LabelWithPointer nextPointer, int restCount)
        {
            float disposition = pointer.anchoredPosition.y + AllowedOverlap * (restCount);

            if (disposition > Max.y)
            {
                pointer.anchoredPosition = new Vector2(pointer.anchoredPosition.x, Max.y - AllowedOverlap * restCount);
            }

            float nextDisposition = pointer.anchoredPosition.y + AllowedOverlap;

            if (nextPointer.anchoredPosition.y < nextDisposition)
            {
                nextPointer.anchoredPosition = new Vector2(nextPointer.anchoredPosition.x, nextDisposition);
            }
        }

        /// <summary>
        /// Clears the target list before filling it, so each call replaces the previous frame's
        /// contents.
        /// </summary>
        void findAll(List<LabelWithPointer> pointers, System.Predicate<LabelWithPointer> predicate, ref List<LabelWithPointer> list)
        {
            list.Clear();

            int count = pointers.Count;
            for (int i = 0; i < count; i++)
            {
                LabelWithPointer label = pointers[i];

                if (predicate(label))
                {
                    list.Add(label);
                }
            }
        }

        /// <summary>
        /// Orders ascending by x, so a row is processed left to right.
        /// </summary>
        int compareHorizontal(LabelWithPointer label1, LabelWithPointer label2)
        {
            return label1.anchoredPosition.x.CompareTo(label2.anchoredPosition.x);
        }

        int compareVertical(LabelWithPointer label1, LabelWithPointer label2)
        {
            return label1.anchoredPosition.y.CompareTo(label2.anchoredPosition.y);
        }
    }
}
