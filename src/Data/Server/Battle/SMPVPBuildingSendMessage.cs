/*
 * Message for the pvp_building_send_message command, carrying a building type and a message id;
 * answerByName is always true.
 */
namespace Data.Server.Battle
{
	public class SMPVPBuildingSendMessage : SMBase 
	{
		public const string CommandName = "pvp_building_send_message";

		public string type;
		public string message_id;

		public SMPVPBuildingSendMessage(string type, string message_id) : base(CommandName) {
			this.type = type;
			this.message_id = message_id;
		}

		public override bool answerByName {
			get {
				return true;
			}
		}
	}
}
