/*
 * Ends when the dialog named in DialogOpenedTriggerData is the GUI manager's current window,
 * either already at Execute or after a dialog_ready event. While that dialog stays open, further
 * dialog_ready events are ignored: the listener is removed and then re-added from the dialog's
 * onClosing callback. With waitReady set, ending is deferred through the dialog's ifOrOnReadyOnce.
 */
using GameGUI;
using Platform;
using Common;

namespace Game.Quest
{

    [Action("open_dialog_trigger")]
    public class DialogOpenedTrigger : BaseTrigger
    {
        private IGUIManager _guiManager;
        bool _targetOpened;

        public DialogOpenedTrigger(ILog log, Core.IEventDispatcher eventDispatcher, IGUIManager guiManager) : base(log, eventDispatcher)
        {
            _guiManager = guiManager;
        }

        /// <summary>
        /// Hard cast; _actionData must be a DialogOpenedTriggerData or the cast throws.
        /// </summary>
        DialogOpenedTriggerData data { get { return (DialogOpenedTriggerData)_actionData; } }

        protected override string triggerName
        {
            get { return "dialog_ready"; }
        }

        public override void Execute(object actionData)
        {
            _actionData = actionData;
            IGUIDialog dialog = getTarget();
            if (dialog != null)
            {
                // When auto end is off, base.Execute runs before the early end, as it does on the
                // waiting path.
                if (!data.isActionAutoEnd)
                {
                    base.Execute(actionData);
                }
                actionEnd(dialog);
            }
            else
            {
                base.Execute(actionData);
            }
        }

        protected override void eventExecuted(object dialogName)
        {
            if (((string)dialogName) == data.dialogId)
            {
                IGUIDialog dialog = getTarget();
                if (dialog != null)
                {
                    actionEnd(dialog);
                    // _targetOpened makes this block run once per opening; the onClosing handler
                    // resumes listening and clears the flag when the dialog closes.
                    if (!_targetOpened)
                    {
                        dialog.onClosing += (GameGUI.IGUIDialog _) =>
                        {
                            _eventDispatcher.addEventListener(triggerName, eventExecuted);    
                            _targetOpened = false;
                        };
                        _eventDispatcher.removeEventListener(triggerName, eventExecuted);
                        _targetOpened = true;
                    }
                }
            }
        }

        IGUIDialog getTarget()
        {
            // Only the current window counts; a matching dialog lower in the stack is not found.
            if (_guiManager.currentWindow != null && _guiManager.currentWindow.name == data.dialogId)
            {
                return _guiManager.currentWindow;
            }
            return null;
        }

        void actionEnd(IGUIView dialog)
        {
            // dialog may not have implemented ready/ifOrOnReadyOnce logic: then just end action with pre-ready sequence
            if (data.waitReady)
            {
                dialog.ifOrOnReadyOnce(actionEnd);
            }
            else
            {
                actionEnd();
            }
        }
    }
}
