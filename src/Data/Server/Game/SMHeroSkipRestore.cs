/*
 * Builds hero_skip_time; the constructor without parameters leaves id null, and the other sets it
 * to the hero id.
 */
namespace Data.Server.Game
{
    public class SMHeroSkipRestore : SMBase {
        public new const string CommandName = "hero_skip_time";

        public string id;

        public SMHeroSkipRestore(): base(CommandName) {}

        public SMHeroSkipRestore(string heroId): base(CommandName)
        {
            id = heroId;
        }
    }
}
