/*
 * Declares the battle dialog: title colour, fight button, attack event, battle type, rewards,
 * enemies, and a captain set by user id alone or with full profile details.
 */
using System;
using Data.GameObjects;
using Game.Auxiliary;
using UnityEngine;
namespace GameGUI.Windows
{
	public interface IBattleView : ILockableView, IGUIDialog, IGUIView
	{
		Color titleColor { set; }
		bool fightButtonActive { set; }
		event Action onAttack;
		void battleType(string type, string id);
		void setRewards(RecompenseHelper rewards, RecompenseHelper rewardAdditional);
		void setEnemies(GOHero[] enemies);
		void setCaptainVisible(bool visible);
		void setCaptain(long userId);
		void setCaptain(long userId, Sprite avatarName, string userName, ProfileStatus status, long last_online, bool locked);
	}
}
