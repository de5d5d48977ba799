/*
 * Message for the clan_edit_settings command; it sends the same ClanCreateParams as creation.
 */
namespace Data.Server.Clan
{
	public class SMClanEdit : SMBase
	{
		public const string CommandName = "clan_edit_settings";

		public ClanCreateParams args;

		public SMClanEdit(ClanCreateParams args) : base(CommandName) {
			this.args = args;        
		}
	}
}
