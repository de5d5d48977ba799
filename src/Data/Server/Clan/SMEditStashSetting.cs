/*
 * Builds clan_stash_edit_settings with one float for each clan rank.
 */
using System.Collections.Generic;

namespace Data.Server.Clan
{
	public class SMEditStashSetting: SMBase
	{
		public new const string CommandName = "clan_stash_edit_settings";

		public readonly Dictionary<string, object> args;

		public SMEditStashSetting(float clan_leader, float clan_assistant, float clan_officer, float clan_member): base(CommandName)
		{
			args = new Dictionary<string, object>();
			args.Add("clan_leader", clan_leader);
			// The clan_assistant parameter is sent under the key clan_first_assistant; the other
			// three keys match their parameter names.
			args.Add("clan_first_assistant", clan_assistant);
			args.Add("clan_officer", clan_officer);
			args.Add("clan_member", clan_member);
		}
	}
}
