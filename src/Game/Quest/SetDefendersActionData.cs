/*
 * Field-less server data under the key set_defenders; it serializes to an empty list.
 */
using GraphEditor;

namespace Game.Quest
{
    [ActionData("set_defenders", "Server/Set Defenders", "")]
    public class SetDefendersActionData : BaseActionData
    {
        public override QuestActionType actionType { get { return QuestActionType.server; } }

        public SetDefendersActionData() : base()
        {
        }
    }
}
