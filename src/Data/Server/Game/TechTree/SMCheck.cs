/*
 * Builds the check command with its type fixed to tech_tree, so it takes no arguments; it shares
 * the name SMCheck with the version in Data.Server.Game.
 */
using System.Collections.Generic;

namespace Data.Server.Game.TechTree
{
    public class SMCheck : SMBase
    {
        public new const string CommandName = "check";
			
        public Dictionary<string, object> args = new Dictionary<string, object>();

        public SMCheck() : base(CommandName)
        {
            args = new Dictionary<string, object>
                {{
                    "type",
                    "tech_tree"
                }};
        }
    }
}
