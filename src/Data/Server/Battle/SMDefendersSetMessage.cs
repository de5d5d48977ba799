/*
 * Message for the defenders_set_message command, carrying a single message id.
 */
namespace Data.Server.Battle
{
	public class SMDefendersSetMessage : SMBase 
	{
		public const string CommandName = "defenders_set_message";

		public string message_id;
	
		public SMDefendersSetMessage(string message_id) : base(CommandName) {
			this.message_id = message_id;
		}
	}
}
