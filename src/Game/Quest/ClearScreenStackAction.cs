/*
 * Defines a quest action that asks the injected GUI manager to clear its screen stack and then
 * ends at once. It reads no fields from its action data, and its description says it closes all
 * open windows.
 */
using Data;
using Data.Settings;
using GameGUI;

namespace Game.Quest
{
    [ActionData("clear_screen_stack", "UI/Clear Screen Stack", "Close all open windows")]
    public class ClearScreenStackActionData : BaseActionData
    {
        public override QuestActionType actionType
        {
            get { return QuestActionType.client; }
        }
    }

    [ActionAttribute("clear_screen_stack")]
    public class ClearScreenStackAction : BaseAction
    {
        private IGUIManager _guiManager;

        public ClearScreenStackAction(ILog log, IGUIManager guiManager) : base(log)
        {
            _guiManager = guiManager;
        }

        public override void Execute(object actionData)
        {
            base.Execute(actionData);

            _guiManager.clearScreenStack();
            
            actionEnd();
        }
    }
}
