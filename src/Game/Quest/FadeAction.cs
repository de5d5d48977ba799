/*
 * Shows or hides the screen fader. Instead of calling actionEnd directly, it hands actionEnd to
 * IGameEffects as the completion callback, so the quest step ends only when the fade reports that
 * it is done.
 */
using Data;
using Data.Settings;
using GameGUI;

namespace Game.Quest
{
	[ActionData("fade", "UI/Fade Action", "")]
    public class FadeActionData : BaseActionData
    {
	    [ActionField("Fade In:")]
	    public bool isFadeIn;
	    [ActionField("Time:", 1)]
	    public float time;
	    
        public override QuestActionType actionType
        {
            get { return QuestActionType.client; }
        }
    }
	
	[ActionAttribute("fade")]
    public class FadeAction : BaseAction
    {
        private IGameEffects _gameEffects;
        
        public FadeAction(ILog log, IGameEffects gameEffects) : base(log)
        {
            _gameEffects = gameEffects;
        }

        public override void Execute(object actionData)
        {
            base.Execute(actionData);

            var fadeData = actionData as FadeActionData;
            // Fade in calls showFader with true; fade out calls hideFaders. Both pass null as
            // their first argument and actionEnd as the callback.
            if (fadeData.isFadeIn)
            {
                _gameEffects.showFader(true, null, actionEnd);
            }
            else
            {
                _gameEffects.hideFaders(null, actionEnd);
            }
        }
    }
}
