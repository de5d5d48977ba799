/*
 * Builds clan_reject_request; like clan_apply_request, it sends the given user id under the key
 * request_id.
 */
using System.Collections.Generic;

namespace Data.Server.Clan
{
	public class SMClanRejectRequest: SMBase
	{
		public new const string CommandName = "clan_reject_request";

		public readonly Dictionary<string, object> args;

		public SMClanRejectRequest(string user_id): base(CommandName)
		{
			args = new Dictionary<string, object>();
			args.Add("request_id", user_id);
		}
	}
}
