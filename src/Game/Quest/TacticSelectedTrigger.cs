/*
 * Battle trigger with no settings that ends when the battle controller raises onTacticSelected.
 * actionEnd is attached directly once the battle is ready and removed on shutdown, unless no
 * controller instance exists.
 */
using Core;
using System;
using Game.Battle;

namespace Game.Quest
{
    [ActionData("tactic_selected", "Battle/Tactic Selected")]
    public class TacticSelectedTriggerData : BaseActionData
    {
        public override QuestActionType actionType
        {
            get
            {
                return QuestActionType.client;
            }
        }
    }

    [Action("tactic_selected")]
    public class TacticSelectedTrigger : BattleAction
    {
        public TacticSelectedTrigger(ILog log) : base(log)
        { }

        override protected void battleReady()
        {
            base.battleReady();
            BattleController.instance.onTacticSelected += actionEnd;
        }

        override protected void shutdownActions()
        {
            base.shutdownActions();
            if (BattleController.instance != null) BattleController.instance.onTacticSelected -= actionEnd;
        }
    }
}
