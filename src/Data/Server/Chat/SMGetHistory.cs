/*
 * Message for the get_history command, asking for one numbered chunk of a room's history.
 */
namespace Data.Server.Chat
{
	public class SMGetHistory : SMChat
	{
		public const string CommandName = "get_history";

		public string room_id;
		public int chunk_id;

		public SMGetHistory(string room_id, int chunk_id) : base(CommandName) {
			this.room_id = room_id;
			this.chunk_id = chunk_id;
		}
	}
}
