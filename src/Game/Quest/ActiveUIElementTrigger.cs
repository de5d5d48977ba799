/*
 * Waits until a scene object matching a configured fuzzy path exists, then ends this quest
 * trigger. Execute stores the data and runs the check once at once. After that, eventExecuted
 * repeats the lookup each time it runs, and triggersName lists four UI events: dialog ready,
 * dialog closed, screen ready and other UI refreshed.
 */
using Core;
using Data;
using Data.Settings;
using GameGUI;
using Platform;
using UnityEngine;

namespace Game.Quest
{
    [ActionData("active_ui_element", "UI/Active UI Element Trigger", "")]
    public class ActiveUIElementTriggerData : BaseActionData
    {
        [ActionField("Element Name:")]
        public string uiName;
        
        public override QuestActionType actionType
        {
            get { return QuestActionType.client; }
        }
    }

    [ActionAttribute("active_ui_element")]
    public class ActiveUIElementTrigger : BaseTrigger
    {
        
        private ActiveUIElementTriggerData data;
        
        public ActiveUIElementTrigger(ILog log, IEventDispatcher eventDispatcher) : base(log, eventDispatcher)
        {
        }

        protected override string[] triggersName
        {
            get { return new[] { "dialog_ready",
                                "dialog_closed",
                                "screen_ready",
                                "otherui_refreshed"
            }; }
        }

        public override void Execute(object actionData)
        {
            base.Execute(actionData);

            // Must be assigned before eventExecuted runs, because eventExecuted reads data.uiName.
            data = actionData as ActiveUIElementTriggerData;
            
            // Checking right away lets an element that is already present end the trigger without
            // waiting for one of the listed events.
            eventExecuted();
        }

        protected override void eventExecuted(object obj = null)
        {
            base.eventExecuted(obj);
            
            var element = SceneUtils.objectByFuzzyPath(data.uiName);
            // A failed lookup leaves the trigger running, so the next event retries it.
            if (element != null)
            {
                actionEnd();
            }
        }
    }
}
