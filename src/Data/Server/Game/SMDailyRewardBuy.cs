/*
 * Builds daily_reward_buy with a single string in the generic top-level value field.
 */
namespace Data.Server.Game
{
    public class SMDailyRewardBuy : SMBase
    {
        public new const string CommandName = "daily_reward_buy";

        public string value;
        public SMDailyRewardBuy(string value): base(CommandName)
        {
            this.value = value;
        }
    }
}
