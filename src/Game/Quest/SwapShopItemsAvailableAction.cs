/*
 * Restricts the shop window to a list of item ids by assigning the list to availableOnly, and sets
 * availableOnly back to null on shutdown. The shop is looked up by the ShopWindow GameObject name
 * each time, so no reset happens if it cannot be found at shutdown.
 */
using System.Collections.Generic;
using GameGUI;
using UnityEngine;

namespace Game.Quest
{
    [ActionData("swap_shop_available_items", "Swap/Shop Items Availability", "")]
    public class SwapShopItemsAvailableActionData : BaseActionData
    {
        [ActionField("Only available ids:")]
        public List<string> available;

        public override QuestActionType actionType
        {
            get { return QuestActionType.client; }
        }

        public override bool isActionAutoEnd
        {
            get { return false; }
        }
    }

    [ActionAttribute("swap_shop_available_items")]
    public class SwapShopItemsAvailableAction : BaseAction<SwapShopItemsAvailableActionData>
    {
	    public SwapShopItemsAvailableAction(ILog log) : base(log)
	    {
	    }

        public override void Execute(object actionData)
        {
            base.Execute(actionData);
            
		    var shop = findShop();
		    if (shop == null)
		    {
		        _log.LogErrorFormat(SubTag, "couldn't find shop window");
		        return;   
		    }
		    
		    // The list instance itself is assigned, not a copy. An empty list is kept as it is,
		    // unlike the null set on shutdown.
		    shop.availableOnly = data.available;

		    actionEnd();
        }

        protected override void shutdownActions()
	    {
	        var shop = findShop();
	        if (shop != null)
	        {
	            shop.availableOnly = null;
	        }

	        base.shutdownActions();
	    }
	    
	    private Store.ShopWindow findShop()
	    {
	        var obj = Platform.SceneUtils.objectByNameFromAll("ShopWindow");
	        if (obj == null)
	            return null;
	        return obj.GetComponent<Store.ShopWindow>();
	    }
	}
}
