/*
 * Declares the battle preparation model: team, inventory and enemy list models, tactics and battle
 * flags, hero change events, swap and remove by id, a difficulty result, and saveChanges with a
 * completion callback.
 */
using System;
using System.Collections.Generic;
using Data.GameObjects;
using Game;
using Game.Battle;
using Game.Mission;
using GameGUI.ListView;
namespace GameGUI.Windows
{
	public interface IBattlePrepareModel : IServerModel, IDisposable
	{
		ItemsListViewEventModel<PlayerHero> teamHeroesModel { get; }
		ItemsListViewEventModel<PlayerHero> inventoryHeroesModel { get; }
		ItemsListViewModel<GOHero> enemiesHeroesModel { get; }
		bool isTacticsEnabled { get; }
		bool isBattleEnabled { get; }
		event Action onHeroStaminaSkipped;
		event Action onHeroesChanged;
		void updateEnemies(IEnumerable<GOHero> enemies);
		void swapHeroes(string inTeamHeroId, string inAvailableHeroId);
		void removeTeamHero(string inTeamHeroId);
		BattleDifficultyResult getDifficulty();
		void saveChanges(Action onComplete);
	}
}
