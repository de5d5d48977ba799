/*
 * Builds the user_search command: page is always sent, while rating, power, is_not_clan_member and
 * name go into args only when they are set.
 */
using System.Collections.Generic;

namespace Data.Server.Clan
{
	public class SMCPlayersSearch: SMBase
	{
		public new const string CommandName = "user_search";

		public readonly Dictionary<string, object> args;

		public SMCPlayersSearch(int rating, int power, int page, string name, int notMember): base(CommandName)
		{
			args = new Dictionary<string, object>();
			args.Add("page", page);

			// Zero or negative filters are dropped, so rating 0 sends no rating key.
			if (rating > 0)
			{
				args.Add("rating", rating);
			}

			if (power > 0)
			{
				args.Add("power", power);
			}

			if (notMember > 0)
			{
				args.Add("is_not_clan_member", notMember);
			}

			if (!string.IsNullOrEmpty(name))
			{
				args.Add("name", name);
			}
		}
	}
}
