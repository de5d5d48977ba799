/*
 * A node holding a submission id and a list of counters. The copying constructor copies the id and
 * rebuilds the counter list element by element, so a clone shares no counter with its source. Both
 * constructors set nodeType to "submission", matching its NodeProduct name.
 */
using System.Collections.Generic;
using UnityEngine;
namespace GraphEditor
{
    /// <summary>
    /// Node, signing on happened.
    /// </summary>
    [NodeProduct("submission")]
    public class NodeSubmission : Node
    {
        public const string NodeType = "submission";

        public string submission_id;
        public List<VisualNodeCounter> counters = new List<VisualNodeCounter>();

        public NodeSubmission()
            : base()
        {
            nodeType = NodeType;
        }

        public NodeSubmission(NodeSubmission nodeSubmission)
            : base(nodeSubmission)
        {
            nodeType = NodeType;
            submission_id = nodeSubmission.submission_id;
            counters = nodeSubmission.counters.ConvertAll<VisualNodeCounter>(x => new VisualNodeCounter(x));
        }

        public override object Clone()
        {
            return new NodeSubmission(this);
        }
    }
}
