/*
 * Client data for QuestActiveModeTrigger with one bool, stored bare as 1 or 0 since it is the only
 * field.
 */
namespace Game.Quest
{
    [ActionData("quest_active_mode_trigger", "Other/Quest Active Mode Trigger", "")]
    public class QuestActiveModeTriggerData : BaseActionData
    {
        [ActionField("Value:", 0, 75)]
        public bool value;

        public override QuestActionType actionType { get { return QuestActionType.client; } }

        public QuestActiveModeTriggerData() : base() { }
    }
}
