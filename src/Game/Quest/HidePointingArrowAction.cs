/*
 * Hides a pointing arrow by sending an arrow_remove event with the configured arrow id through the
 * event dispatcher. The action then ends without waiting for any listener.
 */
using Core;
using Data;
using Data.Settings;
using GameGUI;

namespace Game.Quest
{
    [ActionData("hide_arrow", "UI/Pointing Arrow/Hide", "")]
    public class HidePointingArrowActionData : BaseActionData
    {
        [ActionField("Arrow Id:")]
        public string arrowId;
        public override QuestActionType actionType
        {
            get { return QuestActionType.client; }
        }
    }

    [ActionAttribute("hide_arrow")]
    public class HidePointingArrowAction : BaseAction<HidePointingArrowActionData>
    {
        private IEventDispatcher _eventDispatcher;
        public HidePointingArrowAction(ILog log, IEventDispatcher eventDispatcher) : base(log)
        {
            _eventDispatcher = eventDispatcher;
        }

        public override void Execute(object actionData)
        {
            base.Execute(actionData);
            // The arrow id is the only payload, and it is sent with no null or empty check.
            _eventDispatcher.executeEvent("arrow_remove", data.arrowId);
            actionEnd();
        }
    }
}
