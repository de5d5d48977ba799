/*
 * Battle trigger with no settings that ends as soon as the battle controller raises onFreeAttack.
 * actionEnd itself is the handler; it is subscribed once the battle is ready and removed in
 * shutdownActions.
 */
using System;
using Core;
using Game.Battle;

namespace Game.Quest
{
    [ActionData("free_attack_started", "Battle/Free Attack Started")]
    public class FreeAttackStartedTriggerData : BaseActionData
    {
        public override QuestActionType actionType
        {
            get
            {
                return QuestActionType.client;
            }
        }
    }

    [Action("free_attack_started")]
    public class FreeAttackStartedTrigger : BattleAction
    {
        public FreeAttackStartedTrigger(ILog log) : base(log)
        {}

        override protected void battleReady()
        {
            base.battleReady();
            // Because actionEnd is subscribed directly, each raise of the event calls it until
            // shutdown removes the handler.
            BattleController.instance.onFreeAttack += actionEnd;
        }

        override protected void shutdownActions()
        {
            base.shutdownActions();
            if (BattleController.instance != null) BattleController.instance.onFreeAttack -= actionEnd;
        }
    }
}
