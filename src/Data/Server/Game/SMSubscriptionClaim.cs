/*
 * Builds subscription_claim and replaces the initial empty args with a one-entry dictionary
 * holding the identifier under ident.
 */
using System.Collections.Generic;

namespace Data.Server.Game
{
    public class SMSubscriptionClaim : SMBase {
        public new const string CommandName = "subscription_claim";

        public Dictionary<string, object> args = new Dictionary<string, object>();

        public SMSubscriptionClaim(string ident) : base(CommandName) {
            args = new Dictionary<string, object> {{"ident", ident}};
        }
    }
}
