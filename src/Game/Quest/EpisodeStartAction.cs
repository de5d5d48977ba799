/*
 * Server data naming a mission and an episode to start; stored by the converter as a two-item
 * string list.
 */
using GraphEditor;

namespace Game.Quest
{
    [ActionData("episode_start", "Server/Episode Start", "Like server mission_start")]
    public class EpisodeStartAction : BaseActionData
    {
        [ActionField("Mission Id:", 0, 75)]
        public string mission_id;
        [ActionField("Episode Id:", 1, 75)]
        public string episode_id;

        public override QuestActionType actionType { get { return QuestActionType.server; } }

        public EpisodeStartAction() : base()
        {
        }
    }
}
