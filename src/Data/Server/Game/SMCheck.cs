/*
 * Builds a generic check command whose args hold only the requested type string; the constructor
 * replaces the field's initial empty dictionary.
 */
using System.Collections.Generic;

namespace Data.Server.Game
{
    public class SMCheck : SMBase
    {
        public new const string CommandName = "check";
			
        public Dictionary<string, object> args = new Dictionary<string, object>();

        public SMCheck(string type) : base(CommandName)
        {
            args = new Dictionary<string, object>
                {{
                    "type",
                    type
                }};
        }
    }
}
