/*
 * Builds tournament_enter with the tournament id as its one field.
 */
namespace Data.Server.Tournament
{
	public class SMTournamentEnter : SMBase
	{
		public new const string CommandName = "tournament_enter";

		public string id;

		public SMTournamentEnter(string id): base(CommandName)
		{
			this.id = id;
		}
	}
}
