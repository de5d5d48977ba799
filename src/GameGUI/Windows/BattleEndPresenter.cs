/*
 * Drives the end-of-battle window: show loads it, fills it from a battle result and wires its
 * callbacks, and close dismisses it. When the window starts closing, the presenter chains
 * follow-up screens in a fixed order: first a level-up window if the recompense accruer has
 * level-up handlers, then booster screens if it has boosters, and finally onClose. The
 * onNextBattle, onRepeat and onClaim events and claimButtonPosition forward straight to the
 * window, so they are usable only after show has created it.
 */
using System;
using System.Collections.Generic;

using Core;
using Data;

using Common;

using Data.GameObjects;

using Game;
using Game.Auxiliary;
using Game.Battle;

using GameGUI.Windows.LevelUp;
using GameGUI.Screens;

using Server.Auxiliary;
using UnityEngine;

namespace GameGUI.Windows
{
	/// <summary>
	/// Pairs a hero's state before and after the battle; the end window renders each pair as one
	/// portrait.
	/// </summary>
	public class PlayerHeroChange
	{
		public PlayerHero heroBefore;
		public PlayerHero heroAfter;
	}

	public class BattleEndPresenter
	{
		private readonly IRecompenseAccruer _recompenseAccruer;
		private readonly ILocalization _localization;
		private readonly IGUIManager _guiManager;
		private readonly IGameEffects _gameEffects;

		private IBattleEndWindow _view;

		public event Action onClose;
		public event Action onNextBattle { add { _view.onNextBattle += value; } remove { _view.onNextBattle -= value; } }
		public event Action onRepeat { add { _view.onRepeat += value; } remove { _view.onRepeat -= value; } }
		public event Action onClaim { add { _view.onClaimButton += value; } remove { _view.onClaimButton -= value; } }

		public Vector3 claimButtonPosition { get { return _view.claimButtonPosition; } }

		public BattleEndPresenter (
			IRecompenseAccruer recompenseAccruer,
			ILocalization localization,
			IGUIManager guiManager,
			IGameEffects gameEffects)
		{
			_recompenseAccruer = recompenseAccruer;
			_localization = localization;
			_guiManager = guiManager;
			_gameEffects = gameEffects;
		}

		public void show(
			BattleFlowParameters parameters,
			IBattleResult result,
			BattleEndMode battleEndMode,
			RecompenseHandle recompenseHandle)
		{
			var changes = new List<PlayerHeroChange>();
			// Pairs heroes by index, so the count follows heroesAfterBattle and heroesBeforeBattle
			// must list the same heroes in the same order with at least as many entries.
			for (int i = 0; i < result.heroesAfterBattle.Count; i++) {
				changes.Add(new PlayerHeroChange 
				{
					heroBefore = result.heroesBeforeBattle[i], 
					heroAfter = result.heroesAfterBattle[i]
				});
			}

			_gameEffects.unblockInput (BlockSender.BoosterScreen);

			_view = _guiManager.loadWindow<BattleEndWindow>();
			_view.onClaimButton += () => {
				// Claiming plays the reward animation from the claim button's position and then
				// disposes the recompense handle.
				RewardBlender.load().showUI (_view.claimButtonPosition, recompenseHandle.recompense);
				recompenseHandle.Dispose();
			};

			_view.onClosing += _ => {
				// Level-up comes first and boosters second; each step passes the next one as its
				// completion callback, ending with onClose.
				presentPossibleLevelUp(() => {
					presentPossibleBoosters(onClose);
				});
			};

			_view.show ();

			// The |= only ever turns modality on; when the parameters do not ask for modal
			// dialogs, the window keeps its own setting.
			_view.isModal |= parameters.isOpenDialogsModal;

			_view.title = result.isWin ? "win" : "lose";
			_view.setPlayerHeroes(changes);

			// Only one progress panel is filled, from the first non-null result in this order; a
			// tournament result counts only on a win, and with none of them the panel is hidden.
			if (result.progress != null) {
				var progress = result.progress;
				_view.setEncounterProgress(progress.previous, progress.current, progress.max);
			}
			else if (result.tournamentResult != null && result.isWin) {
				var progress = result.tournamentResult;
				_view.setTournamentProgress(progress.attackerPlaceBeforeBattle, progress.attackerPlaceAfterBattle, 0);
			}
			else if (result.buildingResult != null) {
				var progress = result.buildingResult;
				// The third argument is the time gained in this battle, e.g. a time of 30 before
				// and 45 after gives 15.
				_view.setBuildingProgress(progress.buildingOverallTime, 
				                          progress.buildingTimeBeforeBattle, 
				                          progress.buildingTimeAfterBattle - progress.buildingTimeBeforeBattle);
			}
			else if (result.bossResult != null) {
				var progress = result.bossResult;
				_view.setBossProgress(progress.initialValue, progress.currentValue, progress.maxValue);
			}
			else
				_view.setNoProgress();

			_view.setRewards(result.rewards, result.rewardsAdditional);

			_view.setButtons(battleEndMode);

			_gameEffects.unLetterboxing (0.5f);
		}

		/// <summary>
		/// Re-applies rewards and buttons from a newer result, leaving the progress panel as it is.
		/// </summary>
		public void updateBuildingProgress(IBattleResult result, BattleEndMode battleEndMode, int bonusTime)
		{
			_view.setRewards(result.rewards, result.rewardsAdditional);
			_view.setButtons(battleEndMode);
		}

		private void presentPossibleBoosters(Action onDone)
		{
			var boosters = _recompenseAccruer.boosterHandlers;
			// With no boosters, the callback runs at once so the chain still reaches onClose.
			if (boosters == null || boosters.Count == 0)
			{
				if (onDone != null) onDone();

				return;
			}

			BoosterScreenPresenterHelper.showBoosterItems(new Queue<BoosterWrapper>(boosters), onDone);
		}

		private void presentPossibleLevelUp(Action onDone)
		{
			var levelUpHandlers = _recompenseAccruer.levelUpHandlers;
			if (levelUpHandlers == null || levelUpHandlers.Count == 0)
			{
				// With nothing to present, the next step runs at once instead of loading the
				// level-up window.
				if (onDone != null) onDone();

				return;
			}

			var ui = _guiManager.loadWindow<LevelUpWindow>();
			// The rest of the chain waits until the level-up window closes.
			ui.onClosing += _ => onDone();
			ui.show(levelUpHandlers);
		}

        public void close()
        {
            _view.close();
        }
	}
}
