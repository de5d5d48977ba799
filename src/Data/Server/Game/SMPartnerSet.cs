/*
 * Builds service_set_partner and sends one partner string as a top-level field of the command.
 */
namespace Data.Server.Game
{
    public class SMPartnerSet : SMBase {
        public new const string CommandName = "service_set_partner";

        public string partner;

        public SMPartnerSet(string partner): base(CommandName)
        {
            this.partner = partner;
        }
    }
}
