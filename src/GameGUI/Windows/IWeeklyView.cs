/*
 * Declares the weekly dialog: title, day labels and colours, current day text, image and state,
 * attack button, enemies, day items created on demand and cleared, the current index with
 * completion, and rewards.
 */
using System;
using Data.GameObjects;
using Game.Auxiliary;
using UnityEngine;
namespace GameGUI.Windows
{
	public interface IWeeklyView : ILockableView, IGUIDialog, IGUIView
	{
		string title { set; }
		string day { set; }
		Color dayColor { set; }
		string currentDayTitle { set; }
		string currentDayDescriptionState { set; }
		Color currentDayColor { set; }
		Sprite currentDayImage { set; }
		bool attackButtonActive { set; }
		event Action onAttack;
		void setEnemies(GOHero[] enemies);
		void setCurrentDayIndex(int index, bool completed);
		void clearDays();
		WeeklyDay createDay();
		void toggleReward(bool show);
		void setReward(string rewardTitle, RecompenseHelper reward, RecompenseHelper rewardAdditional);
		void hideDayTitle();
	}
}
