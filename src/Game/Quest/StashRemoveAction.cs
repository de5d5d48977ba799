/*
 * Server data with one stash id, written by the converter as the bare string.
 */
using GraphEditor;

namespace Game.Quest
{
    [ActionData("stash_remove", "Server/Stash Remove", "")]
    public class StashRemoveAction : BaseActionData
    {
        [ActionField("Stash id:", 0, 75)]
        public string stash_id;

        public override QuestActionType actionType { get { return QuestActionType.server; } }

        public StashRemoveAction() : base()
        {
        }
    }
}
