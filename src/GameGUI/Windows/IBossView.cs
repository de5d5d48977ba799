/*
 * Declares the boss view, lockable through ILockableView: attack, activate, claim and stat events,
 * reward and button toggles, overall and player progress with visibility and colours, timers for
 * the fight, raid and cooldown, and a waiting-to-activate flag.
 */
using System;
using Data.GameObjects;
using UnityEngine;
namespace GameGUI.Windows
{
	public interface IBossView : ILockableView
	{
		MonoBehaviour monoBehaviour { get; }
		event Action onAttack;
		event Action onActivate;
		event Action onClaim;
		event Action onStat;
		void setRewards(bool clanRewardVisible, bool clanShareRewardVisible, bool isShowFailDescription, int clanReward, int playerReward);
		void setEnemies(GOHero[] enemies);
		void updateButtons(bool fightButton, bool activateButton, bool claimButton, bool continueButton);
		/// <summary>
		/// Takes the overall current and max values plus the player's own value.
		/// </summary>
		void setProgress(int current, int max, int player);
		void setPlayerProgress(int value, bool withTemplate, int attackCount);
		void progressVisible(bool isGeneralProgressVisible, bool isPlayerProgressVisible);
		void setTimer(long duration);
		void setWaitForActivateVisible(bool isVisible);
		void setRaidDuration(int duration);
		void setBoss(string bossName, string regionName, bool isSubstring);
		void setProgressColor(Color color, Color colorAdditional);
		void setBackColor(Color color);
		void setCooldownTimer(long cooldownRemainTime, long cooldownDuration);
	}
}
