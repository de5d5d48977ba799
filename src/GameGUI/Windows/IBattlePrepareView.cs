/*
 * Declares the battle preparation view: swap, remove, attack, tactics and closing events,
 * auto-battle flags, battle and auto-battle prices, button visibility, difficulty, boss, timer,
 * modifier and buff displays, and list models matching the three list types of
 * IBattlePrepareModel.
 */
using System;
using System.Collections.Generic;
using Data.GameObjects;
using Game.Auxiliary;
using Game.Battle;
using Game.Mission;
using GameGUI.ListView;
using UnityEngine;
namespace GameGUI.Windows
{
	public interface IBattlePrepareView : IGUIView, ILockableView
	{
		/// <summary>
		/// Carries two hero ids; IBattlePrepareModel.swapHeroes takes the team id first, then the
		/// available one.
		/// </summary>
		event Action<string, string> onHeroesSwap;
		event Action<string> onHeroRemove;
		event Action onAttack;
		event Action onOpenTactics;
		event Action<IGUIDialog> onClosing;
		bool isAutoBattle { get; set; }
		bool isAutoBattleDebug { get; set; }
		/// <summary>
		/// Set-only here, while IHeroTaskPrepare exposes the same tab type with a getter too.
		/// </summary>
		BattlePrepareWindow.Tabs currentTab { set; }
		RecompenseHelper battlePrice { get; set; }
		RecompenseHelper autobattlePrice { get; set; }
		bool tacticsButtonVisibility { get; set; }
		bool battleButtonVisibility { get; set; }
		void setDifficulty(BattleDifficulty difficulty, int teamWeight, bool instant);
		void setBossDifficulty(string bossName);
		void setTimer(int duration);
		void setAutoBattleButton(RecompenseHelper price, bool isActive);
		void setModifier(string modifierName);
		void hideAutoButton();
		void setBuffs(Dictionary<string, float> playerBuffs, Dictionary<string, float> enemyBuffs);
		void setModels(ItemsListViewEventModel<PlayerHero> team, ItemsListViewEventModel<PlayerHero> inventory, ItemsListViewModel<GOHero> enemies);
		void close(bool force);
	}
}
