/*
 * Builds hero_fuse and sends a single hero id as a top-level field.
 */
namespace Data.Server.Game
{
    public class SMHeroFuse : SMBase
    {
        public new const string CommandName = "hero_fuse";
			
        public string id;

        public SMHeroFuse(string id): base(CommandName)
        {
            this.id = id;
        }
    }
}
