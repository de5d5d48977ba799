/*
 * Adds per-item events to the list-view model: added, removing and refreshed.
 */
using System;
namespace GameGUI.ListView
{
	public interface IItemsListViewEventModel : IItemsListViewModel
	{
		event Action<object, int> onAdded;
		event Action<object> onRemoving;
		event Action<object, object, int> onRefreshed;
	}
}
