/*
 * Shows or hides the letterbox over the configured time, which defaults to 0.5. It ends straight
 * after starting the animation and passes no completion callback, unlike FadeAction, which ends
 * from the effect's callback.
 */
using Data;
using Data.Settings;

namespace Game.Quest
{
    [ActionData("toggle_letterbox", "UI/Toggle Letterbox", "")]
    public class ToggleLetterboxActionData : BaseActionData
    {
        [ActionField("Letterbox visible:")]
        public bool letterboxVisible;
        
        [ActionField("Change visible time:", 1)]
        public float time = 0.5f;
        
        public override QuestActionType actionType
        {
            get { return QuestActionType.client; }
        }
    }

    [ActionAttribute("toggle_letterbox")]
    public class ToggleLetterboxAction : BaseAction
    {
        private readonly IGameEffects _gameEffects;

        public ToggleLetterboxAction(ILog log, IGameEffects gameEffects) : base(log)
        {
            _gameEffects = gameEffects;
        }

        public override void Execute(object actionData)
        {
            base.Execute(actionData);
            var data = actionData as ToggleLetterboxActionData;
            if (data.letterboxVisible)
            {
                // Showing passes only the duration, so the letterbox keeps whatever default
                // behaviour letterboxing has when called without a callback.
                _gameEffects.letterboxing(data.time);
            }
            else
            {
                _gameEffects.unLetterboxing(data.time);
            }

            actionEnd();
        }
    }
}
