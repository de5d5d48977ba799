/*
 * Data holders for a battle's outcome. BattleResult gathers the heroes before and after, win flag,
 * killed enemies, rewards, stamina and counters. The optional tournament, building and boss
 * records carry mode-specific values. BattleModel.battleFinish fills isWin, killedEnemies and
 * heroesStamina.
 */
using Data.Battle;
using System.Collections.Generic;
using Game.Quest;
using Data.GameObjects;
using Core;
using Game.Auxiliary;
using Game.Mission;
using Server.Auxiliary;

namespace Game.Battle
{
	public class BuildingResult 
    { 
        public int buildingOverallTime;
        public int buildingTimeBeforeBattle;
        public int buildingTimeAfterBattle;
    }
	
	public class TournamentResult
	{
		public int attackerPlaceBeforeBattle;
		public int attackerPlaceAfterBattle;
		public int defenderPlaceBeforeBattle;
	}
	
	public class BossResult
	{
		public int initialValue;
		public int currentValue;
		public int maxValue;
	}

	public class BattleResult : IBattleResult
	{
		public List<PlayerHero> heroesBeforeBattle { get; set; }
		public List<PlayerHero> heroesAfterBattle { get; set; }
		public bool isWin { get; set; }
		/// <summary>
		/// Indices counted among enemy heroes only, not ids across the whole hero list.
		/// </summary>
		public int[] killedEnemies { get; set; }
		public ProgressRelative progress { get; set; }
		public RecompenseHelper rewards { get; set; }
		public RecompenseHelper rewardsAdditional { get; set; }
		/// <summary>
		/// Keyed by hero name; battleFinish replaces this dictionary each time it runs.
		/// </summary>
		public Dictionary<string, float> heroesStamina { get; set; }
		public TournamentResult tournamentResult { get; set; }
		public BuildingResult buildingResult { get; set; }
		public BossResult bossResult { get; set; }
        public RecompenseHandle resultRecompense { get; set; }

		public int qteWinCount { get; set; }
		public int qteFreeAttackCount { get; set; }

		public int dmg { get; set; }
		public int dmg_taken { get; set; }
		public int heal { get; set; }
		public int[] enemy_killed { get; set; }
		public int[] team_killed { get; set; }

		public int flawless_victory { get; set; }
		public int enemySetKilled { get; set; }

		/// <summary>
		/// A plain field, unlike the properties above, marking whether result data has arrived.
		/// </summary>
		public bool resultDataReceived;

		public BattleResult()
		{
		}
	}
}
