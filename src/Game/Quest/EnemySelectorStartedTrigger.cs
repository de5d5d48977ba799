/*
 * Completes when the battle controller raises its enemy-selector event, as a battle trigger. It
 * subscribes in battleReady and unsubscribes in shutdownActions. With onlyIfHate set, only
 * openings flagged as hated count. Openings during auto battle are always ignored.
 */
using System;
using Core;
using Game.Battle;

namespace Game.Quest
{
    [ActionData("enemy_selector_started", "Battle/Enemy Selector Started")]
    public class EnemySelectorStartedTriggerData : BaseActionData
    {
        [ActionField("Only If Hate:")]
        public bool onlyIfHate;

        public override QuestActionType actionType
        {
            get
            {
                return QuestActionType.client;
            }
        }
    }

    [Action("enemy_selector_started")]
    public class EnemySelectorStartedTrigger : BattleAction
    {
        public EnemySelectorStartedTrigger(ILog log) : base(log)
        {}

        override protected void battleReady()
        {
            base.battleReady();
            BattleController.instance.onSelector += onSelect;
        }

        private void onSelect(bool isHated)
        {
            EnemySelectorStartedTriggerData data = _actionData as EnemySelectorStartedTriggerData;
            // Selector events raised while auto battle is on never end the action.
            if (BattleController.instance != null && BattleController.instance.isAutoBattle) return;
            // This equals !onlyIfHate || isHated: with onlyIfHate false every call ends the
            // action, and with it true only isHated = true does.
            if (!data.onlyIfHate || (data.onlyIfHate && isHated))
            {
                actionEnd();
            }
        }

        override protected void shutdownActions()
        {
            base.shutdownActions();
            // Skips unsubscribing when no controller instance exists at shutdown.
            if (BattleController.instance != null) BattleController.instance.onSelector -= onSelect;
        }
    }
}
