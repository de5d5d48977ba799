/*
 * Trigger on "gesture_showed" that can be limited to one gesture name. Execute stores the
 * configured name after the base Execute runs. eventExecuted forwards an event to the base
 * handling only when no name is set, or when the payload starts with the name, ignoring case. The
 * autoEnd field is exposed through isActionAutoEnd.
 */
using Core;

namespace Game.Quest
{
    [ActionData("gesture_showed", "Battle/Gesture Showed Trigger")]
    public class GestureShowedTriggerData : BaseActionData
    {
        [ActionField("Gesture Name:")]
        public string gestureName;

        [ActionField("Auto end:", 1)]
        public bool autoEnd = true;

        public override QuestActionType actionType
        {
            get
            {
                return QuestActionType.client;
            }
        }

        public override bool isActionAutoEnd
        {
            get
            {
                return this.autoEnd;
            }
        }
    }

    [Action("gesture_showed")]
    public class GestureShowedTrigger : BaseTrigger
    {
        /// <summary>
        /// Cached filter read by eventExecuted, set from the action data in Execute.
        /// </summary>
        private string _gestureName;

        public GestureShowedTrigger(ILog log, IEventDispatcher eventDispatcher) : base(log, eventDispatcher)
        {}

        override protected string triggerName
        {
            get
            {
                return "gesture_showed";
            }
        }

        public override void Execute(object actionData)
        {
            base.Execute(actionData);
            GestureShowedTriggerData data = actionData as GestureShowedTriggerData;
            _gestureName = data.gestureName;
        }

        protected override void eventExecuted(object obj)
        {
            // Example: filter "Swipe" matches payloads "swipe_left" and "SWIPE", and an empty
            // filter matches every event. With a filter set, the payload must be a non-null
            // string.
            if (string.IsNullOrEmpty(_gestureName) || (obj as string).ToLower().StartsWith(_gestureName.ToLower()))
            {
                base.eventExecuted(obj);
            }
        }
    }
}
