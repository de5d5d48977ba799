/*
 * Battle state in which the player picks an enemy to attack. The step pairs the first hero in the
 * generator's turn order, as player Attacker, with every living enemy whose turn entry is an
 * Attack, as Defenders, and requests a Selector cutscene. The gesture receives the caller's extra
 * data. After it runs, getNextState reads the result and treats an int as the chosen enemy's hero
 * id, which becomes the generator's next enemy. The state then always continues to Action.
 */
namespace Game.Battle
{
    using System.Collections.Generic;
    using Data.Battle;
    using Data.GameObjects;
    using Game.Battle.Generator;

    public class SelectorBattleState : BattleState
    {
        public SelectorBattleState(ILog log, IBattleModel battleModel, IBattleController battleController) : base(
            log, battleModel, battleController)
        {

        }

        public override BattleStep getNextStep()
        {
            var turnOrder = _battleModel.battleGenerator.getTurnOrder();
            var step = getStepForSelector(turnOrder);
            return step;
        }

        private void setHeroFromSelector(HeroTurnMeta[] turnOrder, int enemyOrderId)
        {
            _battleModel.battleGenerator.setNextEnemy(_battleModel.getHero(enemyOrderId));
        }

        private BattleStep getStepForSelector(HeroTurnMeta[] turnOrder)
        {
            var battleStep = new BattleStep();
            var stepHeroes = new List<BattleStepHero>();
            // The first turn-order entry is labelled the player's Attacker whatever its actual
            // side.
            stepHeroes.Add(new BattleStepHero(_log, turnOrder[0].heroId, HeroRole.Attacker, HeroSide.Player));
            var enemies = getEnemies(turnOrder);
            for (var i = 0; i < enemies.Count; i++)
            {
                stepHeroes.Add(new BattleStepHero(_log, enemies[i].heroId, HeroRole.Defender, HeroSide.Enemy));
            }

            battleStep.Heroes = stepHeroes.ToArray();

            return battleStep;
        }

        public override Sequences.SequenceQuery getSequenceQuery(BattleStep step)
        {
            var seqQuery = new Sequences.SequenceQuery();
            seqQuery.category = CutsceneSequenceCategory.Selector;
            FillQueryWithHeroes(step, seqQuery);
            return seqQuery;
        }

        private List<HeroTurnMeta> getEnemies(HeroTurnMeta[] turnOrder)
        {
            var enemies = new List<HeroTurnMeta>();
            for (var i = 0; i < turnOrder.Length; i++)
            {
                var turnOrderHero = turnOrder[i];
                var hero = _battleModel.getHero(turnOrderHero.heroId);
                // Dead enemies and enemy entries for other ability types are not offered as
                // targets, and an enemy listed twice with Attack appears twice.
                if (hero.IsLive
                    && hero.Side == HeroSide.Enemy
                    && turnOrder[i].abilityType == AbilityType.Attack)
                {
                    enemies.Add(turnOrder[i]);
                }
            }

            return enemies;
        }

        public override void setupGesture(ISpecialGesture gesture, object additionalData = null)
        {
            gesture.setParameters(additionalData);
        }

        public override BattleStateType getNextState()
        {
            var lastGestureData = _battleController.getLastGestureData();
            var turnOrder = _battleModel.battleGenerator.getTurnOrder();
            // Any result that is not an int, null included, leaves the next enemy unchanged.
            if (lastGestureData != null && lastGestureData is int)
                setHeroFromSelector(turnOrder, (int) lastGestureData);
            return BattleStateType.Action;
        }
    }
}
