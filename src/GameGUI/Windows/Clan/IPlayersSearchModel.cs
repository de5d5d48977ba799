/*
 * Declares a player search by rating, power, page, name and a member filter, with onSearchComplete
 * carrying user wrappers.
 */
using System;
using System.Collections.Generic;
using Data.GameObjects;
using Game;
namespace GameGUI.Windows.Clan
{
	public interface IPlayersSearchModel : IServerModel, IDisposable
	{
		event Action<List<GOUserInfoWrapper>> onSearchComplete;
		void search(int rating, int power, int page, string name, int notMember);
	}
}
