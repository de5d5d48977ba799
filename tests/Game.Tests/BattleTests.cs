/*
 * Checks the battle code three ways: the damage one attacker deals to one target once buffs and
 * armour apply, the heal ability's effect on a list of heroes, and a whole battle driven through
 * the state machine. The helpers build heroes with one plain attack ability, and services whose
 * every call returns a default value. The third test takes its battle parameters, pseudorandom
 * table and tactics library from the game's IoC container. For that reason the class shares the
 * engine-loop collection with the tests that swap that container.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Data.Battle;
using Data.GameObjects;
using Game.Auxiliary;
using Game.Battle;
using Game.Battle.Generator;
using Platform.Log;
using Platform.Storage;
using Xunit;


namespace Game.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, never in parallel, so no test here
    /// sees a swapped TheGame.ioc.
    /// </summary>
    [Collection("engine loop")]
    public class BattleTests
    {
        /// <summary>
        /// Interface stand-in for the services the battle only passes on: every call gives the
        /// default value.
        /// </summary>
        public class Blank : DispatchProxy
        {
            protected override object Invoke(MethodInfo method, object[] args)
            {
                // System.Void counts as a value type in reflection, so it is left out before
                // Activator.CreateInstance builds the zero value, such as 0 or false, for real
                // value-type results; void and reference results get null.
                return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
            }
        }

        private static T blank<T>() where T : class
        {
            // DispatchProxy.Create accepts only an interface for T, and it needs Blank to be
            // unsealed with a parameterless constructor.
            return DispatchProxy.Create<T, Blank>();
        }

        private static readonly Platform.Log.ILog Log = new UnityLog();

        private static GOHero hero(string name, HeroSide side, float health, float damage, float initiative)
        {
            // Every hero crits for 1.5 times its damage and carries a single Attack ability, so
            // heroes differ only in name, side, health, damage and initiative.
            var result = new GOHero { HeroName = name, Side = side, BaseMaxHealth = health, BaseDamage = damage, BaseInitiative = initiative, BaseCritDamage = 1.5f };
            result.HeroAbilities.Add(new GOHeroAbility { AbilityName = "attack", AbilityType = AbilityType.Attack });
            return result;
        }

        [Fact]
        public void damageAddsAttackerBuffsInOrderThenTakesTheTargetsArmour()
        {
            var attacker = hero("a", HeroSide.Player, 100, 100, 1);
            var target = hero("b", HeroSide.Enemy, 100, 10, 1);
            attacker.HeroBuffs.addBuff(new GOHeroBuff { BuffName = "rage", DamageCoef = 0.5f });
            // Coefficients apply in order to the running total: 0.5 of 100 gives 150, then 0.2 of
            // 150 adds 30 rather than 20.
            attacker.HeroBuffs.addBuff(new GOHeroBuff { BuffName = "tactic", DamageCoef = 0.2f });
            target.HeroBuffs.addBuff(new GOHeroBuff { BuffName = "armour", ArmorCoef = 0.3f });
            target.HeroBuffs.addBuff(new GOHeroBuff { BuffName = "hate", ArmorCoef = 0.5f, TargetFaction = GOHeroFaction.native });

            var damage = new Damage(Log, attacker, target);

            // 100 + 50 + 30 = 180, less 30% armour; the armour bound to another faction is left out.
            Assert.Equal(126f, damage.fullDamage, 3);
            // The modifier parts are the two buffs less the armour: 50 + 30 - 54.
            Assert.Equal(26f, damage.getDamageByTypes(DamageType.Mod), 3);
        }

        [Fact]
        public void healAbilityHealsEveryAllyByTheCastersDamageAndBonus()
        {
            var healer = hero("healer", HeroSide.Player, 100, 100, 1);
            var ally = hero("ally", HeroSide.Player, 100, 10, 1);
            var enemy = hero("enemy", HeroSide.Enemy, 100, 10, 1);
            // The buff's 0.2 lifts the healer's damage from 100 to 120, and the ability's
            // heal_coef of 1.5 turns that into the 180 each ally receives.
            healer.HeroBuffs.addBuff(new GOHeroBuff { BuffName = "dmg", DamageCoef = 0.2f });
            var heroes = new List<GOHero> { healer, ally, enemy };
            var ability = new HeroAbilityFactory(Log, new RandomWithChance(1)).getAbility("heal");

            // The heal coefficient comes from the ability data passed here, not from the healer's
            // own attack ability.
            ability.setUp(healer, heroes, new GOHeroAbility { AbilityName = "heal", AbilityType = AbilityType.Active, heal_coef = 1.5f }, null, null);
            BattleStep step = ability.turn();

            // Only the two Player-side heroes, the healer included, are healed; the enemy gets no
            // entry, which the ids 0 and 1, their places in the list, confirm.
            Assert.Equal(2, step.Heroes.Length);
            Assert.All(step.Heroes, stepHero => Assert.Equal(180f, stepHero.Heal, 3));
            Assert.Equal(new[] { 0, 1 }, Array.ConvertAll(step.Heroes, stepHero => stepHero.Id));
            Assert.True(step.isSpecial);
        }

        [Fact]
        public void stateMachineTakesABattleOfTwoEnemySetsToItsEnd()
        {
            var storage = blank<ISimpleDiskStorage>();
            var model = new BattleModel(Log, TheGame.ioc.getClass<IBattleParameters>(), blank<IGameModel>(), null, blank<Core.IEventDispatcher>(),
                blank<Game.Stat.IStatDataAggregator>(), TheGame.ioc.getClass<IPseudorandomTable>(), TheGame.ioc.getClass<ISimpleLibrary<BattleTactic>>());
            var generator = new BattleGenerator(Log, storage);
            var controller = blank<IBattleController>();
            var result = new BattleResult();
            var players = new[] { hero("p1", HeroSide.Player, 500, 60, 5), hero("p2", HeroSide.Player, 500, 50, 3) };
            var packs = new[]
            {
                new HeroesPack { heroes = new[] { hero("e1", HeroSide.Enemy, 80, 10, 4), hero("e2", HeroSide.Enemy, 80, 10, 1) } },
                new HeroesPack { heroes = new[] { hero("e3", HeroSide.Enemy, 90, 10, 2) } }
            };
            // The hero_hp entry of 0.25 raises enemy health by a quarter: 90 becomes 112.5, as the
            // assertions at the end check.
            model.init(new BattleFlowParameters(), new BattleSettings { attackProbability = 75 }, generator, result, false, string.Empty,
                new Dictionary<string, float>(), new Dictionary<string, float> { { "hero_hp", 0.25f } }, players, packs);
            generator.setAttackProbability(75);
            var states = new Dictionary<BattleStateType, IBattleState>
            {
                { BattleStateType.AlliesPresent, new AlliesPresentBattleState(Log, model, controller) },
                { BattleStateType.Action, new ActionBattleState(Log, model, controller) },
                { BattleStateType.Dodge, new DodgeBattleState(Log, model, controller) },
                { BattleStateType.Selector, new SelectorBattleState(Log, model, controller) },
                { BattleStateType.Neutral, new NeutralBattleState(Log, model, controller) },
                { BattleStateType.End, new EndBattleState(Log, model, controller) },
                { BattleStateType.EndLoop, new EndBattleStateLoop(Log, model, controller) },
                { BattleStateType.PhaseEnd, new PhaseEndBattleState(Log, model, controller) }
            };

            model.initBattle();
            model.startNextBattleSegment();
            generator.initialSortHeroes();
            var visited = new List<BattleStateType>();
            BattleStateType type = BattleStateType.AlliesPresent;
            // The 500-step bound stops a battle that never ends from hanging the test; the
            // assertion after the loop then fails instead.
            for (int i = 0; i < 500 && type != BattleStateType.EndLoop; i++)
            {
                // When one pack is beaten and another remains, the next segment starts and the
                // machine resumes from PhaseEnd, which is why PhaseEnd must appear in visited.
                if (model.isBattleSegmentComplete && !model.isBattleComplete)
                {
                    model.startNextBattleSegment();
                    generator.initialSortHeroes();
                    type = BattleStateType.PhaseEnd;
                }
                visited.Add(type);
                IBattleState state = states[type];
                BattleStep step = state.getNextStep();
                Assert.NotNull(state.getSequenceQuery(step));
                // The automatic gesture: every player attack is a perfect one.
                if (type == BattleStateType.Action && (step.ActionType == SequenceType.Hit || step.ActionType == SequenceType.FreeAttack))
                    model.generateNextBattleStepWithQTE(1f);
                type = state.getNextState();
            }

            Assert.Equal(BattleStateType.EndLoop, type);
            Assert.True(model.isBattleComplete);
            Assert.True(result.isWin);
            // The three enemies of both packs are numbered 0 to 2 in pack order, and getKilledSet
            // counts the two beaten packs.
            Assert.Equal(new[] { 0, 1, 2 }, result.killedEnemies);
            Assert.Equal(2, model.getKilledSet());
            Assert.Contains(BattleStateType.PhaseEnd, visited);
            Assert.Contains(BattleStateType.End, visited);
            Assert.Equal(112.5f, packs[1].heroes[0].BaseMaxHealth, 3);
            // The damage dealt must cover at least 2 × 100 + 112.5, the three enemies' health once
            // raised by a quarter.
            Assert.True(generator.dmg >= 2 * 100f + 112.5f);
        }
    }
}
