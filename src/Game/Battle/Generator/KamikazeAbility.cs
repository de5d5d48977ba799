/*
 * Turns a lethal hit on the owner into a final attack on all enemies, once per battle. Before
 * damage, both turn hooks check whether the queued damage would kill the owner while at least one
 * ally survives the step. If so, the owner's damage is cut so it keeps one health, it is marked
 * dead, an uninterruptible passive turn for it is inserted, and the ability is switched off.
 * onCastSelf deals the owner damage equal to its current health, and onTurn gives each target
 * enemy damage scaled by damage_coef.
 */
namespace Game.Battle.Generator
{
    using System.Collections.Generic;
    using Data.Battle;
    using Data.GameObjects;

    [Ability("death_aoe")]
    public class KamikazeAbility : HeroAbility
    {
        public KamikazeAbility(ILog log, RandomWithChance rand) : base(log, rand) { }

        protected override AbilityEnemiesCount abilityEnemiesCount() { return AbilityEnemiesCount.Multiple; }
        protected override AbilitySide abilitySide() { return AbilitySide.Enemies; }

        protected override void onCastSelf(GOHero hero, BattleStepHero attacker)
        {
            base.onCastSelf(hero, attacker);
            Damage damage = new Damage();
            // The damage equals current health, so the owner ends at zero.
            damage.addDamage("Die Hard", hero.CurrentHealth, DamageType.Base);
            attacker.Damage = damage;
        }

        protected override void onTurn(GOHero enemy, BattleStepHero defender)
        {
            // The damage is built from the owner against this enemy, then modified by damage_coef
            // under the multi_attack label.
            Damage damage = new Damage(_log, _hero, enemy);
            damage.applyMod("multi_attack", _abilityData.damage_coef, DamageType.Base);
            defender.Damage = damage;
        }

        public override BattleStep turnCorrectBeforeDamage(BattleStep step, HeroRole heroRole)
        {
            turnCorrect(step, heroRole);
            return base.turnCorrectBeforeDamage(step, heroRole);
        }

        public override BattleStep turnContinueCorrectBeforeDamage(BattleStep step, HeroRole heroRole)
        {
            turnCorrect(step, heroRole);
            return base.turnContinueCorrectBeforeDamage(step, heroRole);
        }

        private void turnCorrect(BattleStep step, HeroRole heroRole)
        {
            // The owner's position in _heroes is the Id used in step entries and in the inserted
            // turn.
            int heroIndex = _heroes.IndexOf(_hero);
            BattleStepHero attackerStep = System.Array.Find(step.Heroes, (hero) => { return hero.Id == heroIndex; });

            // Only living heroes on the owner's side count here, the owner included.
            List<GOHero> heroesOfSide = _heroes.FindAll((hero) => { return hero.Side == _hero.Side && hero.IsLive; });

            // All of these must hold: the owner is not stunned, another living ally exists, the
            // ability is unused, the owner has an entry in the step, and its queued damage is at
            // least its current health.
            if (!_hero.HeroBuffs.Stun && heroesOfSide.Count > 1 &&
                _abilityData.IsActive && attackerStep != null && _hero.CurrentHealth - attackerStep.Damage.fullDamage <= 0f)
            {
                var deathCountAfter = getDeathCountAfter(step, heroesOfSide);
                // The owner counts among the dead, so the test passes only if some other ally
                // survives. With 3 live allies and 2 dying it fires; with all 3 dying it does not.
                if (deathCountAfter < heroesOfSide.Count)
                {
                    // The turn goes into slot 0 when the owner is the step's first entry,
                    // otherwise into slot 1.
                    _battleGenerator.insertHeroTurn(heroIndex == step.Heroes[0].Id ? 0 : 1, new HeroTurnMeta()
                    {
                        abilityType = AbilityType.Passive,
                        cannotBeInterapt = true,
                        heroId = heroIndex
                    });

                    Damage damage = new Damage();
                    // The replaced hit leaves the owner at one health: 30 health takes 29. At 1.2
                    // health or less it takes 0.
                    damage.addDamage("Die Hard", _hero.CurrentHealth > 1.2f ? _hero.CurrentHealth - 1f : 0f, DamageType.Base);
                    attackerStep.Damage = damage;
                    attackerStep.IsDead = true;
                    // Switching the ability off keeps this from firing a second time.
                    _abilityData.IsActive = false;
                }
            }
        }

        /// <summary>
        /// Counts group members whose health minus queued damage in this step is at most zero.
        /// Members with no entry in the step are not counted.
        /// </summary>
        private int getDeathCountAfter(BattleStep step, List<GOHero> heroGroup)
        {
            int deadCount = 0;
            for (int idx = 0; idx < heroGroup.Count; idx++)
            {
                int heroIndex = _heroes.IndexOf(heroGroup[idx]);
                BattleStepHero hero = System.Array.Find(step.Heroes, (temp) => { return temp.Id == heroIndex; });
                if (hero != null && heroGroup[idx].CurrentHealth - hero.Damage.fullDamage <= 0f)
                {
                    deadCount++;
                }
            }
            return deadCount;
        }
    }
}
