/*
 * Trigger on "gesture_success" that can also lock gesture failure and show a demo hand. With
 * lockFail, Execute raises "gesture_lock_fail" with true. With showDemo, it loads a TutorialHand
 * widget that plays the gesture currently held by the scene's GestureManagerView, at the
 * configured anchor and offset. eventExecuted ends the action when no gesture name is set, or when
 * the payload starts with the name, ignoring case. actionEnd undoes both steps: it raises
 * "gesture_lock_fail" with false and destroys the hand.
 */
using Core;
using GameGUI;
using Platform;

namespace Game.Quest
{
    [ActionData("gesture_success", "Battle/Gesture Success Trigger")]
    public class GestureSuccessTriggerData : BaseActionData
    {
        [ActionField("Show demo:")]
        public bool showDemo = true;

        [ActionField("Lock Fail:", 1)]
        public bool lockFail = true;

        [ActionField("Gesture Name:", 2)]
        public string gestureName;

        [ActionField("Hand Anchored:", 3)]
        public TutorialHand.AnchorsPosition handAnchor;

        [ActionField("Hand Offset:", 4)]
        public Data.Position2D handOffset = new Data.Position2D();

        public override QuestActionType actionType
        {
            get
            {
                return QuestActionType.client;
            }
        }
    }

    [Action("gesture_success")]
    public class GestureSuccessTrigger : BaseTrigger
    {
        private IGUILoader _guiLoader;
        /// <summary>
        /// Kept only when showDemo loaded it, so that actionEnd can destroy it.
        /// </summary>
        private TutorialHand _hand;

        public GestureSuccessTrigger(ILog log, IEventDispatcher eventDispatcher, IGUILoader guiLoader) : base(log, eventDispatcher)
        {
            _guiLoader = guiLoader;
        }

        override protected string triggerName
        {
            get
            {
                return "gesture_success";
            }
        }

        public override void Execute(object actionData)
        {
            base.Execute(actionData);
            if ((actionData as GestureSuccessTriggerData).lockFail) _eventDispatcher.executeEvent("gesture_lock_fail", true);
            if ((actionData as GestureSuccessTriggerData).showDemo)
            {
                GestureSuccessTriggerData data = actionData as GestureSuccessTriggerData;
                // Requires a GestureManagerView in the scene whenever showDemo is on.
                GestureManagerView gestureManagerView = SceneUtils.objectOfType<GestureManagerView>();
                _hand = _guiLoader.loadWidget<TutorialHand>(null, false);
                _hand.show(gestureManagerView.currentGesture, data.handAnchor, data.handOffset.toVector());
            }
        }

        override protected void eventExecuted(object obj)
        {
            string gestureName = (_actionData as GestureSuccessTriggerData).gestureName;
            // Example: gestureName "circle" ends on "Circle_big" but not on "big_circle", and an
            // empty name ends on any success.
            if (string.IsNullOrEmpty(gestureName)) actionEnd();
            else if ((obj as string).ToLower().StartsWith(gestureName.ToLower())) actionEnd();
        }

        override protected void actionEnd()
        {
            base.actionEnd();
            // The unlock is sent only when this action sent the lock, so true and false events
            // stay paired.
            if ((_actionData as GestureSuccessTriggerData).lockFail) _eventDispatcher.executeEvent("gesture_lock_fail", false);
            // Unity's bool conversion is false for a hand that was never loaded or is already
            // destroyed, so Destroy runs only on a live widget.
            if (_hand) UnityEngine.Object.Destroy(_hand.gameObject);
        }
    }
}
