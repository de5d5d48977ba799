/*
 * Completes when the free-attack quick-time event finishes with the outcome chosen in the editor,
 * as a battle trigger. It hooks onFreeAttackQTEComplete once the battle is ready and unhooks it on
 * shutdown.
 */
using System;
using Core;
using Game.Battle;

namespace Game.Quest
{
    [ActionData("free_attack_complete", "Battle/Free Attack QTE Complete")]
    public class FreeAttackCompleteTriggerData : BaseActionData
    {
        [ActionField("Success")]
        public bool checkSuccess;

        public override QuestActionType actionType
        {
            get
            {
                return QuestActionType.client;
            }
        }
    }

    [Action("free_attack_complete")]
    public class FreeAttackCompleteTrigger : BattleAction
    {
        public FreeAttackCompleteTrigger(ILog log) : base(log)
        {}

        override protected void battleReady()
        {
            base.battleReady();
            BattleController.instance.onFreeAttackQTEComplete += freeAttackQTEComplete;
        }

        private void freeAttackQTEComplete(bool isSuccess)
        {
            FreeAttackCompleteTriggerData data = _actionData as FreeAttackCompleteTriggerData;
            // checkSuccess picks the outcome that counts: true waits for a success and false waits
            // for a failure. The other outcome is ignored and listening continues.
            if (data.checkSuccess == isSuccess) actionEnd();
        }

        override protected void shutdownActions()
        {
            base.shutdownActions();
            // Skips unsubscribing when no controller instance exists at shutdown.
            if (BattleController.instance != null) BattleController.instance.onFreeAttackQTEComplete -= freeAttackQTEComplete;
        }
    }
}
