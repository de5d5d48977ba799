/*
 * Quest condition that passes only when a current screen exists and its name equals the screen
 * name from the data; with no current screen it always fails.
 */
using Core;
using GameGUI;

namespace Game.Quest
{
	[ActionAttribute("current_screen_condition")]
	public class CurrentScreenCondition : BaseCondition
    {
        private IGUIManager _guiManager;

        public CurrentScreenCondition(ILog log, IGUIManager guiManager)
            : base(log)
        {
            _guiManager = guiManager;
        }

		public override void Execute(object actionData)
		{
            base.Execute(actionData);

            actionEnd(_guiManager.currentScreen != null && _guiManager.currentScreen.name == (actionData as CurrentScreenConditionData).screenName);
		}
	}
}
