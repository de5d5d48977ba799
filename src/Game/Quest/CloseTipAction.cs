/*
 * Hides a tutorial tip by sending a tip_remove event through the event dispatcher, with the
 * configured tip id as the event argument. The action ends straight after sending, without waiting
 * for any listener.
 */
using Core;
using Data;
using Data.Settings;
using GameGUI;

namespace Game.Quest
{
    [ActionData("close_tip", "UI/Tutorial Tip/Hide", "Remove tip")]
    public class CloseTipActionData : BaseActionData
    {
        [ActionField("Tip Id:")]
        public string tipId;
        public override QuestActionType actionType
        {
            get { return QuestActionType.client; }
        }
    }

    [ActionAttribute("close_tip")]
    public class CloseTipAction : BaseAction<CloseTipActionData>
    {
        private IEventDispatcher _eventDispatcher;
        public CloseTipAction(ILog log, IEventDispatcher eventDispatcher) : base(log)
        {
            _eventDispatcher = eventDispatcher;
        }

        public override void Execute(object actionData)
        {
            base.Execute(actionData);
            // The tip id is sent unchanged with no check here, so a null or empty id goes out as
            // is.
            _eventDispatcher.executeEvent("tip_remove", data.tipId);
            actionEnd();
        }
    }
}
