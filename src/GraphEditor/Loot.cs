/*
 * Editor data for node rewards and counters. Loot describes one reward entry, and its chance
 * defaults to 1. The two static arrays hold type name strings; every currency type also appears in
 * lootTypes, which adds the stash and inventory entries. VisualNodeCounter pairs a counter type
 * with a value, and InventoryLoot pairs an inventory name with a count. Node classes copy their
 * lists of Loot and VisualNodeCounter through the copying constructors here.
 */
namespace GraphEditor
{
    /// <summary>
    /// Class with lots.
    /// </summary>
    public class Loot
    {
        /// <summary>
        /// static readonly fixes only the reference; the array elements can still be overwritten.
        /// </summary>
        public static readonly string[] currencyTypes = new string[] {
            "gold",
            "premium",
            "exp",
            "vip_points",
            "battle_points",
            "autobattle_points",
			"tech_points"
        };

        public static readonly string[] lootTypes = new string[]
        {
            "gold",
            "premium",
            "exp",
            "vip_points",
            "stash",
            "stash_apply",
            "inventory",
            "inventory_start",
            "inventory_end",
            "battle_points",
            "autobattle_points",
			"tech_points"
        };
        public string itemName;
        public int count;
        public string inventoryName;
        public string stashName;
        public float chance = 1f;

        public Loot()
        {
        }

        public Loot(Loot loot)
        {
            // Copies all five fields, so node lists of Loot can be duplicated element by element.
            itemName = loot.itemName;
            count = loot.count;
            chance = loot.chance;
            inventoryName = loot.inventoryName;
            stashName = loot.stashName;
        }
    }

    /// <summary>
    /// Class for counters.
    /// </summary>
    public class VisualNodeCounter
    {
        public enum CounterEditType
        {
            list,
            manual
        }

        /// <summary>
        /// A new counter starts as list, the enum's first value.
        /// </summary>
        public CounterEditType editType;
        public string counterType;
        public int value;

        public VisualNodeCounter()
        {
        }

        public VisualNodeCounter(VisualNodeCounter visualNodeCounter)
        {
            counterType = visualNodeCounter.counterType;
            value = visualNodeCounter.value;
        }
    }

    /// <summary>
    /// This class represent what inventory have to be added to user and count of it.
    /// </summary>
    public class InventoryLoot
    {
        public string inventoryName;
        public int inventoryCount;
    }
}
