/*
 * Server data naming one mission to start; with its single field the converter writes the bare id
 * string.
 */
using GraphEditor;

namespace Game.Quest
{
    [ActionData("mission_start", "Server/Mission Start", "If it possible activate mission or reactivate")]
    public class MissionStartAction : BaseActionData
    {
        [ActionField("Mission Id:", 0, 75)]
        public string mission_id;

        public override QuestActionType actionType { get { return QuestActionType.server; } }

        public MissionStartAction() : base()
        {
        }
    }
}
