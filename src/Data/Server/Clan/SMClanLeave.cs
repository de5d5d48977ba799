/*
 * Message for the clan_leave command, with no arguments.
 */
namespace Data.Server.Clan
{
	public class SMClanLeave : SMBase
	{
		public const string CommandName = "clan_leave";

		public SMClanLeave() : base(CommandName) {
		}
	}
}
