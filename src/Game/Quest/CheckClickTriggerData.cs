/*
 * Field-less client data for CheckClickTrigger, sharing the key check_click_trigger.
 */
namespace Game.Quest
{
    [ActionData("check_click_trigger", "UI/Check Click Trigger", "")]
    public class CheckClickTriggerData : BaseActionData
    {
        public override QuestActionType actionType { get { return QuestActionType.client; } }

        public CheckClickTriggerData() : base()
        {
        }
    }
}
