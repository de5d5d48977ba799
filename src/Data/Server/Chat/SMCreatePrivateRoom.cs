/*
 * Message for the create_private_room command; target_id is kept as a string here, unlike the int
 * ids in the ban messages.
 */
namespace Data.Server.Chat
{
	public class SMCreatePrivateRoom : SMChat
	{
		public const string CommandName = "create_private_room";

		public string target_id;

		public SMCreatePrivateRoom(string target_id) : base(CommandName) {
			this.target_id = target_id;
		}
	}
}
