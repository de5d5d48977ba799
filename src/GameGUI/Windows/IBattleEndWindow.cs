/*
 * Declares the battle end dialog: title, claim button position, next, repeat and claim events, the
 * heroes' changes, one of several progress kinds or none, rewards with extras, and a BattleEndMode
 * for buttons.
 */
using System;
using System.Collections.Generic;
using Game.Auxiliary;
using UnityEngine;
namespace GameGUI.Windows
{
	public interface IBattleEndWindow : IGUIDialog, IGUIView
	{
		string title { set; }
		Vector3 claimButtonPosition { get; }
		event Action onNextBattle;
		event Action onRepeat;
		event Action onClaimButton;
		void setPlayerHeroes(List<PlayerHeroChange> heroes);
		void setEncounterProgress(int previousLevel, int currentLevel, int maxLevel);
		void setTournamentProgress(int oldPlace, int newPlace, int ratingDiff);
		void setBuildingProgress(int overallTime, int oldTime, int additionalTime);
		void setBossProgress(int initialValue, int currentValue, int maxValue);
		void setNoProgress();
		void setRewards(RecompenseHelper rewards, RecompenseHelper rewardsAdditional);
		void setButtons(BattleEndMode battleEndMode);
	}
}
