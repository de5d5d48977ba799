/*
 * Battle outcome contract: hero lists from before and after the fight, a win flag, killed enemies
 * as ints, progress, base and additional rewards, and settable tournament, building and boss
 * results.
 */
using System.Collections.Generic;
using Data.GameObjects;
using Game.Auxiliary;
using Game.Mission;

namespace Game.Battle
{
    public interface IBattleResult
    {
        List<PlayerHero> heroesBeforeBattle { get; }
        List<PlayerHero> heroesAfterBattle { get; }

        bool isWin { get; }
        int[] killedEnemies { get; }

        ProgressRelative progress { get; }
        RecompenseHelper rewards { get; }
        RecompenseHelper rewardsAdditional { get; }
        /// <summary>
        /// The tournament, building and boss results have setters, unlike the other members.
        /// </summary>
        TournamentResult tournamentResult { get; set; }

        BuildingResult buildingResult { get; set; }
        BossResult bossResult { get; set; }
    }
}
