/*
 * Ends when the player's rage value meets a comparison against a configured amount, as a battle
 * trigger. Execute copies the amount and condition, then calls the base Execute. The handler is
 * attached to onPlayerRageChanged once the battle is ready, and each reported value is tested
 * against the chosen condition. The autoEnd field is exposed through isActionAutoEnd, and shutdown
 * detaches the handler.
 */
using Core;
using System;
using Game.Battle;

namespace Game.Quest
{
    [ActionData("full_player_rage_trigger", "Battle/Player Rage Trigger")]
    public class PlayerRageTriggerData : BaseActionData
    {
        /// <summary>
        /// Each value is applied as "rageValue compared to rageAmount"; the default is
        /// SmallOrEqual.
        /// </summary>
        public enum Condition
        {
            SmallOrEqual,
            GreatOrEqual,
            Greater,
            Smaller,
        }

        [ActionField("Rage Amount:")]
        public int rageAmount;

        [ActionField("Condition:", 1)]
        public Condition condition = Condition.SmallOrEqual;

        [ActionField("Auto End:", 2)]
        public bool autoEnd = true;

        public override bool isActionAutoEnd
        {
            get
            {
                return autoEnd;
            }
        }

        public override QuestActionType actionType
        {
            get
            {
                return QuestActionType.client;
            }
        }
    }

    [Action("full_player_rage_trigger")]
    public class PlayerRageTrigger : BattleAction
    {
        private int _rageAmount;
        private PlayerRageTriggerData.Condition _condition;

        public PlayerRageTrigger(ILog log) : base(log)
        { }

        public override void Execute(object actionData)
        {
            // These are cached before base.Execute, so they are already set when the base
            // processing runs.
            _rageAmount = (actionData as PlayerRageTriggerData).rageAmount;
            _condition = (actionData as PlayerRageTriggerData).condition;
            base.Execute(actionData);
        }

        override protected void battleReady()
        {
            base.battleReady();
            BattleController.instance.onPlayerRageChanged += playerRageChanged;
        }

        private void playerRageChanged(int rageValue)
        {
            // Example with rageAmount 50: GreatOrEqual ends at 50 or more, Greater at 51 or more,
            // SmallOrEqual at 50 or less, and Smaller at 49 or less. Only values passed with
            // change events are checked.
            if ((_condition == PlayerRageTriggerData.Condition.GreatOrEqual && rageValue >= _rageAmount) ||
                (_condition == PlayerRageTriggerData.Condition.SmallOrEqual && rageValue <= _rageAmount) ||
                (_condition == PlayerRageTriggerData.Condition.Greater && rageValue > _rageAmount) ||
                (_condition == PlayerRageTriggerData.Condition.Smaller && rageValue < _rageAmount))
            {
                actionEnd();
            }
        }

        override protected void shutdownActions()
        {
            base.shutdownActions();
            // Skips unsubscribing when no controller instance exists at shutdown.
            if (BattleController.instance != null) BattleController.instance.onPlayerRageChanged -= playerRageChanged;
        }
    }
}
