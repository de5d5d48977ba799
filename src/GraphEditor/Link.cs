/*
 * A serializable link to another node, given by an index and a socket name. Clone returns a new
 * Link with both fields, so changing the clone leaves the source untouched.
 */
using System;

namespace GraphEditor
{
    /// <summary>
    /// Link to next Node.
    /// </summary>
    [Serializable]
    public class Link : ICloneable
    {
        public int nodeIndex;
        public string socket;

        public object Clone()
        {
            Link obcect = new Link();
            obcect.nodeIndex = nodeIndex;
            obcect.socket = socket;
            return obcect;
        }
    }
}
