/*
 * Event-system handler for holding an ItemsListView item, with a separate call when the hold is
 * cancelled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
namespace GameGUI.ListView
{
	public interface IItemHeldListener : IEventSystemHandler
	{
		void onItemHeld(GameObject itemGameObject, object itemData, ItemsListView handlerListView);
		void onItemHeldCancel(GameObject itemGameObject, object itemData, ItemsListView handlerListView);
	}
}
