/*
 * Server data naming a mission and an episode; the two strings are stored as a two-item list in
 * field order.
 */
using GraphEditor;

namespace Game.Quest
{
    [ActionData("episode_activate", "Server/Episode Activate", "If it possible activate episode")]
    public class EpisodeActivateAction : BaseActionData
    {
        [ActionField("Mission Id:", 0, 75)]
        public string mission_id;
        [ActionField("Episode Id:", 1, 75)]
        public string episode_id;

        public override QuestActionType actionType { get { return QuestActionType.server; } }

        public EpisodeActivateAction() : base()
        {
        }
    }
}
