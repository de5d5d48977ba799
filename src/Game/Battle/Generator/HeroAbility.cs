/*
 * Base for every battle ability: setUp binds the caster, the shared hero list, the ability data,
 * the AI and the generator, and beforeBattle runs the passive setup hook. turn() picks targets,
 * builds a step with the attacker first and defenders after it, runs onCastSelf and onTurn, then
 * correctTurnStep. turnContinued() reuses the targets from the last turn() with the QTE result and
 * runs onContinueTurn then correctTurnContinueStep. Subclasses choose the target count and side
 * and override the hooks.
 */
namespace Game.Battle.Generator
{
    using Game.Battle;
    using Data.Battle;
    using Data.GameObjects;
    using System;
    using System.Reflection;
    using System.Collections.Generic;
    using UnityEngine;
    using System.Linq;

    /// <summary>
    /// An instance keeps per-battle state in its fields, so setUp must come before beforeBattle or
    /// turn, and turn before turnContinued.
    /// </summary>
    public abstract class HeroAbility : IHeroAbility
    {
        protected const string LogTag = "HeroAbility";

        /// <summary>
        /// Single picks one target, allowing a provoker; Multiple and Self both take every live
        /// hero of the side except the caster.
        /// </summary>
        protected enum AbilityEnemiesCount
        {
            Single,
            Multiple,
            Self
        }

        protected enum AbilitySide
        {
            Allies,
            Enemies
        }

        protected ILog _log;
        protected RandomWithChance _rand;
        protected IBattleGeneratorAI _ai;
        protected IBattleGenerator _battleGenerator;
        protected GOHero _hero;
        protected GOHero[] _enemies;
        protected GOHeroAbility _abilityData;
        /// <summary>
        /// Indexes into this list act as hero ids in steps, and setUp replaces it with the caller's
        /// list, so its order must stay stable during a battle.
        /// </summary>
        protected List<GOHero> _heroes = new List<GOHero>();
        /// <summary>
        /// The step most recently built by turn or turnContinued.
        /// </summary>
        protected BattleStep _step;
        /// <summary>
        /// Extra data from the last turnContinued call; null when none was given.
        /// </summary>
        protected object _turnContinueData;

        protected abstract AbilityEnemiesCount abilityEnemiesCount();
        protected abstract AbilitySide abilitySide();

        public HeroAbility(ILog log, RandomWithChance rand)
        {
            _log = log;
            _rand = rand;
        }

        public bool isEffectOnSingleTarget()
        {
            return abilityEnemiesCount() == AbilityEnemiesCount.Single;
        }

        public bool isEffectOnEnemies()
        {
            return abilitySide() == AbilitySide.Enemies;
        }

        #region Hooks

        /// <summary>
        /// createDefaultBuff uses the first entry as the buff's name.
        /// </summary>
        protected virtual string[] buffNames()
        {
            return new string[]
            {
              "default_buff"
            };
        }
        protected virtual void onCastSelf(GOHero hero, BattleStepHero attacker)
        {

        }

        protected virtual void onTurn(GOHero enemy, BattleStepHero defender)
        {

        }

        protected virtual void onContinueTurn(float qteResult, GOHero enemy, BattleStepHero defender)
        {

        }

        protected virtual void onBeforeBattle()
        {

        }

        public virtual BattleStep turnCorrectBeforeDamage(BattleStep step, HeroRole heroRole)
        {
            return step;
        }

        public virtual BattleStep turnContinueCorrectBeforeDamage(BattleStep step, HeroRole heroRole)
        {
            return step;
        }

        public virtual BattleStep turnCorrectAfterDamage(BattleStep step, HeroRole heroRole)
        {
            return step;
        }

        public virtual BattleStep turnContinueCorrectAfterDamage(BattleStep step, HeroRole heroRole)
        {
            return step;
        }

        protected virtual BattleStep correctTurnStep(BattleStep step)
        {
            return step;
        }

        protected virtual BattleStep correctTurnContinueStep(BattleStep step)
        {
            return step;
        }
        #endregion


        /// <summary>
        /// Stores the references it is given, so later changes to allHeroes are seen here.
        /// </summary>
        public void setUp(GOHero hero, List<GOHero> allHeroes, GOHeroAbility abilityData, IBattleGeneratorAI ai, IBattleGenerator battleGenerator)
        {
            _hero = hero;
            _heroes = allHeroes;
            _abilityData = abilityData;
            _ai = ai;
            _battleGenerator = battleGenerator;
        }

        public BattleStep turn()
        {
            List<GOHero> list = new List<GOHero>();
            HeroSide side = getSide(abilitySide(), _hero.Side);
            switch (abilityEnemiesCount())
            {
                case AbilityEnemiesCount.Single:

                    // A provoker on the caster forces it as the single target, except for
                    // AddMaleAttack abilities, which always pick through getEnemy.
                    GOHero provokerHero = _hero.HeroBuffs.Provoker;
                    if (provokerHero == null || _abilityData.AbilityType == AbilityType.AddMaleAttack)
                        provokerHero = getEnemy(side);

                    list.Add(provokerHero);

                    break;
                default:
                    // Default covers Multiple and Self: all live heroes of the side, minus the
                    // caster.
                    list = getHeroes(receiveHeroes(side));
                    list.Remove(_hero);
                    break;
            }


            _enemies = list.ToArray();
            _step = templateStep();
            onCastSelf(_hero, _step.Heroes[0]);
            // Defenders come out in the same order templateStep added _enemies, so array[i] is the
            // entry for _enemies[i].
            BattleStepHero[] array = Array.FindAll(_step.Heroes, (BattleStepHero hero) => hero.Role == HeroRole.Defender);
            for (int i = 0; i < _enemies.Length; i++)
            {
                onTurn(_enemies[i], array[i]);
            }
            _step = correctTurnStep(_step);
            return _step;
        }

        protected virtual GOHero getEnemy(HeroSide side)
        {
            return getRandomHero(receiveHeroes(side));
        }

        /// <summary>
        /// Targets are not picked again; _enemies from the previous turn() are used, and a fresh
        /// step means flags set during turn() are not carried over.
        /// </summary>
        public BattleStep turnContinued(float qteResult, object data = null)
        {
            _turnContinueData = data;

            _step = templateStep();
            BattleStepHero[] array = Array.FindAll(_step.Heroes, (BattleStepHero hero) => hero.Role == HeroRole.Defender);
            for (int i = 0; i < _enemies.Length; i++)
            {
                onContinueTurn(qteResult, _enemies[i], array[i]);
            }
            _step = correctTurnContinueStep(_step);
            return _step;
        }

        public void beforeBattle()
        {
            onBeforeBattle();
        }

        protected void addBuff(GOHero hero, BattleStepHero stepHero, GOHeroBuff newBuff)
        {
            // With a step hero given, the step is flagged to show a buff gain and whether it is
            // positive; with null, only the hero's buff list changes.
            if (stepHero != null)
            {
                stepHero.AddBuff = true;
                stepHero.IsPositiveBuff = newBuff.BuffType == BuffType.Positive;
            }
            hero.HeroBuffs.addBuff(newBuff);
        }

        /// <summary>
        /// Builds one attacker entry followed by one defender per target. Ids are indices in
        /// _heroes, so a hero missing from the list gets -1. The special name comes from the
        /// class's AbilityAttribute, and is empty if the class has none.
        /// </summary>
        protected virtual BattleStep templateStep()
        {
            BattleStepHero[] array = new BattleStepHero[1 + _enemies.Length];
            array[0] = new BattleStepHero();
            array[0].Id = _heroes.IndexOf(_hero);
            array[0].Role = HeroRole.Attacker;
            array[0].Side = _hero.Side;
            for (int i = 0; i < _enemies.Length; i++)
            {
                array[i + 1] = new BattleStepHero();
                array[i + 1].Id = _heroes.IndexOf(_enemies[i]);
                array[i + 1].Role = HeroRole.Defender;
                array[i + 1].Side = _enemies[i].Side;
            }

            AbilityAttribute[] attributes = GetType().GetCustomAttributes(typeof(AbilityAttribute), true) as AbilityAttribute[];
            string name = string.Empty;
            if (attributes.Length > 0)
                name = attributes[0].AbilityName;

            return new BattleStep
            {
                Heroes = array,
                SpecialName = name
            };
        }

        /// <summary>
        /// Rounds come from the ability's duration, the buff is credited to the caster, and its
        /// name is the first of buffNames().
        /// </summary>
        protected GOHeroBuff createDefaultBuff(BuffType buffType, bool showInInterface = true)
        {
            return new GOHeroBuff()
            {
                Rounds = _abilityData.duration,
                BuffType = buffType,
                BuffAbilityType = _abilityData.AbilityType,
                BuffName = buffNames()[0],

                Buffer = _hero,

                ShowInInterface = showInInterface
            };
        }

        #region Private methods

        private List<GOHero> getHeroes(Predicate<GOHero> predicate)
        {
            List<GOHero> list = _heroes.FindAll(predicate);
            return list;
        }

        protected int getHeroId(GOHero hero)
        {
            return _heroes.IndexOf(hero);
        }

        /// <summary>
        /// Uses _rand to pick an index uniformly among the heroes matching the predicate.
        /// </summary>
        private GOHero getRandomHero(Predicate<GOHero> predicate)
        {
            List<GOHero> list = getHeroes(predicate);
            return list[_rand.Next(list.Count)];
        }

        /// <summary>
        /// Allies keep the caster's side; Enemies map to the opposite side.
        /// </summary>
        private HeroSide getSide(AbilitySide abilSide, HeroSide heroSide)
        {
            if (abilSide == AbilitySide.Allies)
            {
                return heroSide;
            }
            return getOppositeSide(heroSide);
        }

        /// <summary>
        /// Player maps to side value 1 and every other side to 0.
        /// </summary>
        protected HeroSide getOppositeSide(HeroSide side)
        {
            int num;
            if (side == HeroSide.Player)
            {
                num = 1;
            }
            else
            {
                num = 0;
            }
            return (HeroSide)num;
        }

        /// <summary>
        /// The predicate keeps heroes of the given side, and only live ones unless onlyLive is
        /// false.
        /// </summary>
        private Predicate<GOHero> receiveHeroes(HeroSide side, bool onlyLive = true)
        {
            return (GOHero hero) => hero.Side == side && (hero.IsLive || !onlyLive);
        }

        #endregion
    }
}
