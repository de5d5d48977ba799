/*
 * Declares the clan events model: store and event change notifications, start and end events
 * carrying ClanEventWrapper, and activate and claim calls by event id.
 */
using System;
using Game;
using Game.Auxiliary;
using Game.Clan.Event;
using GameGUI.ListView;
namespace GameGUI.Windows.Clan
{
	public interface IClanEventsModel : IServerModel, IDisposable
	{
		event Action onClanStoreUpdate;
		event Action onClanStoreRenew;
		event Action onClanEventsUpdate;
		event Action<string> onClanEventUpdate;
		event Action<ClanEventWrapper> onClanEventStart;
		event Action<ClanEventWrapper> onClanEventEnd;
		void activateEvent(string eventId);
		void claimEventReward(string eventId);
	}
}
