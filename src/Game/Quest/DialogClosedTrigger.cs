/*
 * Fires when a dialog_closed event names the dialog set in DialogClosedTriggerData, and can fire
 * at once when that dialog is not open.
 */
using GameGUI;
using Platform;
using Common;

namespace Game.Quest
{
    [Action("close_dialog_trigger")]
    public class DialogClosedTrigger : BaseTrigger
    {
        public DialogClosedTrigger(ILog log, Core.IEventDispatcher eventDispatcher) : base(log, eventDispatcher)
        {

        }

        protected override string triggerName
        {
            get { return "dialog_closed"; }
        }

        public override void Execute(object actionData)
        {
            _actionData = actionData;
            actionStart();
            DialogClosedTriggerData data = _actionData as DialogClosedTriggerData;
            if (data.onlyIfOpened)
            {
                // With onlyIfOpened, the dialog is looked up in the scene by name; if it is
                // present the trigger waits for it to close.
                if (SceneUtils.objectByName<GUIDialog>(data.dialogId) != null)
                {
                    _eventDispatcher.addEventListener(triggerName, eventExecuted);
                }
                else
                {
                    // If it is absent the trigger fires immediately; with autoEnd off the listener
                    // is added first, so later closes of the same dialog still arrive.
                    if (!data.autoEnd)
                    {
                        _eventDispatcher.addEventListener(triggerName, eventExecuted);
                    }
                    base.eventExecuted(data.dialogId);
                }
            }
            else
            {
                _eventDispatcher.addEventListener(triggerName, eventExecuted);
            }
        }

        protected override void eventExecuted(object obj)
        {
            DialogClosedTriggerData data = _actionData as DialogClosedTriggerData;
            // Events naming any other dialog are ignored.
            if (data.dialogId == obj as string)
            {
                base.eventExecuted(obj);
            }
        }
    }

}
