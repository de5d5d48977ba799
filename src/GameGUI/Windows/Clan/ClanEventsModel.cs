/*
 * Relays clan event actions to the server and turns clan user-state updates into C# events for the
 * GUI. activateEvent and claimEventReward only send a message and change nothing locally. The
 * handler methods are tagged with the state keys they serve: clan.store, clan.events,
 * clan.events_finished and clan.events_available. Each handler ends by raising the matching store
 * event or the shared onClanEventsUpdate.
 */
using System;
using System.Collections.Generic;
using Common;
using Core;
using Data;
using Data.GameObjects.Clan;
using Data.Server.Clan;
using Platform;
using Game;
using Game.Clan.Event;
using Server;

namespace GameGUI.Windows.Clan
{
	public class ClanEventsModel : ServerModel, IClanEventsModel
	{
		private const string LogTag = "ClanEventsModel";

		private ILog _log;
		private readonly IPlayerState _playerState;
		private readonly IEventDispatcher _eventDispatcher;
		private readonly IPlatformStuff _platform;
		private readonly ILocalization _localization;

		private Dictionary<string, object> _prevClanEvents;
		private Dictionary<string, object> _prevClanEventsFinish;

		private ClanCountries _countries;
		private ClanImages _clanImages;
		private GOClanMeta _myClan;
		private bool _isDataReceived;

		public event Action onClanStoreUpdate;
		public event Action onClanStoreRenew;
		public event Action onClanEventsUpdate;
		public event Action<string> onClanEventUpdate;
		public event Action<ClanEventWrapper> onClanEventStart;
		public event Action<ClanEventWrapper> onClanEventEnd;

		public ClanEventsModel(ILog log, IServer server, IPlayerState playerState, IEventDispatcher eventDispatcher, ILocalization localization, IPlatformStuff platform) :
			base(log, server, true)
		{
			_log = log;
			_playerState = playerState;
			_eventDispatcher = eventDispatcher;
			_platform = platform;
			_localization = localization;
		}

		public void activateEvent(string eventId)
		{
			server.sendMessage(new SMClanEventActivate(eventId));
		}

		public void claimEventReward(string eventId)
		{
			server.sendMessage(new SMClanEventClaimReward(eventId));
		}

		[UserStateHandler("clan.store")]
		public void clanStoreUpdate(Dictionary<string, object> serverEvent)
		{
			if (onClanStoreUpdate != null)
				onClanStoreUpdate();
		}

		[UserStateHandler("clan.events")]
		public void clanEventsUpdate(Dictionary<string, object> serverEvent)
		{
			// Each changed key raises onClanEventUpdate once with its plain field name, with the
			// merge command removed. The single aggregate onClanEventsUpdate is raised after the
			// loop.
			foreach (var item in serverEvent)
			{
				if (onClanEventUpdate != null)
					onClanEventUpdate(MergeObject.getFieldName(item.Key));
			}
			clanUpdates();
		}

		[UserStateHandler("clan.events_finished")]
		public void clanFinishedEventsUpdate(Dictionary<string, object> serverEvent)
		{
			foreach (var item in serverEvent)
			{
				// A key whose merge command is Remove is deleted from the local events_finished
				// dictionary before listeners hear about it. This way, subscribers that read the
				// state inside onClanEventUpdate already see the entry gone.
				if (MergeObject.getMergeCommand(item.Key) == MergeObject.MergeCommand.Remove)
				{
					_playerState.state.clan.events_finished.Remove(MergeObject.getFieldName(item.Key));
				}

				if (onClanEventUpdate != null)
					onClanEventUpdate(MergeObject.getFieldName(item.Key));
			}
			clanUpdates();
		}

		[UserStateHandler("clan.events_available")]
		public void clanAvailableEventsUpdate(Dictionary<string, object> serverEvent)
		{
			// Available-event changes raise no per-event notification, only the aggregate one.
			clanUpdates();
		}

		private void clanUpdates()
		{
			if (onClanEventsUpdate != null)
				onClanEventsUpdate();
		}
	}
}
