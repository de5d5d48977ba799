/*
 * Builds hero_task_claim_rewards and identifies the task by its string task_id field.
 */
namespace Data.Server.Game
{
    public class SMHeroTaskClaim : SMBase {
        public new const string CommandName = "hero_task_claim_rewards";

        public string task_id;

        public SMHeroTaskClaim(string task_id): base(CommandName)
        {
            this.task_id = task_id;
        }
    }
}
