/*
 * Condition node that reuses the fields and copying of NodeAction and differs only in its node
 * type string.
 */
namespace GraphEditor
{
    [NodeProduct(NodeType)]
    public class NodeCondition : NodeAction
    {
        public const string NodeType = "condition";

        public NodeCondition() : base()
        {
            nodeType = NodeType;
        }

        public NodeCondition(NodeCondition nodeCondition) : base(nodeCondition)
        {
            // Set again after the base copy, which assigns the action type string.
            nodeType = NodeType;
        }

        public override object Clone()
        {
            return new NodeCondition(this);
        }
    }
}
