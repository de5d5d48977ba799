/*
 * Builds mission_action with mission, episode and action strings; the empty constructor leaves all
 * three null.
 */
namespace Data.Server.Mission
{
    public class SMMissionAction : SMBase {
        public new const string CommandName = "mission_action";

        public string mission;
        public string episode;
        public string action;

        public SMMissionAction(): base(CommandName) {}

        public SMMissionAction(string mission, string episode, string action): base(CommandName)
        {
            this.mission = mission;
            this.episode = episode;
            this.action = action;
        }
    }
}
