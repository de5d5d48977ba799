/*
 * Fires when no GUI window is current and the window stack is empty, checking each time a
 * dialog_closed event arrives.
 */
using GameGUI;

namespace Game.Quest
{
    [Action("close_all_dialogs_trigger")]
    public class AllDialogsClosedTrigger : BaseTrigger
    {
        private IGUIManager _guiManager;

        public AllDialogsClosedTrigger(ILog log, Core.IEventDispatcher eventDispatcher,
            IGUIManager guiManager) :base(log, eventDispatcher)
        {
            _guiManager = guiManager;
        }

        protected override string triggerName
        {
            get { return "dialog_closed"; }
        }

        public override void Execute(object actionData)
        {
            base.Execute(actionData);
            _actionData = actionData;
            AllDialogsClosedTriggerData data = _actionData as AllDialogsClosedTriggerData;
            // With onlyIfOpened set, the check runs at once with a null payload, so the trigger
            // can fire immediately when nothing is open.
            if (data.onlyIfOpened)
            {
                eventExecuted(null);
            }
        }

        protected override void eventExecuted(object obj)
        {
            if (isAllDialogsClosed())
            {
                base.eventExecuted(obj);
            }
        }

        bool isAllDialogsClosed()
        {
            // Both conditions are required; an empty current window with dialogs still stacked
            // does not count.
            return _guiManager.currentWindow == null && _guiManager.currentWindowStackSize == 0;
        }
    }
}
