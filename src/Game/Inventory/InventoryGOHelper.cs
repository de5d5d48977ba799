/*
 * Splits item ids of the form general:tier at the first colon: "gear:3" gives "gear" and "3".
 * Without a colon, GeneralId returns the whole id and TierId returns null.
 */
using System;

using Data.GameObjects;
using Data;

namespace Game.Inventory
{
    public static class Inventory
    {
        public static string GeneralId (String itemId)
        {
            var index = itemId.IndexOf (":");
            return index == -1 ? itemId : itemId.Substring (0, index);
        }

        public static string TierId (String itemId)
        {
            var index = itemId.IndexOf (":");
            return index == -1 ? null : itemId.Substring (index + 1);
        }
        
        public static string Booster = "booster";
        public static string Gear = "gear";
    }

    public class InventoryItemWrapper
    {
    	public string id;
    	public int count;
    }
}
