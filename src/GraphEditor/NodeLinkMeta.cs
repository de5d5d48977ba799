/*
 * Holds a link's Requirement, created up front so that a new instance always has one.
 */
using UnityEngine;

namespace GraphEditor
{
    public class NodeLinkMeta
    {
        public Game.Requirements.Requirement requirements = new Game.Requirements.Requirement();
    }
}
