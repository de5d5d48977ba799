/*
 * Builds quest_node_actions_complete with the quest id in id and the node name in node.
 */
namespace Data.Server.Quest
{
    public class SMQuestNodeComplete : SMBase {
        public new const string CommandName = "quest_node_actions_complete";

        public string id;
        public string node;

        public SMQuestNodeComplete(string questId, string questNode): base(CommandName)
        {
            id = questId;
            node = questNode;
        }
    }
}
