/*
 * Builds hero_consume_inventory: the receiving hero goes into id, the item name into inventory and
 * the item number into n.
 */
namespace Data.Server.Game
{
    public class SMHeroConsumeItem: SMBase
    {
        public new const string CommandName = "hero_consume_inventory";

        public string id;
        public string inventory;
        public int n;

        public SMHeroConsumeItem(string receiver, string itemName, int itemNumber): base(CommandName)
        {
            id = receiver;
            inventory = itemName;
            n = itemNumber;
        }
    }
}
