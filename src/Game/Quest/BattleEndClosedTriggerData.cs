/*
 * Field-less client data for BattleEndClosedTrigger under the key battle_end_closed; the converter
 * writes it as an empty list.
 */
using GraphEditor;

namespace Game.Quest
{
    [ActionData("battle_end_closed", "UI/Trigger/Close Battle End Dialog Trigger", "")]
    public class BattleEndClosedTriggerData : BaseActionData
    {
        public override QuestActionType actionType { get { return QuestActionType.client; } }

        public BattleEndClosedTriggerData() : base()
        {
        }
    }
}
