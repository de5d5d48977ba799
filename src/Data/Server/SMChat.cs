/*
 * Base for chat commands, with the same fields as SMBase, but serverType returns Chat instead of
 * Game.
 */
namespace Data.Server
{
    public class SMChat : SMBase {
        public SMChat() {}

        public SMChat(string name): base(name) {}

        public override global::Server.ServerType serverType {
            get {
                return global::Server.ServerType.Chat;
            }
        }
    }
}
