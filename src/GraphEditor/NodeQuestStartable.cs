using System;
using UnityEngine;

namespace GraphEditor
{
    /// <summary>
    /// Node, wich can start quest.
    /// </summary>
    [Serializable]
    public class NodeQuestStartable : Node
    {
        public string initial_quest;

        public NodeQuestStartable()
            : base()
        {
        }

        public NodeQuestStartable(NodeQuestStartable node)
            : base(node)
        {
            initial_quest = node.initial_quest;
        }

        /// <summary>
        /// Overrides Node.Clone, so a call through a Node
        /// reference uses this version.
        /// </summary>
        public override object Clone()
        {
            return new NodeQuestStartable(this);
        }
    }
}
