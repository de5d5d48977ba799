/*
 * Daily reward model: current rewards, seconds to the next, a change event, and start and claim by
 * id.
 */
using System;
using System.Collections.Generic;
using Game;
namespace GameGUI.Windows.DailyReward
{
	public interface IDailyRewardModel : IServerModel, IDisposable
	{
		int secondsUntilNextRewards { get; }
		List<DailyRewardWrapper> currents { get; }
		event Action onDailyRewardsChanged;
		void startDailyReward(string id);
		void claimDailyReward(string id);
	}
}
