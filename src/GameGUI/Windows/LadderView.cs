/*
 * Generic list view that builds its rows through a carousel, acting as the carousel's item
 * factory. It listens to a LadderDataSource. A full update destroys all rows and rebuilds the
 * carousel from the source. A data update refills the content list in place. Reaching the scroll
 * end raises onGetNextElements.
 */
using System;
using System.Collections.Generic;
using GameGUI.Carousel;
using UnityEngine;

namespace GameGUI.Windows
{
	public abstract class LadderView<DataType, ItemType> : MonoBehaviour, ICarouselFactory<DataType> where ItemType: MonoBehaviour, ICarouselItem<DataType>
	{
		[SerializeField]
		private CarouselVerticalScroller _scrollRect;

		[SerializeField]
		private ItemType _itemPrefab;

		protected List<ItemType> _items = new List<ItemType>();
		protected LadderDataSource<DataType> _dataSource;
		private Carousel<DataType> _carousel;
		private List<DataType> content;

		public event Action onGetNextElements;

		private void OnDestroy()
		{
			if (_dataSource != null)
			{
				_dataSource.OnUpdate -= onUpdate;
				_dataSource.OnDataUpdate -= onDataUpdate;
			}
			clearData();
		}

		protected abstract void initElement(ItemType element);

		public ICarouselItem<DataType> Create(RectTransform parent)
		{
			var newItem = _itemPrefab.gameObject.InstantiateInParent<ItemType>(parent);
			initElement(newItem);
			_items.Add(newItem);
			return newItem;
		}

		/// <summary>
		/// Detaches from the previous source and destroys its rows first, so only one source ever
		/// drives the view.
		/// </summary>
		public void setDataSource(LadderDataSource<DataType> dataSource)
		{
			if (_dataSource != null)
			{
				_dataSource.OnUpdate -= onUpdate;
				_dataSource.OnDataUpdate -= onDataUpdate;
			}

			clearData();

			_dataSource = dataSource;
			_dataSource.OnUpdate += onUpdate;
			_dataSource.OnDataUpdate += onDataUpdate;
		}

		public void updateCurrentItems()
		{
			if (_carousel != null)
				_carousel.UpdateCurrentItems();
		}

		private void clearData()
		{
			if (_items.Count > 0)
			{
				foreach (var item in _items)
				{
					Destroy(item.gameObject);
				}
				_items.Clear();
			}
		}

		/// <summary>
		/// Full rebuild: old rows are destroyed and a new carousel is created, with scroll-end
		/// hooked to onGetNextElements, and filled from a fresh copy of the source.
		/// </summary>
		protected virtual void onUpdate()
		{
			clearData();
			_carousel = new Carousel<DataType>(_scrollRect, this, null, null, 2);
			_carousel.swapEnd = () => { onGetNextElements?.Invoke(); };
			_carousel.ResetScroller();

			content = new List<DataType>();

			for (int i = 0; i < _dataSource.Count; i++)
			{
				content.Add(_dataSource.GetItem(i));
			}
			_carousel.Init(content, false, null, null);
		}

		/// <summary>
		/// When nothing has been built yet, a full rebuild is needed. Otherwise the list object
		/// already handed to the carousel's Init is cleared and refilled from the source, without
		/// recreating the rows.
		/// </summary>
		private void onDataUpdate()
		{
			if (content == null || _items.Count == 0)
			{
				onUpdate();
				return;
			}

			content.Clear();

			for (int i = 0; i < _dataSource.Count; i++)
			{
				content.Add(_dataSource.GetItem(i));
			}
		}
	}
}
