/*
 * Builds booster_buy and sends the booster id as a top-level field rather than in args.
 */
using UnityEngine;

namespace Data.Server.Game
{
    public class SMBoosterBuy : SMBase
    {
        public new const string CommandName = "booster_buy";
			
        public string id;

        public SMBoosterBuy(string id): base(CommandName)
        {
            this.id = id;
        }
    }
}
