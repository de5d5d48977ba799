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
        /// Declared virtual rather than override, so it hides Node.Clone. A call through a Node
        /// reference uses Node's version.
        /// </summary>
        public virtual object Clone()
        {
            return new NodeQuestStartable(this);
        }
    }
}
