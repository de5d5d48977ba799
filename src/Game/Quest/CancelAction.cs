/*
 * Server action data with no fields and no ActionData attribute; it serializes to an empty list.
 */
using GraphEditor;

namespace Game.Quest
{
    public class CancelAction : BaseActionData
    {
        public override QuestActionType actionType { get { return QuestActionType.server; } }

        public CancelAction() : base()
        {
        }
    }
}
