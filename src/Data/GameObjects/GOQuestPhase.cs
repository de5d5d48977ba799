using System.Collections.Generic;

namespace Data.GameObjects
{
    /// <summary>
    /// One node of a quest template: the actions run when it starts (init) and ends (exit), each
    /// kept under who runs them, "client" or "server".
    /// </summary>
    public class GOQuestPhase
    {
        public Dictionary<string, List<GOQuestActionData>> init;
        public Dictionary<string, List<GOQuestActionData>> exit;
        /// <summary>
        /// Input stays blocked while the node's completion is sent.
        /// </summary>
        public bool blockInput;
    }

    /// <summary>
    /// One action of a node. actionData is read from the file's positional form into the data
    /// class named by actionDataName.
    /// </summary>
    public class GOQuestActionData
    {
        public string actionId;
        public string actionDataName;
        public object actionData;
    }
}
