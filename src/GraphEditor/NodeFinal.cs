/*
 * A node with no data beyond Node's. Both constructors set nodeType to "final", matching its
 * NodeProduct name, and Clone returns a NodeFinal through the copying constructor.
 */
using UnityEngine;

namespace GraphEditor
{
    /// <summary>
    /// Node, end of quest.
    /// </summary>
    [NodeProduct("final")]
    public class NodeFinal : Node
    {
        #region constants

        public const string NodeType = "final";

        #endregion constants

        #region constructors

        public NodeFinal()
            : base()
        {
            nodeType = NodeType;
        }

        public NodeFinal(NodeFinal nodeFinal)
            : base(nodeFinal)
        {
            nodeType = NodeType;
        }

        #endregion constructors

        #region overriden

        public override object Clone()
        {
            return new NodeFinal(this);
        }

        #endregion overriden
    }
}
