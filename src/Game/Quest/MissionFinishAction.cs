/*
 * Server data naming one mission; as a single-field type it is written as the bare id string.
 */
using GraphEditor;

namespace Game.Quest
{
    [ActionData("mission_finish", "Server/Mission Finish", "Like mission_finish")]
    public class MissionFinishAction : BaseActionData
    {
        [ActionField("Mission Id:", 0, 75)]
        public string mission_id;

        public override QuestActionType actionType { get { return QuestActionType.server; } }

        public MissionFinishAction() : base()
        {
        }
    }
}
