/*
 * Builds quest_activate and stores the quest id in the top-level id field.
 */
namespace Data.Server.Quest
{
    public class SMQuestActivate : SMBase {
        public new const string CommandName = "quest_activate";

        public string id;

        public SMQuestActivate(string questId): base(CommandName)
        {
            id = questId;
        }
    }
}
