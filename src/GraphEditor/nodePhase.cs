/*
 * Phase node that holds lists of requirements and goals plus an input-blocking flag, all copied by
 * Clone.
 */
using System.Collections.Generic;

namespace GraphEditor
{
	[NodeProduct(NodeType)]
	public class NodePhase : Node
	{
		public const string NodeType = "phase";

		public List<QuestRequirements> requirements = new List<QuestRequirements>();
		public List<QuestRequirements> goals = new List<QuestRequirements>();
		public bool blockInput;

		public NodePhase()
		{
            nodeType = NodeType;
        }

        public NodePhase(NodePhase nodePhase) : base(nodePhase)
        {
            nodeType = NodeType;

            // ConvertAll with the copy constructor gives the clone its own QuestRequirements
            // objects, so edits to one node's rows don't show in the other.
            requirements = nodePhase.requirements.ConvertAll(x => new QuestRequirements(x));
            goals = nodePhase.goals.ConvertAll(x => new QuestRequirements(x));
            blockInput = nodePhase.blockInput;
        }

        public override object Clone()
        {
			return new NodePhase(this);
        }
	}
}
