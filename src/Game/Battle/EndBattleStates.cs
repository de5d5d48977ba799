/*
 * Battle states for the end of a fight, driven by the model's isWin result. EndBattleState
 * produces one step with the winning side as Attacker and the losing side as Dead, requests an End
 * cutscene in the current arena and moves to EndLoop. EndBattleStateLoop keeps only the losers as
 * Dead and asks for the EndLoop category. It names EndLoop again as its successor, so the closing
 * state repeats.
 */
namespace Game.Battle
{
    using System.Collections.Generic;
    using Data.Battle;

    public class EndBattleState : BattleState
    {
        public EndBattleState(ILog log, IBattleModel battleModel, IBattleController battleController) : base(
            log, battleModel, battleController)
        {
        }

        public override BattleStep getNextStep()
        {
            var isPlayerWin = _battleModel.isWin.Value;
            var stepHeroes = new List<BattleStepHero>();
            // The last enemy set goes to whichever group is the enemies: the winners when the
            // enemy won, the losers when the player won.
            stepHeroes.AddRange(getStepHeroes(
                isPlayerWin ? Data.GameObjects.HeroSide.Player : Data.GameObjects.HeroSide.Enemy,
                HeroRole.Attacker, true, isPlayerWin ? null : _battleModel.getLastEnemiesSet()));
            stepHeroes.AddRange(getStepHeroes(
                isPlayerWin ? Data.GameObjects.HeroSide.Enemy : Data.GameObjects.HeroSide.Player,
                HeroRole.Dead, false, isPlayerWin ? _battleModel.getLastEnemiesSet() : null));
            return new BattleStep()
            {
                Heroes = stepHeroes.ToArray()
            };
        }

        public override Sequences.SequenceQuery getSequenceQuery(BattleStep step)
        {
            var seqQuery = new Sequences.SequenceQuery();
            seqQuery.category = CutsceneSequenceCategory.End;
            seqQuery.arena = _battleController.currentArena;
            seqQuery.heroes = new List<Sequences.HeroQuery>();
            // Only each hero's role is copied into the query, in step order.
            for (var i = 0; i < step.Heroes.Length; i++)
            {
                var queryHero = new Sequences.HeroQuery();
                queryHero.heroRole = step.Heroes[i].Role;
                seqQuery.heroes.Add(queryHero);
            }
            return seqQuery;
        }

        public override BattleStateType getNextState()
        {
            return BattleStateType.EndLoop;
        }
    }

    public class EndBattleStateLoop : EndBattleState
    {
        public EndBattleStateLoop(ILog log, IBattleModel battleModel, IBattleController battleController) : base(
            log, battleModel, battleController)
        {
        }

        public override BattleStep getNextStep()
        {
            var isPlayerWin = _battleModel.isWin.Value;
            var stepHeroes = new List<BattleStepHero>(getStepHeroes(
                isPlayerWin ? Data.GameObjects.HeroSide.Enemy : Data.GameObjects.HeroSide.Player,
                HeroRole.Dead, false, isPlayerWin ? _battleModel.getLastEnemiesSet() : null));
            return new BattleStep()
            {
                Heroes = stepHeroes.ToArray()
            };
        }

        public override Sequences.SequenceQuery getSequenceQuery(BattleStep step)
        {
            // Reuses the base query's arena and roles and only swaps the category.
            var seqQuery = base.getSequenceQuery(step);
            seqQuery.category = CutsceneSequenceCategory.EndLoop;
            return seqQuery;
        }

        public override BattleStateType getNextState()
        {
            // Returning its own state type keeps the battle in this closing state.
            return BattleStateType.EndLoop;
        }
    }
}
