/*
 * Two messages, load_user_info and load_clan_info, that each send a list of ids under the "ids"
 * argument key.
 */
using System.Collections.Generic;

namespace Data.Server.Clan
{
	public class SMLoadUserInfo : SMBase
	{
		public const string CommandName = "load_user_info";

		public readonly Dictionary<string, object> args;

		public SMLoadUserInfo(List<string> user_id) : base(CommandName) {
			args = new Dictionary<string, object>();
			// Stores the caller's list itself, not a copy.
			args.Add("ids", user_id);
		}
	}

	public class SMLoadClanInfo : SMBase
	{
		public const string CommandName = "load_clan_info";

		public readonly Dictionary<string, object> args;

		public SMLoadClanInfo(List<string> user_id) : base(CommandName) {
			args = new Dictionary<string, object>();
			// Uses the same "ids" key; the list is stored as passed.
			args.Add("ids", user_id);
		}
	}
}
