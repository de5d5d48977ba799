/*
 * Battle state that replays the model's current step unchanged and requests a Neutral cutscene for
 * its heroes without setting an arena. BattleStateHelper picks the next state from the model.
 */
namespace Game.Battle
{
    using Data.Battle;

    public class NeutralBattleState : BattleState
    {
        public NeutralBattleState(ILog log, IBattleModel battleModel, IBattleController battleController) : base(
            log, battleModel, battleController)
        {
        }

        public override BattleStep getNextStep()
        {
            return _battleModel.currentStep;
        }

        public override Sequences.SequenceQuery getSequenceQuery(BattleStep step)
        {
            var seqQuery = new Sequences.SequenceQuery();
            seqQuery.category = CutsceneSequenceCategory.Neutral;
            FillQueryWithHeroes(step, seqQuery);
            return seqQuery;
        }

        public override BattleStateType getNextState()
        {
            return BattleStateHelper.getBattleState(_battleModel);
        }
    }
}
