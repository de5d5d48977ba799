/*
 * Removes a tutorial hand by sending a hand_remove event with the configured hand id, then ends at
 * once.
 */
using Core;
using Data;
using Data.Settings;
using GameGUI;

namespace Game.Quest
{
    [ActionData("hide_hand", "UI/Tutorial Hand/Hide", "")]
    public class HideTutorialHandActionData : BaseActionData
    {
        [ActionField("Hand Id:")]
        public string tutorialHandId;
        public override QuestActionType actionType
        {
            get { return QuestActionType.client; }
        }
    }

    [ActionAttribute("hide_hand")]
    public class HideTutorialHandAction : BaseAction<HideTutorialHandActionData>
    {
        private IEventDispatcher _eventDispatcher;
        public HideTutorialHandAction(ILog log, IEventDispatcher eventDispatcher) : base(log)
        {
            _eventDispatcher = eventDispatcher;
        }

        public override void Execute(object actionData)
        {
            base.Execute(actionData);
            // ShowBattlePortraitHandAction listens for hand_remove and shuts down when the payload
            // equals its handId. The ids in the two actions' data must match exactly, including
            // case.
            _eventDispatcher.executeEvent("hand_remove", data.tutorialHandId);
            actionEnd();
        }
    }
}
