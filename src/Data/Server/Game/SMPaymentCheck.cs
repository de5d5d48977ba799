/*
 * A payment_check command with no arguments; only the base command name is set.
 */
namespace Data.Server.Game
{
    public class SMPaymentCheck : SMBase {
        public new const string CommandName = "payment_check";

        public SMPaymentCheck(): base(CommandName)
        {
        }
    }
}
