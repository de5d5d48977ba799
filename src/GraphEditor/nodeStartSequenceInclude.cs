/*
 * Node that marks a start include and has no fields beyond its type; Clone copies the base node
 * and sets the type again.
 */
namespace GraphEditor
{
    [NodeProduct(NodeType)]
    public class NodeStartSequenceInclude : Node
    {
        public const string NodeType = "start_include";

        public NodeStartSequenceInclude()
        {
            nodeType = NodeType;
        }

        public NodeStartSequenceInclude(NodeStartSequenceInclude node) : base(node)
        {
            nodeType = NodeType;
        }

        public override object Clone()
        {
            return new NodeStartSequenceInclude(this);
        }
    }
}
