/*
 * Builds mission_start; the constructor's id parameter is stored as episode, and the empty
 * constructor leaves both fields null.
 */
namespace Data.Server.Mission
{
    public class SMMissionStart : SMBase {
        public new const string CommandName = "mission_start";

        public string mission;
        public string episode;

        public SMMissionStart(): base(CommandName) {}

        public SMMissionStart(string mission,string id): base(CommandName)
        {
            this.mission = mission;
            this.episode = id;
        }
    }
}
