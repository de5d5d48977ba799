/*
 * Defines a quest action with one boolean field, tagged quest_active_mode. Its Execute calls the
 * base Execute and then actionEnd. The constructor stores the injected quest controller.
 */
using Data;
using Data.Settings;

namespace Game.Quest
{
    [ActionData("quest_active_mode", "Other/Toggle Quest Active Mode", "")]
    public class ToggleQuestActiveModeActionData : BaseActionData
    {
        [ActionField("Value:")] public bool value;

        public override QuestActionType actionType
        {
            get { return QuestActionType.client; }
        }
    }

    [ActionAttribute("quest_active_mode")]
    public class ToggleQuestActiveModeAction : BaseAction
    {
        private IQuestController _questController;
        
        public ToggleQuestActiveModeAction(ILog log, IQuestController questController) : base(log)
        {
            _questController = questController;
        }

        public override void Execute(object actionData)
        {
            base.Execute(actionData);
            actionEnd();
        }
    }
}
