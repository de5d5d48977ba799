/*
 * Builds vip_status_set with a value string and a type that is sent as the enum member's name.
 */
using System;

namespace Data.Server.Game
{
    public class SMVIPStatusSet : SMBase {
        public new const string CommandName = "vip_status_set";
        public enum Type
        {
            rent,
            buy
        }

        public string value;
        public string type;

        public SMVIPStatusSet(string value, Type type): base(CommandName)
        {
            this.value = value;
            // Enum ToString gives "rent" or "buy".
            this.type = type.ToString();
        }
    }
}
