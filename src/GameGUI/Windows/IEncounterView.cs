/*
 * Declares the encounter dialog: title, description, fight button state, attack event, progress,
 * rewards, enemies and a cooldown timer with remaining time and length.
 */
using System;
using Data.GameObjects;
using Game.Auxiliary;
using Game.Mission;
using UnityEngine;
namespace GameGUI.Windows
{
	public interface IEncounterView : ILockableView, IGUIDialog, IGUIView
	{
		string title { set; }
		string description { set; }
		bool fightButtonActive { set; }
		event Action onAttack;
		void setProgress(Progress progress);
		void setRewards(RecompenseHelper rewards);
		void setEnemies(GOHero[] enemies);
		void setCooldownTimer(long cooldownRemainTime, int cooldown);
	}
}
