/*
 * List-backed data source for the ladder: UpdateLadder either appends a page and fires a
 * data-update event, or replaces the items and runs a full update.
 */
using System.Collections.Generic;
using UnityEngine;

public class LadderDataSource<T> : ExtraDataSource<T>
{
	public LadderDataSource()
	{
		_items = new List<T>();
	}

	public void UpdateLadder(List<T> items, bool addNewItems = false)
	{
		if (addNewItems)
		{
			_items.AddRange(items);
			fireDataUpdateEvent();
		}
		else
		{
			UpdateItems(items);
			Update();
		}
	}

	public int getItemsCount()
	{
		return _items?.Count ?? 0;
	}
}
