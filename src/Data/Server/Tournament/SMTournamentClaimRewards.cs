/*
 * Builds tournament_claim_rewards and names the tournament by its string id field.
 */
namespace Data.Server.Tournament
{
	public class SMTournamentClaimRewards : SMBase
	{
		public new const string CommandName = "tournament_claim_rewards";

		public string id;

		public SMTournamentClaimRewards(string id): base(CommandName)
		{
			this.id = id;
		}
	}
}
