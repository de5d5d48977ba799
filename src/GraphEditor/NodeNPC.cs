/*
 * A node that carries only a list of counters. The copying constructor rebuilds that list element
 * by element, so a clone has its own counters, and both constructors set nodeType to "npc" to
 * match its NodeProduct name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GraphEditor
{
    [NodeProduct("npc")]
    public class NodeNPC : Node
    {
        public const string NodeType = "npc";

        public List<VisualNodeCounter> counters = new List<VisualNodeCounter>();

        public NodeNPC()
            : base()
        {
            nodeType = NodeType;
        }

        public NodeNPC(NodeNPC nodeNPC)
            : base(nodeNPC)
        {
            nodeType = NodeType;
            counters = nodeNPC.counters.ConvertAll<VisualNodeCounter>(x => new VisualNodeCounter(x));
        }

        public override object Clone()
        {
            return new NodeNPC(this);
        }
    }
}
