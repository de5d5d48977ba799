/*
 * Builds view_direct_message and names the message by its string message_id field.
 */
namespace Data.Server.Game
{
    public class SMDirectMessageRead : SMBase {
        public new const string CommandName = "view_direct_message";

        public string message_id;

        public SMDirectMessageRead(string message_id) : base(CommandName) {
            this.message_id = message_id;
        }
    }
}
