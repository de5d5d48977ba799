/*
 * Builds hero_add_gear with the gear id and an integer slot, both passed through without range
 * checks.
 */
namespace Data.Server.Game
{
    public class SMHeroAddGear : SMBase
    {
        public new const string CommandName = "hero_add_gear";
			
        public string id;
        public int slot;

        public SMHeroAddGear(string id, int slot): base(CommandName)
        {
            this.id = id;
            this.slot = slot;
        }
    }
}
