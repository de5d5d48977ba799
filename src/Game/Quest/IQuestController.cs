using System;

namespace Game.Quest
{
    /// <summary>
    /// Runs the client actions of quest nodes that the game model asks for.
    /// </summary>
    public interface IQuestController
    {
        /// <summary>
        /// Quest id and node id of each node whose actions are done.
        /// </summary>
        event Action<string, string> onNodeComplete;

        void init(QuestActionsFactory actionsFactory);
        void shutdown();
        void executeNode(string questId, string nodeId, string phaseState);
        void completeAllQuestNodes(string questId);
    }
}
