/*
 * Builds mission_finish with the same single mission field as mission_cancel.
 */
namespace Data.Server.Mission
{
    public class SMMissionFinish : SMBase {
        public new const string CommandName = "mission_finish";

        public string mission;

        public SMMissionFinish(string mission): base(CommandName)
        {
            this.mission = mission;
        }
    }
}
