/*
 * Quest condition that compares the GUI manager's current window with the dialog name in its data;
 * a null or empty name asks for no window at all.
 */
using Core;
using GameGUI;

namespace Game.Quest
{
	[ActionAttribute("current_dialog_condition")]
	public class CurrentDialogCondition : BaseCondition
    {
        private IGUIManager _guiManager;

        public CurrentDialogCondition(ILog log, IGUIManager guiManager)
            : base(log)
        {
            _guiManager = guiManager;
        }

		public override void Execute(object actionData)
		{
            base.Execute(actionData);

            string dialogName = (actionData as CurrentDialogConditionData).dialogName;

            // It passes in two cases: no window with an empty name, or a window whose name equals
            // the given one. An open window with an empty name fails.
            actionEnd((_guiManager.currentWindow == null && string.IsNullOrEmpty(dialogName) ||
                        _guiManager.currentWindow != null && _guiManager.currentWindow.name == dialogName));
		}
	}
}
