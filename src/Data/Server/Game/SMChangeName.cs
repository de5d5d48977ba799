/*
 * Builds user_change_name; the new name travels in the generic top-level value field.
 */
namespace Data.Server.Game
{
    public class SMChangeName : SMBase {
        public new const string CommandName = "user_change_name";

        public string value;

        public SMChangeName(string value): base(CommandName)
        {
            this.value = value;
        }
    }
}
