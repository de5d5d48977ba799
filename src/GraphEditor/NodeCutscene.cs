/*
 * Cutscene nodes. NodeCutsceneBase declares getShotBase so that code can reach a node's shot
 * through the base type, and NodeCutscene answers with its SequenceShot field. NodeCutscene's
 * copying constructor builds a new SequenceShot from the source's, and Clone builds on that
 * constructor.
 */
using UnityEngine;

namespace GraphEditor
{
    public abstract class NodeCutsceneBase : Node
    {
        public abstract SequenceShotBase getShotBase();
        /// <summary>
        /// These constructors set no nodeType; each concrete subclass must set its own, as
        /// NodeCutscene does with "cutscene".
        /// </summary>
        public NodeCutsceneBase() { }
        public NodeCutsceneBase(NodeCutsceneBase baseNodeCutscene) : base(baseNodeCutscene) { }
    }

    /// <summary>
    /// Node, content of which is cutscene GO's.
    /// </summary>
    [NodeProduct("cutscene")]
    public class NodeCutscene : NodeCutsceneBase
    {
        #region constants

        public const string NodeType = "cutscene";

        #endregion constants

        #region fields

        public SequenceShot shot = new SequenceShot();

        #endregion fields

        #region constructors

        public NodeCutscene() : base()
        {
            nodeType = NodeType;
        }

        public NodeCutscene(NodeCutscene nodeCutscene) : base(nodeCutscene)
        {
            nodeType = NodeType;
            shot = new SequenceShot(nodeCutscene.shot);
        }

        #endregion constructors

        #region overriden

        public override object Clone()
        {
            return new NodeCutscene(this);
        }

        public override SequenceShotBase getShotBase()
        {
            return shot;
        }

        #endregion overriden
    }
}
