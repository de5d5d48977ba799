/*
 * Graph node that carries one action object and its type name; Clone deep-copies the node through
 * the copy constructor.
 */
namespace GraphEditor
{
    [NodeProduct(NodeType)]
    public class NodeAction : Node
    {
        public const string NodeType = "action";

        public object action;
        public string actionType;

        public NodeAction()
        {
            nodeType = NodeType;
        }

        public NodeAction(NodeAction nodeAction) : base(nodeAction)
        {
            nodeType = NodeType;
            actionType = nodeAction.actionType;
            // The action must be a Game.Quest.BaseActionData; otherwise the as-cast yields null
            // and the Clone call throws.
            action = (nodeAction.action as Game.Quest.BaseActionData).Clone();
        }

        public override object Clone()
        {
            return new NodeAction(this);
        }
    }
}
