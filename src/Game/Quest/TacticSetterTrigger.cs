/*
 * Supplies tactic names to the battle controller, as a battle trigger. Its handler on onTacticSet
 * returns the configured list as an array and ends the action in the same call. The handler is
 * attached once the battle is ready and detached on shutdown.
 */
using System;
using Core;
using System.Collections.Generic;
using Game.Battle;

namespace Game.Quest
{
    [ActionData("tactic_setter", "Battle/Tactic Setter Trigger")]
    public class TacticSetterTriggerData : BaseActionData
    {
        [ActionField("Tactics Name:")]
        public List<string> tacticsName;

        public override QuestActionType actionType
        {
            get
            {
                return QuestActionType.client;
            }
        }
    }

    [Action("tactic_setter")]
    public class TacticSetterTrigger : BattleAction
    {
        public TacticSetterTrigger(ILog log) : base(log)
        {}

        override protected void battleReady()
        {
            base.battleReady();
            BattleController.instance.onTacticSet += getTacticsName;
        }

        /// <summary>
        /// The array is built before actionEnd runs, so the caller gets the configured names even
        /// though the action finishes inside this call. tacticsName must not be null.
        /// </summary>
        private string[] getTacticsName()
        {
            string[] tacticsNameArray = (_actionData as TacticSetterTriggerData).tacticsName.ToArray();
            actionEnd();
            return tacticsNameArray;
        }

        override protected void shutdownActions()
        {
            base.shutdownActions();
            if (BattleController.instance != null) BattleController.instance.onTacticSet -= getTacticsName;
        }
    }
}
