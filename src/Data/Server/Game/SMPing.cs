/*
 * A ping command with no arguments; the payload is just the base name.
 */
namespace Data.Server.Game
{
    public class SMPing : SMBase
    {
        public new const string CommandName = "ping";

        public SMPing(): base(CommandName)
        {
        }
    }
}
