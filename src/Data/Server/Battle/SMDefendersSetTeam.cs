/*
 * Message for the defenders_set_team command, carrying a list of team member ids.
 */
using System.Collections.Generic;

namespace Data.Server.Battle
{
	public class SMDefendersSetTeam : SMBase 
	{
		public const string CommandName = "defenders_set_team";

		public readonly List<string> team = new List<string>();

		public SMDefendersSetTeam(List<string> ids) : base(CommandName) {
			// Copies the ids, so later changes to the caller's list are not sent; a null list
			// throws.
			team.AddRange(ids);
		}
	}
}
