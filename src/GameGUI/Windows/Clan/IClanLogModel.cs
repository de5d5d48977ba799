/*
 * Declares the clan log model: loaders for the log and user info, related events, a raw event
 * dictionary handler, and the own clan's log.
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
	public interface IClanLogModel : IServerModel, IDisposable
	{
		event Action<List<GOClanLog>> onClanLogReceived;
		event Action onClanLogUpdate;
		event Action onUsersInfoLoad;
		void loadClanLog();
		void loadUserInfo(List<string> user_id);
		void clanLogUpdate(Dictionary<string, object> serverEvent);
		List<GOClanLog> getMyClanLog();
	}
}
