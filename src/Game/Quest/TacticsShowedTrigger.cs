/*
 * Battle trigger with no settings that ends when the battle controller raises onTacticsShowed.
 * actionEnd is attached directly once the battle is ready. shutdownActions detaches it, and skips
 * the detach if no controller instance exists.
 */
using System;
using Core;
using Game.Battle;

namespace Game.Quest
{
    [ActionData("tactics_showed", "Battle/Tactics Showed")]
    public class TacticsShowedTriggerData : BaseActionData
    {
        public override QuestActionType actionType
        {
            get
            {
                return QuestActionType.client;
            }
        }
    }

    [Action("tactics_showed")]
    public class TacticsShowedTrigger : BattleAction
    {
        public TacticsShowedTrigger(ILog log) : base(log)
        { }

        override protected void battleReady()
        {
            base.battleReady();
            BattleController.instance.onTacticsShowed += actionEnd;
        }

        override protected void shutdownActions()
        {
            base.shutdownActions();
            if (BattleController.instance != null) BattleController.instance.onTacticsShowed -= actionEnd;
        }
    }
}
