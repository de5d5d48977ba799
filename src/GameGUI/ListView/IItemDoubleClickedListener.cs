/*
 * Event-system handler for a double click on an ItemsListView item and its data.
 */
using UnityEngine;
using UnityEngine.EventSystems;
namespace GameGUI.ListView
{
	public interface IItemDoubleClickedListener : IEventSystemHandler
	{
		void onItemDoubleClicked(GameObject itemGameObject, object itemData, ItemsListView handlerListView);
	}
}
