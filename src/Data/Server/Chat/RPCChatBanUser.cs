/*
 * Chat moderation messages built on SMChat: one bans a user in a room for a duration, and one
 * unbans a user. SMUnbanUserWithRoomID reuses the unban command name and target id and only adds
 * room_id.
 */
namespace Data.Server.Chat
{
	public class SMBanUser : SMChat
	{
		public const string CommandName = "ban_user_on_chat";

		public string room_id;
		public int target_id;
		public long duration;

		public SMBanUser(string room_id, int target_id, long duration) : base(CommandName) {
			this.room_id = room_id;
			this.target_id = target_id;
			this.duration = duration;
		}
	}

	public class SMUnbanUser : SMChat
	{
		public const string CommandName = "unban_user_on_chat";

		public int target_id;

		public SMUnbanUser(int target_id) : base(CommandName) {
			this.target_id = target_id;
		}
	}

	/// <summary>
	/// Has no command name of its own, so it is sent as unban_user_on_chat with room_id as an extra
	/// field.
	/// </summary>
	public class SMUnbanUserWithRoomID : SMUnbanUser
	{
		public string room_id;

		public SMUnbanUserWithRoomID(string room_id, int target_id) : base(target_id) {
			this.room_id = room_id;
		}
	}
}
