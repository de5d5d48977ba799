/*
 * Declares the clan stash model: claim, edit per-rank shares, read those settings by
 * ClanMemberRank, the stash total and the player's reward, plus a raw update handler.
 */
using System;
using System.Collections.Generic;
using Data.GameObjects.Clan;
using Game;
using Game.Auxiliary;
using Game.Clan.Event;
using GameGUI.ListView;
namespace GameGUI.Windows.Clan
{
	public interface IClanStashModel : IServerModel, IDisposable
	{
		event Action onClanStashUpdate;
		void claimStash();
		void editStash(float leader, float first_assistant, float officier, float member);
		Dictionary<ClanMemberRank, float> getClanStashSettings();
		int getMyStashReward();
		int getClanStashValue();
		/// <summary>
		/// Overload taking the same four shares as editStash, giving a reward for those values.
		/// </summary>
		int getMyStashReward(float leader, float first_assistant, float officier, float member);
		/// <summary>
		/// The pending payout, or null when there is nothing to claim.
		/// </summary>
		RecompenseHelper getPendingReward();
		void clanStashUpdate(Dictionary<string, object> serverEvent);
	}
}
