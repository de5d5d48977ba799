/*
 * Builds quest_cancel with the quest id as its only payload field.
 */
namespace Data.Server.Quest
{
    public class SMQuestCancel : SMBase {
        public new const string CommandName = "quest_cancel";

        public string id;

        public SMQuestCancel(string questId): base(CommandName)
        {
            id = questId;
        }
    }
}
