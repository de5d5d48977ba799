/*
 * Builds mission_cancel and names the mission in one string field.
 */
namespace Data.Server.Mission
{
    public class SMMissionCancel : SMBase {
        public new const string CommandName = "mission_cancel";

        public string mission;

        public SMMissionCancel(string mission): base(CommandName)
        {
            this.mission = mission;
        }
    }
}
