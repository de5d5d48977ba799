/*
 * Builds set_bundle_part; part is null after the empty constructor and holds bundlePart after the
 * other.
 */
namespace Data.Server.Game
{
    public class SMSetBundlePart : SMBase {
        public new const string CommandName = "set_bundle_part";

        public string part;

        public SMSetBundlePart(): base(CommandName) {}

        public SMSetBundlePart(string bundlePart): base(CommandName)
        {
            part = bundlePart;
        }
    }
}
