/*
 * Base class for graph editor nodes: a position, a type name, a name, and an initial flag that
 * defaults to true. Subclasses override Clone to call their own copying constructor, so cloning
 * through a Node reference keeps the subtype.
 */
using UnityEngine;
using System;
using Data;

namespace GraphEditor
{
    /// <summary>
    /// Common node class.
    /// </summary>
    [Serializable]
    public class Node : ICloneable
    {
        public Position2D position = new Position2D();
        public string nodeType;
        public string name;
        public bool isInitial = true;

        public Node()
        {
        }

        public Node(Node node)
        {
            // Builds a new Position2D instead of reusing the source's reference.
            position = new Position2D(node.position);
            nodeType = node.nodeType;
            name = node.name;
            isInitial = node.isInitial;
        }

        public virtual object Clone()
        {
            Node _obj = new Node(this);
            return _obj;
        }
    }
}
