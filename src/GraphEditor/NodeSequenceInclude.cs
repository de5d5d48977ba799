/*
 * A node that names another sequence by string in sequenceName. Both constructors set nodeType to
 * "include", matching its NodeProduct name. The copying constructor also copies sequenceName, and
 * Clone goes through it, so a clone refers to the same sequence by name.
 */
using UnityEngine;

namespace GraphEditor
{
    /// <summary>
    /// Node, with adjancent sequence.
    /// </summary>
    [NodeProduct("include")]
    public class NodeSequenceInclude : Node
    {
        #region constants

        public const string NodeType = "include";

        #endregion constants

        #region fields

        public string sequenceName;

        #endregion fields

        #region constructors

        public NodeSequenceInclude()
            : base()
        {
            nodeType = NodeType;
        }

        public NodeSequenceInclude(NodeSequenceInclude node)
            : base(node)
        {
            nodeType = NodeType;
            sequenceName = node.sequenceName;
        }

        #endregion constructors

        #region overriden

        public override object Clone()
        {
            return new NodeSequenceInclude(this);
        }

        #endregion overriden
    }
}
