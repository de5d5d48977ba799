/*
 * Message for the clan_destroy command, with no arguments.
 */
namespace Data.Server.Clan
{
	public class SMClanDestroy : SMBase
	{
		public const string CommandName = "clan_destroy";

		public SMClanDestroy() : base(CommandName) {
		}
	}
}
