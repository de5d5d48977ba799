/*
 * Builds hero_skip_time_free, the same id-only payload as hero_skip_time, but the hero id is
 * required.
 */
namespace Data.Server.Game
{
    public class SMHeroSkipRestoreFree : SMBase {
        public new const string CommandName = "hero_skip_time_free";
        public string id;

        public SMHeroSkipRestoreFree(string heroId): base(CommandName)
        {
            id = heroId;
        }
    }
}
