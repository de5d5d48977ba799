/*
 * Base of the outgoing commands: name holds the command string, and cmd_id holds a numeric id that
 * nothing here sets.
 */
namespace Data.Server
{
    public class SMBase {
        public string name;
        public long cmd_id;

        public SMBase() {}

        public SMBase(string name) {
            this.name = name;
        }

        /// <summary>
        /// Defaults to the game server, and answerByName defaults to false; SMChat overrides
        /// serverType.
        /// </summary>
        public virtual global::Server.ServerType serverType {
            get {
                return global::Server.ServerType.Game;
            }
        }

        public virtual bool answerByName {
            get {
                return false;
            }
        }
    }
}
