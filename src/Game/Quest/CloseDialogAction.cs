/*
 * Defines a quest action that closes the GUI manager's current window, if one is open, and then
 * ends.
 */
using Data;
using Data.Settings;
using GameGUI;

namespace Game.Quest
{
	[ActionData("close_dialog", "UI/Close Dialog", "")]
    public class CloseDialogActionData : BaseActionData
    {
        public override QuestActionType actionType
        {
            get { return QuestActionType.client; }
        }
    }
	
	[ActionAttribute("close_dialog")]
    public class CloseDialogAction : BaseAction<CloseDialogActionData>
    {
        private IGUIManager _guiManager;

        public CloseDialogAction(ILog log, IGUIManager guiManager) : base(log)
        {
            _guiManager = guiManager;
        }

        public override void Execute(object actionData)
        {
            base.Execute(actionData);
            // When no window is open, nothing is closed, but actionEnd still runs.
            if (_guiManager.currentWindow != null)
            {
                _guiManager.currentWindow.close();
            }
            actionEnd();
        }
    }
}
