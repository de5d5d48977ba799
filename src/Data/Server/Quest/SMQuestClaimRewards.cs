/*
 * Builds quest_claim_rewards; the quest id goes into id as the only extra field.
 */
namespace Data.Server.Quest {
    public class SMQuestClaimRewards : SMBase {
        public new const string CommandName = "quest_claim_rewards";

        public string id;

        public SMQuestClaimRewards(string questId) : base(CommandName) {
            id = questId;
        }
    }
}
