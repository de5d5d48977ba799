/*
 * Builds clan_war_cancel_battle with a one-entry args dictionary holding battle_id; args here is
 * not readonly, so it can be replaced after construction.
 */
using System.Collections.Generic;

namespace Data.Server.Clan
{
    public class SMClanWarCancelBattle : SMBase
    {
        public new const string CommandName = "clan_war_cancel_battle";
			
        public Dictionary<string, object> args;

        public SMClanWarCancelBattle(string battleId) : base(CommandName)
        {
            args = new Dictionary<string, object>
                {{
                    "battle_id",
                    battleId
                }};
        }
    }
}
