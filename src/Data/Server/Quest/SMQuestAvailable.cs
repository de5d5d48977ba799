/*
 * Builds quest_available and carries one quest id in the top-level id field.
 */
namespace Data.Server.Quest
{
    public class SMQuestAvailable : SMBase {
        public new const string CommandName = "quest_available";

        public string id;

        public SMQuestAvailable(string questId): base(CommandName)
        {
            id = questId;
        }
    }
}
