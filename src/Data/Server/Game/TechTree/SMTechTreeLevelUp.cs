/*
 * Builds tech_tree_level_up with args holding the buff name under buff, the same shape that
 * tech_tree_unlock_buff uses.
 */
using System.Collections.Generic;

namespace Data.Server.Game.TechTree
{
    public class SMTechTreeLevelUp : SMBase
    {
        public new const string CommandName = "tech_tree_level_up";
			
        public Dictionary<string, object> args = new Dictionary<string, object>();

        public SMTechTreeLevelUp(string buffName) : base(CommandName)
        {
            args = new Dictionary<string, object>
                {{
                    "buff",
                    buffName
                }};
        }
    }
}
