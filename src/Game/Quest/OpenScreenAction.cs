/*
 * Opens the named screen through the GUI manager, unless that screen is already the current one,
 * and then ends.
 */
using Data;
using Data.Settings;
using GameGUI;

namespace Game.Quest
{
    [ActionData("open_screen", "UI/Open Screen", "")]
    public class OpenScreenActionData : BaseActionData
    {
        [ActionField("Screen Name:", 0, 75)]
        public string screenName;
        
        public override QuestActionType actionType
        {
            get { return QuestActionType.client; }
        }
    }
    
	[ActionAttribute("open_screen")]
	public class OpenScreenAction : BaseAction
    {
        private IGUIManager _guiManager;
        public OpenScreenAction(ILog log, IGUIManager guiManager) : base(log)
        {
            _guiManager = guiManager;
        }

        public override void Execute(object actionData)
        {
            base.Execute(actionData);
            var screenName = (actionData as OpenScreenActionData).screenName;
            // If screenName equals currentScreen.name, nothing is reopened. With no current
            // screen, openScreen always runs, with string.Empty as its second argument.
            if (_guiManager.currentScreen == null || _guiManager.currentScreen.name != screenName)
                _guiManager.openScreen(screenName, string.Empty);
            actionEnd();
        }
    }
}
