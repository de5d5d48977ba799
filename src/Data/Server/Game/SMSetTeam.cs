/*
 * Builds set_team with a list of strings in team; the empty constructor leaves it null, and the
 * other keeps the caller's list.
 */
using System.Collections.Generic;

namespace Data.Server.Game
{
    public class SMSetTeam : SMBase {
        public new const string CommandName = "set_team";
					
        public List<string> team;
					
        public SMSetTeam(): base(CommandName) {}

        public SMSetTeam(List<string> team): base(CommandName)
        {
            this.team = team;
        }
    }
}
