/*
 * Adds a from-to item id entry to the shop window's swapItems dictionary and removes it again on
 * shutdown. The shop is looked up by the GameObject name ShopWindow, once in Execute and again in
 * shutdownActions. Removal therefore happens only if such a window can still be found then. The
 * first swap recorded for a from id wins; later attempts with the same from id only log.
 */
using System.Collections.Generic;
using System.Linq;
using Data;
using Data.Settings;
using GameGUI;
using GameGUI.Windows.PVPBuilding;
using UnityEngine;

namespace Game.Quest
{
    [ActionData("swap_shop_items", "Swap/Shop Items", "")]
    public class SwapShopItemActionData : BaseActionData
    {
        [ActionField("From id:")]
        public string from;
        [ActionField("To id:", 1)]
        public string to;

        public override QuestActionType actionType
        {
            get { return QuestActionType.client; }
        }

        public override bool isActionAutoEnd
        {
            get { return false; }
        }
    }

    [ActionAttribute("swap_shop_items")]
    public class SwapShopItemAction : BaseAction
    {
	    public SwapShopItemAction(ILog log):base(log)
	    {
	    }
	    
		public override void Execute(object actionData)
		{
		    base.Execute(actionData);
            
            var data = actionData as SwapShopItemActionData;

		    var shop = findShop();
		    if (shop == null)
		    {
		        _log.LogErrorFormat(SubTag, "couldn't find shop window");
		        return;   
		    }
		    
		    // The dictionary is created here when the shop has none yet.
		    shop.swapItems = shop.swapItems ?? new Dictionary<string, string>();
		    var swapItems = shop.swapItems;
		    
            var from = data.from;
		    var to = data.to;
		    
		    // Example: with A already mapped to B, an action swapping A to C logs the existing
		    // mapping and leaves A mapped to B.
		    if (!swapItems.ContainsKey(from))
		    {
		        swapItems.Add(@from, to);
		        _log.LogFormat(LogTag, "item '{0}' swapped to '{1}'", @from, to);
            }
		    else
		    {
		        _log.LogFormat(LogTag, "item '{0}' is already swapped to '{1}'; was trying to swap for '{2}'", @from, swapItems[@from], to);
            }

		    actionEnd();
		}

	    protected override void shutdownActions()
	    {
	        var shop = findShop();
	        if (shop != null)
	        {
	            var data = _actionData as SwapShopItemActionData;
	            // Removal is by from id only, regardless of which action added the entry or what
	            // it maps to.
	            if (shop.swapItems != null && shop.swapItems.ContainsKey(data.from))
	            {
	                shop.swapItems.Remove(data.from);
	            }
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
