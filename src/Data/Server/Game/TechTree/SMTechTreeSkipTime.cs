/*
 * A tech_tree_skip_time command with no arguments; only the base name is sent.
 */
namespace Data.Server.Game.TechTree {
    public class SMTechTreeSkipTime : SMBase {
        public new const string CommandName = "tech_tree_skip_time";

        public SMTechTreeSkipTime() : base(CommandName) {}
    }
}
