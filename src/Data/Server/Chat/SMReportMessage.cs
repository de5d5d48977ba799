/*
 * Message for the report_chat_message command, naming a room and two int values, chunk and
 * chunk_ident.
 */
namespace Data.Server.Chat
{
	public class SMReportMessage : SMChat
	{
		public const string CommandName = "report_chat_message";

		public string room_id;
		public int chunk;
		public int chunk_ident;

		public SMReportMessage(string room_id, int chunk, int chunk_ident) : base(CommandName) {
			this.room_id = room_id;
			this.chunk = chunk;
			this.chunk_ident = chunk_ident;
		}
	}
}
