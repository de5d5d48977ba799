/*
 * A quest_daily_restart command with no arguments; the base name alone forms the payload.
 */
namespace Data.Server.Quest
{
    public class SMDailyQuestsReset : SMBase
    {
        public new const string CommandName = "quest_daily_restart";
			
        public SMDailyQuestsReset(): base(CommandName) {}
    }
}
