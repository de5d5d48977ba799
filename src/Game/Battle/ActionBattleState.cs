/*
 * Battle state for a normal action turn: it asks the model to generate the next step and builds a
 * cutscene query from that step. It also decides whether the turn ends here or goes on to the
 * dodge state.
 */
using Game.Sequences;
using Data.GameObjects;
using Data.Battle;
using Game.Battle.Generator;

namespace Game.Battle
{
    public class ActionBattleState : BattleState
    {
        public ActionBattleState(ILog log, IBattleModel battleModel, IBattleController battleController) : base(log, battleModel, battleController)
        {
        }

        public override BattleStep getNextStep()
        {
            return _battleModel.generateNextBattleStep();
        }

        public override SequenceQuery getSequenceQuery(BattleStep step)
        {
            SequenceQuery query = new SequenceQuery();
            // The plain "attack" special becomes an empty special name, so only real specials
            // reach the query.
            query.specialName = step.SpecialName == "attack" ? string.Empty : step.SpecialName;
            query.action = step.ActionType;
            query.arena = _battleController.currentArena;
            FillQueryWithHeroes (step, query);
            return query;
        }

        public override BattleStateType getNextState()
        {
            BattleStep step = _battleModel.currentStep;

            // A dodge caused by "free_attack" goes to the Dodge state without calling turnEnd;
            // DodgeBattleState.getNextState ends the turn instead.
            if (step.ActionType == SequenceType.Dodge || step.ActionType == SequenceType.DodgeDefend)
            {
                if (step.SpecialName == "free_attack")
                {
                    return BattleStateType.Dodge;
                }
            }
			_battleModel.battleGenerator.turnEnd();
            return BattleStateHelper.getBattleState(_battleModel);
        }
    }
}
