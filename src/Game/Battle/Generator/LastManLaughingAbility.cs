/*
 * Gives the owner a lasting static crit chance buff once it becomes the last living hero of its
 * side, once per battle. After damage, both turn hooks check that the owner is alive, not stunned,
 * alone among the living heroes of a side that has more than one hero, and that the ability is
 * unused. They then insert an uninterruptible passive turn for the owner and switch the ability
 * off. onCastSelf adds the buff.
 */
namespace Game.Battle.Generator
{
    using System;
    using System.Collections.Generic;
    using Data.Battle;
    using Data.GameObjects;

    [Ability("last_man_crit")]
    public class LastManLaughingAbility : HeroAbility
    {
        public LastManLaughingAbility(ILog log, RandomWithChance rand) : base(log, rand)
        {
        }

        protected override AbilityEnemiesCount abilityEnemiesCount() { return AbilityEnemiesCount.Single; }
        protected override AbilitySide abilitySide() { return AbilitySide.Allies; }

        protected override void onCastSelf(GOHero hero, BattleStepHero attacker)
        {
            GOHeroBuff buff = createDefaultBuff(BuffType.Positive, true);
            buff.CritChanceStatic = _abilityData.crit_chance_static;
            buff.IsInfinite = true;
            addBuff(hero, null, buff);
        }

        public override BattleStep turnCorrectAfterDamage(BattleStep step, HeroRole heroRole)
        {
            // The owner's position in _heroes is used as the hero id of the inserted turn.
            int heroIndex = _heroes.FindIndex((hero) => { return hero == _hero; });
            List<GOHero> heroesOfSide = _heroes.FindAll((hero) => { return hero.Side == _hero.Side; });
            List<GOHero> heroesOfSideLive = heroesOfSide.FindAll((hero) => { return hero.IsLive; });

            // heroesOfSide includes dead heroes, so a side that started with a single hero never
            // triggers this.
            if (!_hero.HeroBuffs.Stun && _hero.IsLive && heroesOfSideLive.Count == 1 && heroesOfSide.Count > 1 &&
                _abilityData.IsActive)
            {
                // The passive turn is always inserted at slot 1, and the step is returned as
                // given.
                _battleGenerator.insertHeroTurn(1, new HeroTurnMeta()
                {
                    abilityType = AbilityType.Passive,
                    cannotBeInterapt = true,
                    heroId = heroIndex
                });
                // Deactivating here keeps the continue hook from inserting a second turn.
                _abilityData.IsActive = false;
            }

            return step;
        }

        public override BattleStep turnContinueCorrectAfterDamage(BattleStep step, HeroRole heroRole)
        {
            // The same check as after a normal turn, run after a continued turn.
            int heroIndex = _heroes.FindIndex((hero) => { return hero == _hero; });
            List<GOHero> heroesOfSide = _heroes.FindAll((hero) => { return hero.Side == _hero.Side; });
            List<GOHero> heroesOfSideLive = heroesOfSide.FindAll((hero) => { return hero.IsLive; });

            if (!_hero.HeroBuffs.Stun && _hero.IsLive && heroesOfSideLive.Count == 1 && heroesOfSide.Count > 1 &&
                _abilityData.IsActive)
            {
                _battleGenerator.insertHeroTurn(1, new HeroTurnMeta()
                {
                    abilityType = AbilityType.Passive,
                    cannotBeInterapt = true,
                    heroId = heroIndex
                });
                _abilityData.IsActive = false;
            }
            return step;
        }
    }
}
