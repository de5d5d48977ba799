/*
 * Sets the blood_active flag in the game settings to the configured value, saves the settings and
 * ends.
 */
using Data.Settings;

namespace Game.Quest
{
    [ActionData("toggle_blood_setting", "Other/Toggle Blood Setting", "")]
    public class ToggleBloodSettingActionData : BaseActionData
    {
        [ActionField("Activate blood:")] public bool activateBlood;

        public override QuestActionType actionType
        {
            get { return QuestActionType.client; }
        }
    }

    [ActionAttribute("toggle_blood_setting")]
    public class ToggleBloodSettingAction : BaseAction<ToggleBloodSettingActionData>
    {
        private IGameSettings _gameSettings;
        
        public ToggleBloodSettingAction(ILog log, IGameSettings gameSettings) : base(log)
        {
            _gameSettings = gameSettings;
        }

        public override void Execute(object actionData)
        {
            base.Execute(actionData);
            _gameSettings.settings.blood_active = data.activateBlood;
            // Saved immediately. This action has no shutdown override that restores the previous
            // value.
            _gameSettings.save();
            actionEnd();
        }
    }
}
