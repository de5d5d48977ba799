/*
 * Event-system handler for a click on an ItemsListView item and its data.
 */
using UnityEngine;
using UnityEngine.EventSystems;
namespace GameGUI.ListView
{
	public interface IItemClickedListener : IEventSystemHandler
	{
		void onItemClicked(GameObject itemGameObject, object itemData, ItemsListView handlerListView);
	}
}
