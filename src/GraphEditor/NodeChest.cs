/*
 * A chest node holding rewards, counters and a VIP multiplier type. Its copying constructor
 * rebuilds both lists element by element through Loot and VisualNodeCounter, so a clone shares no
 * list or entry with its source. Clone builds on that constructor, and both constructors set
 * nodeType to "chest".
 */
using System.Collections.Generic;
using UnityEngine;

namespace GraphEditor
{
    /// <summary>
    /// Node, have to be activated.
    /// </summary>
    [NodeProduct("chest")]
    public class NodeChest : Node
    {
        #region constants

        public const string NodeType = "chest";

        #endregion constants

        #region fields

        public List<Loot> rewards = new List<Loot>();

        public List<VisualNodeCounter> counters = new List<VisualNodeCounter>();

        public string vip_multiplier_type;

        #endregion fields

        #region constructors

        public NodeChest()
            : base()
        {
            nodeType = NodeType;
        }

        public NodeChest(NodeChest nodeChest)
            : base(nodeChest)
        {
            nodeType = NodeType;

            // Both source lists must be non-null.
            rewards = nodeChest.rewards.ConvertAll<Loot>(x => new Loot(x));
            counters = nodeChest.counters.ConvertAll<VisualNodeCounter>(x => new VisualNodeCounter(x));
            vip_multiplier_type = nodeChest.vip_multiplier_type;
        }

        #endregion constructors

        #region overriden

        public override object Clone()
        {
            return new NodeChest(this);
        }

        #endregion overriden
    }
}
