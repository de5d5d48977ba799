/*
 * Holds the data for the task filled trigger. It has no fields and runs on the client, reacting
 * only to the event.
 */
namespace Game.Quest
{
    [ActionData("task_filled_trigger", "UI/Trigger/Task Filled Trigger", "")]
    public class TaskFilledTriggerData : BaseActionData
    {
        #region implemented abstract members of BaseActionData

        public override QuestActionType actionType
        {
            get
            {
                return QuestActionType.client;
            }
        }

        #endregion
    }
}
