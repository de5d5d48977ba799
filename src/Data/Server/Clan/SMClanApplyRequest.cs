/*
 * Builds clan_apply_request; the constructor's user_id is sent under the key request_id, not
 * user_id, as the only args entry.
 */
using System.Collections.Generic;

namespace Data.Server.Clan
{
	public class SMClanApplyRequest: SMBase
	{
		public new const string CommandName = "clan_apply_request";

		public readonly Dictionary<string, object> args;

		public SMClanApplyRequest(string user_id): base(CommandName)
		{
			args = new Dictionary<string, object>();
			args.Add("request_id", user_id);
		}
	}
}
