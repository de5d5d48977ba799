/*
 * Finds a scene object by the configured path and sets the value of its Scrollbar component to the
 * configured number, which the editor label gives as the range 0 to 1.
 */
using Data;
using Data.Settings;
using GameGUI;
using UnityEngine.UI;

namespace Game.Quest
{
    [ActionData("set_scrollbar_value", "UI/Set scrollbar value", "")]
    public class SetScrollbarValueActionData : BaseActionData
    {
        
        [ActionField("Scrollbar path:")]
        public string target;
        [ActionField("Value[0:1]:", 1)]
        public float value;
        
        public override QuestActionType actionType
        {
            get { return QuestActionType.client; }
        }
    }
    
    [ActionAttribute("set_scrollbar_value")]
    public class SetScrollbarValueAction : BaseAction
    {
        public SetScrollbarValueAction(ILog log):base(log)
        {
        }

        public override void Execute(object actionData)
        {
            base.Execute(actionData);
            var data = actionData as SetScrollbarValueActionData;
            // The as cast also gives null when the lookup returns something other than a
            // GameObject. On null, this method returns without calling actionEnd itself.
            var target = getTargetOrFinish(data.target) as UnityEngine.GameObject;
            if (target == null) return;
            var scrollbar = target.GetComponent<Scrollbar>();
            scrollbar.value = data.value;

            actionEnd();
        }
    }
}
