/*
 * Battle model contract. It holds the heroes, enemy packs, buffs, settings and generator, produces
 * steps with or without a QTE result, tracks completion of the segment and of the whole battle
 * along with a nullable win state, and exposes tactics and hero lookups.
 */
using Data.GameObjects;
using Data.Battle;
using Game.Battle.Generator;
using System.Collections.Generic;

namespace Game.Battle
{
    public interface IBattleModel
    {
        /// <summary>
        /// Player and enemy buffs arrive as separate string-to-float maps, and enemies arrive as
        /// HeroesPack groups rather than as single heroes.
        /// </summary>
        void init(BattleFlowParameters parameters, BattleSettings battleSettings, IBattleGenerator battleGenerator,
            BattleResult result, bool isAutobattle, string modifier,
            Dictionary<string, float> playerBuffs, Dictionary<string, float> enemiesBuff, GOHero[] heroes, HeroesPack[] enemies);

        void initBattle();
        void startNextBattleSegment();
        void generateBattle();
        /// <summary>
        /// isWin is a nullable bool, so besides true and false it can carry null.
        /// </summary>
        void battleFinish(bool? isWin);

        BattleStep generateNextBattleStep();
        BattleStep generateNextBattleStepWithQTE(float result);
        bool isFatality();
        IBattleGenerator battleGenerator { get; }
        BattleStep currentStep { get; }

        IBattleParameters battleParameters { get; }

        bool? isWin { get; set; }
        /// <summary>
        /// Segment completion and whole-battle completion are tracked separately, which fits
        /// startNextBattleSegment above.
        /// </summary>
        bool isBattleSegmentComplete { get; }
        bool isBattleComplete { get; }
        int prevPoisonedHeroId { get; }

        string modifier { get; }

        bool isPlayerHero(int heroId);
        void useAbility(int heroId);

        BattleTacticExtension[] getTactics();
        void setTactic(int id);
        BattleTacticExtension getCurrentTactic();
        void shutdown();

        string battleArena { get; }
        string generalBattleId { get; }
        string particularBattleId { get; }
        bool isAutoBattle { get; }

        GOHero getHero(int heroId);
        GOHero[] getHeroes();
        /// <summary>
        /// This overload restricts the result to one HeroSide.
        /// </summary>
        GOHero[] getHeroes(HeroSide side);
        List<int> getLastEnemiesSet();
        int getHeroIndex(GOHero hero);
        int getKilledSet();
        int getCurrentSet();
    }
}
