/*
 * Message for the leave_private_room command, naming the room to leave.
 */
namespace Data.Server.Chat
{
	public class SMLeavePrivateRoom : SMChat
	{
		public const string CommandName = "leave_private_room";

		public string room_id;

		public SMLeavePrivateRoom(string room_id) : base(CommandName) {
			this.room_id = room_id;
		}
	}
}
