/*
 * List-view data source: indexed items, a count, and a refresh call with its event.
 */
using System;
using System.Collections;
namespace GameGUI.ListView
{
	public interface IItemsListViewModel
	{
		IList currentList { get; }
		int count { get; }
		event Action onRefresh;
		object getItem(int i);
		void refresh(bool forceUpdate = false);
	}
}
