using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Other
{
    /// <summary>
    /// Previous and next buttons over a number of pages, with a "page / pages" label.
    /// </summary>
    public class PaginationPanel : MonoBehaviour
    {
        [SerializeField] private Button _previous;
        [SerializeField] private Button _next;
        [SerializeField] private Text _label;

        public event Action<int> onPageChange;

        public int page { get; private set; }
        public int pagesCount { get; private set; }

        private void Awake()
        {
            if (_previous != null) _previous.onClick.AddListener(() => setPage(page - 1));
            if (_next != null) _next.onClick.AddListener(() => setPage(page + 1));
        }

        /// <summary>
        /// Keeps the current page when it still exists, otherwise goes to the last one.
        /// </summary>
        public void refresh(int pagesCount)
        {
            this.pagesCount = Mathf.Max(1, pagesCount);
            setPage(Mathf.Min(page, this.pagesCount - 1), true);
        }

        public void setPage(int index, bool force = false)
        {
            index = Mathf.Clamp(index, 0, pagesCount - 1);
            bool changed = index != page;
            page = index;
            if (_previous != null) _previous.interactable = page > 0;
            if (_next != null) _next.interactable = page < pagesCount - 1;
            if (_label != null) _label.text = string.Format("{0} / {1}", page + 1, pagesCount);
            if ((changed || force) && onPageChange != null) onPageChange(page);
        }
    }
}
