/*
 * Trigger with no settings whose only logic here is to supply the name "gesture_close" to
 * BaseTrigger. BaseTrigger also receives the log and the event dispatcher.
 */
using Core;

namespace Game.Quest
{
    [ActionData("gesture_close", "Battle/Gesture Close Trigger")]
    public class GestureCloseTriggerData : BaseActionData
    {
        public override QuestActionType actionType
        {
            get
            {
                return QuestActionType.client;
            }
        }
    }

    [Action("gesture_close")]
    public class GestureCloseTrigger : BaseTrigger
    {
        public GestureCloseTrigger(ILog log, IEventDispatcher eventDispatcher) : base(log, eventDispatcher)
        {}

        protected override string triggerName
        {
            get
            {
                return "gesture_close";
            }
        }
    }
}
