/*
 * Builds gear_craft; the integer tier is stored as its decimal string, so tier 3 is sent as "3".
 */
namespace Data.Server.Game
{
    public class SMGearCraft : SMBase
    {
        public new const string CommandName = "gear_craft";
			
        public string id;
        public string tier;

        public SMGearCraft(string id, int tier): base(CommandName)
        {
            this.id = id;
            this.tier = tier.ToString();
        }
    }
}
