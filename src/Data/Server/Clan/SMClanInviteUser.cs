/*
 * Builds clan_invite; the user id passed in is sent under the key target_id as the only args
 * entry.
 */
using System.Collections.Generic;

namespace Data.Server.Clan
{
	public class SMClanInviteUser: SMBase
	{
		public new const string CommandName = "clan_invite";

		public readonly Dictionary<string, object> args;

		public SMClanInviteUser(string user_id): base(CommandName)
		{
			args = new Dictionary<string, object>();
			args.Add("target_id", user_id);
		}
	}
}
