/*
 * Fires once the dialog named BattleEndWindow closes, as reported by a dialog_closed event
 * carrying the dialog's name.
 */
using System;
using GameGUI;
using Common;

namespace Game.Quest
{
    [Action("battle_end_closed")]
    public class BattleEndClosedTrigger : BaseTrigger
    {
        const string BattleEndDialogName = "BattleEndWindow";

        public BattleEndClosedTrigger(ILog log, Core.IEventDispatcher eventDispatcher) : base(log, eventDispatcher)
        {

        }

        protected override string triggerName
        {
            get { return "dialog_closed"; }
        }

        public override void Execute(object actionData)
        {
            _actionData = actionData;
            actionStart();
            // When BattleController.instance is null the trigger fires at once by passing the
            // expected name through the same filter; otherwise it subscribes and waits.
            if (Battle.BattleController.instance == null)
            {
                eventExecuted(BattleEndDialogName);
            }
            else 
            {
                _eventDispatcher.addEventListener(triggerName, eventExecuted);
            }
        }

        protected override void eventExecuted(object obj)
        {
            if (obj as string == BattleEndDialogName)
            {
                base.eventExecuted(obj);
            }
        }
    }

}
