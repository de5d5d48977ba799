/*
 * Daily reward list window: start and claim events by id, list updates, and a countdown shown or
 * hidden.
 */
using System;
using System.Collections.Generic;
namespace GameGUI.Windows.DailyReward
{
	public interface IDailyRewardListWindow : IGUIView
	{
		event Action<string> onStartDailyReward;
		event Action<string> onClaimDailyReward;
		void update(List<DailyRewardWrapper> currents);
		void showRemainingTimer(int remaining);
		void hideRemainingTimer();
	}
}
