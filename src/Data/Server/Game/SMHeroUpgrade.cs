/*
 * Builds hero_upgrade with the receiving hero's id and a paid flag taken from isPaid.
 */
namespace Data.Server.Game
{
    public class SMHeroUpgrade : SMBase {
        public new const string CommandName = "hero_upgrade";

        public string id;
        public bool paid;

        public SMHeroUpgrade(string receiver, bool isPaid): base(CommandName)
        {
            id = receiver;
            paid = isPaid;
        }
    }
}
