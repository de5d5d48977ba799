/*
 * Declares the league model: season end, current and last league, demotion and promotion values,
 * division id, ordered league ribbons, and calls to fetch division info, start a clan war, and
 * recompute the order.
 */
using System;
using System.Collections.Generic;
using Data.GameObjects.Clan;
using Data.GameObjects.League;
using Data.Server.Clan;
using Game;
namespace GameGUI.Windows.Clan
{
	public interface ILeagueModel : IServerModel, IDisposable
	{
		long seasonEnd { get; }
		string myLeague { get; }
		string lastLeague { get; }
		int demotion { get; }
		int promotion { get; }
		int clanCount { get; }
		int changeLeague { get; }
		string myDivisionId { get; }
		event Action onWarInitError;
		event Action onDivisionUpdate;
		List<LeagueRibbonInfo> leagueOrder { get; }
		event Action<List<GOClanMeta>> onClanInfoLeagueReceived;
		void getDivisionInfo();
		void clanWarInit(int clanId, int time);
		void calculateLeagueOrder(bool strongUpdateLeague = false);
	}
}
