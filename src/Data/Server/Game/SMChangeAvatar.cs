/*
 * Builds user_change_avatar and carries the new avatar string in the top-level avatar field.
 */
namespace Data.Server.Game
{
    public class SMChangeAvatar : SMBase {
        public new const string CommandName = "user_change_avatar";

        public string avatar;

        public SMChangeAvatar(string avatar): base(CommandName)
        {
            this.avatar = avatar;
        }
    }
}
