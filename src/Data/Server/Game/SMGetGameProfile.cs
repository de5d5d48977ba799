/*
 * Builds get_game_profile; unlike the string ids used elsewhere, user_id here is a 64-bit long.
 */
namespace Data.Server.Game
{
    public class SMGetGameProfile : SMBase {
        public new const string CommandName = "get_game_profile";

        public long user_id;

        public SMGetGameProfile(long user_id): base(CommandName)
        {
            this.user_id = user_id;
        }
    }
}
