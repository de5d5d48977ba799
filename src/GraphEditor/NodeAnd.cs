/*
 * A node with no data of its own. Both constructors set nodeType to "and", matching its
 * NodeProduct name, and Clone goes through the copying constructor, so a clone stays a NodeAnd.
 */
using UnityEngine;

namespace GraphEditor
{
    [NodeProduct("and")]
    public class NodeAnd : Node
    {
        #region constants

        public const string NodeType = "and";

        #endregion constants

        #region constructors

        public NodeAnd()
            : base()
        {
            nodeType = NodeType;
        }

        public NodeAnd(NodeAnd nodeAnd)
            : base(nodeAnd)
        {
            nodeType = NodeType;
        }

        #endregion constructors

        #region overriden

        public override object Clone()
        {
            return new NodeAnd(this);
        }

        #endregion overriden
    }
}
