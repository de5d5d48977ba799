/*
 * Builds tech_tree_unlock_buff; its args carry only the buff name under buff, the same shape as
 * tech_tree_level_up.
 */
using System.Collections.Generic;

namespace Data.Server.Game.TechTree
{
    public class SMTechTreeUnlockBuff : SMBase {
        public new const string CommandName = "tech_tree_unlock_buff";
			
        public Dictionary<string, object> args = new Dictionary<string, object>();

        public SMTechTreeUnlockBuff(string buffName) : base(CommandName)
        {
            args = new Dictionary<string, object>
                {{
                    "buff",
                    buffName
                }};
        }
    }
}
