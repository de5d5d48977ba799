/*
 * Message for the clan_get_board command, with no arguments.
 */
namespace Data.Server.Clan
{
	public class SMGetClanBoard : SMBase
	{
		public const string CommandName = "clan_get_board";

		public SMGetClanBoard() : base(CommandName) {
		}
	}
}
