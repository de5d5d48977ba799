/*
 * A chest node with a count that defaults to 1, two Loot lists (rewards and inventory), counters,
 * a VIP multiplier type, and a gold range given by start and end ints. Clone goes through the
 * copying constructor, so a cloned node has its own lists and entries, and edits to it leave the
 * source intact.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GraphEditor
{
    /// <summary>
    /// Node, have to be activated.
    /// </summary>
    [NodeProduct("multi_chest")]
    public class NodeMultiChest : Node
    {
        #region constants

        public const string NodeType = "multi_chest";

        #endregion constants

        #region fields

        public int count = 1;

        public List<Loot> rewards = new List<Loot>();

        public List<Loot> inventory = new List<Loot>();

        public List<VisualNodeCounter> counters = new List<VisualNodeCounter>();

        public string vip_multiplier_type;

        public int random_gold_range_start;

        public int random_gold_range_end;

        #endregion fields

        #region constructors

        public NodeMultiChest()
            : base()
        {
            nodeType = NodeType;
        }

        /// <summary>
        /// Rewards, inventory and counters are copied per element, together with count and the gold range bounds.
        /// </summary>
        public NodeMultiChest(NodeMultiChest nodeMultiChest)
            : base(nodeMultiChest)
        {
            // Set again after the base copy, so the clone reads "multi_chest".
            nodeType = NodeType;

            count = nodeMultiChest.count;
            // All three source lists must be non-null, since ConvertAll is called on each of them
            // directly.
            rewards = nodeMultiChest.rewards.ConvertAll<Loot>(x => new Loot(x));
            inventory = nodeMultiChest.inventory.ConvertAll<Loot>(x => new Loot(x));
            counters = nodeMultiChest.counters.ConvertAll<VisualNodeCounter>(x => new VisualNodeCounter(x));
            vip_multiplier_type = nodeMultiChest.vip_multiplier_type;
            
            random_gold_range_start = nodeMultiChest.random_gold_range_start;
            random_gold_range_end = nodeMultiChest.random_gold_range_end;
        }

        #endregion constructors

        #region overriden

        public override object Clone()
        {
            return new NodeMultiChest(this);
        }

        #endregion overriden
    }
}
