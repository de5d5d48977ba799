/*
 * Builds game_start; state_name stays null unless the one-argument constructor supplies a state
 * name.
 */
namespace Data.Server.Game
{
    public class SMGameStart : SMBase {
        public new const string CommandName = "game_start";

        public string state_name = null;

        public SMGameStart(): base(CommandName) {}

        public SMGameStart(string stateName): base(CommandName)
        {
            this.state_name = stateName;
        }
    }
}
