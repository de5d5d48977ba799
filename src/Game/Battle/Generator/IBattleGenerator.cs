/*
 * Battle step generator contract. Its members cover setup and teardown, preparing battle segments,
 * the hero roster and turn order, producing and resolving steps, rage, abilities, buffs and AI
 * choices, with events for special turns, rage changes, order changes, attacks and additional
 * damage.
 */
using Data.GameObjects;
using Data.Battle;

namespace Game.Battle.Generator
{
    using Modification;

    public interface IBattleGenerator
    {
        event System.Action<int, bool> onCreateSpecialTurn;
        event System.Action<bool, float, string> onRageChanged;
        event System.Action onHeroesOrderChange;
        event System.Action<BattleStep> onPreAttack;
        event System.Action<BattleStep> onPostAttack;
        event System.Action<int, Damage> onAdditionalDamage;

        float attackProbability { get; }
        int prevPoisonedHeroId { get; }
        IModification modification { get; }
        float dmg { get; }
        float dmg_taken { get; }
        float heal { get; }
        int getTurnId { get; }

        void init(IBattleParameters battleParams, IBattleModel battleModel, RandomWithChance rnd, bool isUseRage, bool isUsePassiveAbilities, string modifier);
        void shutdown();

        void prepareNewBattleSegment();

        void addHero(GOHero hero);
        void removeAllHeroes();
        /// <summary>
        /// Places a HeroTurnMeta at the given position, the same element type that getTurnOrder
        /// returns.
        /// </summary>
        void insertHeroTurn(int position, HeroTurnMeta turnMeta);
        void initialSortHeroes();

        BattleStep getNextStep();

        /// <summary>
        /// Takes a float result, the same type that IBattleController.generateBattleStepWithResult
        /// and gesture completion pass.
        /// </summary>
        BattleStep getStepResult(float result);

        bool getBattleResult();
        void turnEnd();
        void updateBuffs();

        HeroTurnMeta[] getTurnOrder();

        /// <summary>
        /// Same signature as IBattleGeneratorAI.setNextEnemy, and setAttackProbability below
        /// matches that interface too.
        /// </summary>
        void setNextEnemy(GOHero enemy);

        void useRage(int heroId);
        float getPlayerRage();
        string getPlayerRageDescription();
        void addRageToSide(HeroSide side, float rageValue);

        void activateHeroAbility(int heroId, HeroSide side);

        void setAttackProbability(float newValue);

        void setFatality(bool fatality);

        /// <summary>
        /// Mirrors IBattleGeneratorAI.getTactic with the same parameters.
        /// </summary>
        int getAITactic(int tacticsCount, bool isPlayer);

        BattleStep tryFatality();
    }
}
