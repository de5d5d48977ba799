/*
 * A clan_get_candidates command with no arguments; the base name is its whole payload.
 */
namespace Data.Server.Clan
{
	public class SMGetClanCandidates : SMBase
	{
		public new const string CommandName = "clan_get_candidates";
		
		public SMGetClanCandidates(): base(CommandName)
		{
			
		}
	}
}
