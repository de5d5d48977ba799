/*
 * Builds tech_tree_change_name; the constructor's shipName is sent under new_name as the only args
 * entry, with no length or empty checks.
 */
using System.Collections.Generic;

namespace Data.Server.Game.TechTree
{
    public class SMTechTreeChangeShipName : SMBase {
        public new const string CommandName = "tech_tree_change_name";

        public Dictionary<string, object> args = new Dictionary<string, object>();

        public SMTechTreeChangeShipName(string shipName) : base(CommandName) {
            args = new Dictionary<string, object> {{"new_name", shipName}};
        }
    }
}
