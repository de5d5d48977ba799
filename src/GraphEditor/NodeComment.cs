/*
 * A comment node with two corner positions, encloseMinPose and encloseMaxPose, which have no
 * initializer. The copying constructor assigns both positions straight from the source, whereas
 * Node's own position is rebuilt with new Position2D. Clone builds on that constructor.
 */
using UnityEngine;
using Data;

namespace GraphEditor
{
    /// <summary>
    /// Node with comment
    /// </summary>
	[NodeProduct("comment")]
    public class NodeComment : Node
    {
        #region constants

        public const string NodeType = "comment";

        #endregion constants

        #region fields

        public Position2D encloseMinPose;

        public Position2D encloseMaxPose;

        #endregion fields

        #region constructors

        public NodeComment()
            : base()
        {
            nodeType = NodeType;
        }

        public NodeComment(NodeComment node)
            : base(node)
        {
            nodeType = NodeType;
            encloseMinPose = node.encloseMinPose;
            encloseMaxPose = node.encloseMaxPose;
        }

        #endregion constructors

        #region overriden

        public override object Clone()
        {
            return new NodeComment(this);
        }

        #endregion overriden
    }
}
