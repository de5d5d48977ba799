/*
 * Builds tech_tree_buy_new_ship and sends the chosen ship identifier under new_ident as the only
 * entry in args.
 */
using System.Collections.Generic;

namespace Data.Server.Game.TechTree
{
    public class SMTechTreeBuyNewShip : SMBase {
        public new const string CommandName = "tech_tree_buy_new_ship";

        public Dictionary<string, object> args = new Dictionary<string, object>();

        public SMTechTreeBuyNewShip(string shipName) : base(CommandName) {
            args = new Dictionary<string, object> {{"new_ident", shipName}};
        }
    }
}
