/*
 * Node that names a special action by a type string only; Clone copies the base node and that
 * string.
 */
namespace GraphEditor
{
    [NodeProduct(NodeType)]
    public class NodeSpecialAction : Node
    {
        public const string NodeType = "special_action";

        public string actionType;

        public NodeSpecialAction()
        {
            nodeType = NodeType;
        }

        public NodeSpecialAction(NodeSpecialAction nodeAction) : base(nodeAction)
        {
            nodeType = NodeType;
            actionType = nodeAction.actionType;
        }

        public override object Clone()
        {
            return new NodeSpecialAction(this);
        }
    }
}
