/*
 * Message for the send_message command, carrying a room id and the message text unchanged.
 */
namespace Data.Server.Chat
{
	public class SMSendMessage : SMChat
	{
		public const string CommandName = "send_message";

		public string room_id;
		public string message;

		public SMSendMessage(string room_id, string message) : base(CommandName) {
			this.room_id = room_id;
			this.message = message;
		}
	}
}
