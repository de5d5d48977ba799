/*
 * Battle state that closes a phase: player heroes attack, and the enemy side shown depends on the
 * model's current set. When the set is 2, all enemy defenders and the dead enemies appear and
 * PhaseEndEnemiesDead is requested. Otherwise only the first enemy defender appears, with the
 * PhaseEnd category. On leaving, hero buffs are refreshed through the battle generator before
 * BattleStateHelper picks the next state.
 */
namespace Game.Battle
{
    using System.Collections.Generic;
    using Data.Battle;

    public class PhaseEndBattleState : BattleState
    {
        public PhaseEndBattleState(ILog log, IBattleModel battleModel, IBattleController battleController) : base(
            log, battleModel, battleController)
        {
        }

        public override BattleStep getNextStep()
        {
            var stepHeroes = new List<BattleStepHero>();
            stepHeroes.AddRange(getStepHeroes(Data.GameObjects.HeroSide.Player, HeroRole.Attacker, true));
            if (_battleModel.getCurrentSet() == 2)
            {
                stepHeroes.AddRange(getStepHeroes(Data.GameObjects.HeroSide.Enemy, HeroRole.Defender));
                stepHeroes.AddRange(getStepHeroes(Data.GameObjects.HeroSide.Enemy, HeroRole.Dead, false));
            }
            else
            {
                // Needs at least one enemy defender, since indexing an empty list throws.
                stepHeroes.Add(getStepHeroes(Data.GameObjects.HeroSide.Enemy, HeroRole.Defender)[0]);
            }

            return new BattleStep()
            {
                Heroes = stepHeroes.ToArray()
            };
        }

        public override Sequences.SequenceQuery getSequenceQuery(BattleStep step)
        {
            var seqQuery = new Sequences.SequenceQuery();
            seqQuery.category = _battleModel.getCurrentSet() == 2
                ? CutsceneSequenceCategory.PhaseEndEnemiesDead
                : CutsceneSequenceCategory.PhaseEnd;
            seqQuery.arena = _battleController.currentArena;
            FillQueryWithHeroes(step, seqQuery);
            return seqQuery;
        }

        public override BattleStateType getNextState()
        {
            _battleModel.battleGenerator.updateBuffs();
            return BattleStateHelper.getBattleState(_battleModel);
        }
    }
}
