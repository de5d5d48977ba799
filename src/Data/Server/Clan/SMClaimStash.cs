/*
 * A clan_stash_claim_salary command with no arguments; only the base name is set.
 */
namespace Data.Server.Clan
{
	public class SMClaimStash: SMBase
	{
		public new const string CommandName = "clan_stash_claim_salary";

		public SMClaimStash(): base(CommandName)
		{
			
		}
	}
}
