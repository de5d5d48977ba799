using System.Collections.Generic;
using UnityEngine;

namespace Controls
{
    /// <summary>
    /// What an extra row of a list data source is: empty space or a separator.
    /// </summary>
    public enum ExtraType
    {
        Space,
        Separator
    }

    /// <summary>
    /// A row of a ListView, bound to one data item.
    /// </summary>
    public abstract class ListViewItem<TData> : MonoBehaviour
    {
        public virtual void SetData(TData data)
        {
        }
    }

    /// <summary>
    /// Shows the items of its data source as rows copied from a prefab, top to bottom, with extra
    /// rows where the source asks for them. Rows are pooled: made once, then bound again.
    /// </summary>
    public abstract class ListView<TItem, TData> : MonoBehaviour where TItem : ListViewItem<TData>
    {
        [SerializeField] protected TItem _itemPrefab;
        [SerializeField] protected float _itemHeight = 100f;
        [SerializeField] protected Vector2 _pivot = new Vector2(0.5f, 1f);

        private readonly List<TItem> _pool = new List<TItem>();
        private readonly List<int> _extras = new List<int>();
        private IListViewDataSource<TData> _dataSource;

        public Vector2 ListPivot { get { return _pivot; } }

        public IListViewDataSource<TData> DataSource
        {
            get { return _dataSource; }
            set
            {
                if (_dataSource != null)
                {
                    _dataSource.OnUpdate -= RefreshData;
                    _dataSource.OnDataUpdate -= RefreshData;
                    _dataSource.OnShowExtraSpace -= showExtra;
                }
                _dataSource = value;
                _extras.Clear();
                if (_dataSource != null)
                {
                    _dataSource.OnUpdate += RefreshData;
                    _dataSource.OnDataUpdate += RefreshData;
                    _dataSource.OnShowExtraSpace += showExtra;
                }
                RefreshData();
            }
        }

        /// <summary>
        /// Index -1 clears the extra rows.
        /// </summary>
        private void showExtra(int index, ExtraType type)
        {
            if (index < 0) _extras.Clear();
            else if (!_extras.Contains(index)) _extras.Add(index);
        }

        /// <summary>
        /// Where the extra rows stand, in the list's local space (y grows downwards).
        /// </summary>
        public List<Vector2> GetExtraPositions()
        {
            var result = new List<Vector2>();
            foreach (var index in _extras)
                result.Add(new Vector2(0, rowOf(index) * _itemHeight));
            return result;
        }

        private int rowOf(int index)
        {
            int row = index;
            foreach (var extra in _extras)
                if (extra < index) row++;
            return row;
        }

        protected virtual void RefreshData()
        {
            int count = _dataSource != null ? _dataSource.Count : 0;
            for (int i = 0; i < count; i++)
            {
                if (i >= _pool.Count)
                {
                    if (_itemPrefab == null) break;
                    var item = Instantiate(_itemPrefab, transform, false);
                    _pool.Add(item);
                    SetupPoolItem(item);
                }
                var row = _pool[i];
                row.gameObject.SetActive(true);
                var rect = row.transform as RectTransform;
                if (rect != null) rect.anchoredPosition = new Vector2(0, (_pivot.y == 1f ? -1 : 1) * rowOf(i) * _itemHeight);
                row.SetData(_dataSource.GetItem(i));
            }
            for (int i = count; i < _pool.Count; i++)
                _pool[i].gameObject.SetActive(false);
        }

        protected virtual void SetupPoolItem(TItem item)
        {
        }

        /// <summary>
        /// Called when the list scrolls.
        /// </summary>
        protected virtual void scrollChange()
        {
        }
    }
}
