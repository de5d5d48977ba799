/*
 * Ends when the "Task.Filled" event fires, keeping the base trigger's handling without any payload
 * check.
 */
using System;
using Core;
using GameGUI;

namespace Game.Quest
{
    [Action("task_filled_trigger")]
    public class TaskFilledTrigger : BaseTrigger
    {
        public TaskFilledTrigger(ILog log, IEventDispatcher eventDispatcher) : base(log, eventDispatcher)
        {
        }

        protected override string triggerName
        {
            get
            {
                return "Task.Filled";
            }
        }
    }
}
