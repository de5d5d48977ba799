/*
 * Builds the same check command as SMCheck, but adds an ids list to args beside type. The list
 * reference itself is stored, so later changes to that list are visible through args.
 */
using System.Collections.Generic;

namespace Data.Server.Game
{
    public class SMCheckWithIDs : SMBase
    {
        public new const string CommandName = "check";
			
        public Dictionary<string, object> args = new Dictionary<string, object>();

        public SMCheckWithIDs(string type, List<string> ids) : base(CommandName)
        {
            args = new Dictionary<string, object>
                {
                    {
                        "type",
                        type
                    },
                    {
                        "ids",
                        ids
                    }
                };
        }
    }
}
