/*
 * Serves clan hero experience requests. State handlers turn changes to the clan's requests,
 * cooldowns and finished requests into events, query methods read the same clan state, and
 * initRequest and donateHero send server messages. buildRequestMessage joins a request with the
 * player's own hero and donations into a RequestMessage with a donate status, and requestsUpdate,
 * donateHero and checkRequestMessage all rely on it. Every read goes through clan, so the player
 * state must hold a clan.
 */
using System;
using System.Collections.Generic;
using Core;
using Data.GameObjects;
using Data.GameObjects.Chat;
using Data.GameObjects.Clan;
using Data.Server.Clan;
using Game;
using Game.Auxiliary;
using Server;

namespace GameGUI.Windows.Clan
{
	/// <summary>
	/// Clan hero requests read from the player's clan state (requests, requests_finalize,
	/// cooldowns); new requests and donations go to the server.
	/// </summary>
	public class RequestHeroModel : ServerModel, IRequestHeroModel
	{
		private const string LogTag = "RequestHeroModel";
		private const string CooldownKey = "clan_hero_exp";
		private readonly ILog _log;
		private readonly IPlayerState _playerState;
		private readonly IEventDispatcher _eventDispatcher;
		private readonly IServerTime _serverTime;

		public event Action onRequestCardChange;
		public event Action onCooldownCardChange;
		public event Action<string> onRequestCompleted;

		public RequestHeroModel(ILog log, IServer server, IPlayerState playerState, IEventDispatcher eventDispatcher, IServerTime serverTime) : base(log, server, false)
		{
			_log = log;
			_playerState = playerState;
			_eventDispatcher = eventDispatcher;
			_serverTime = serverTime;
		}

		/// <summary>
		/// Read fresh on each access; a null clan throws in every method that reads its fields.
		/// </summary>
		private GOClan clan { get { return _playerState.state.clan; } }

		[UserStateHandler("clan.requests")]
		public void requestsUpdate(Dictionary<string, object> update)
		{
			// Keys are request ids; an id no longer in clan.requests gives null and raises no
			// refresh.
			foreach (var id in update.Keys)
			{
				var request = buildRequestMessage(id);
				if (request != null) _eventDispatcher.executeEvent(GlobalEventsName.RequestRefresh, request);
			}
			// Raised once per update, after all the per-request refreshes.
			if (onRequestCardChange != null) onRequestCardChange();
		}

		[UserStateHandler("clan.cooldowns")]
		public void cooldownsUpdate(Dictionary<string, object> update)
		{
			// The update's contents are not read; listeners have to query the state again.
			if (onCooldownCardChange != null) onCooldownCardChange();
		}

		[UserStateHandler("clan.requests_finalize")]
		public void requestsFinalizeUpdate(Dictionary<string, object> update)
		{
			foreach (var id in update.Keys)
			{
				if (onRequestCompleted != null) onRequestCompleted(id);
			}
		}

		public void initRequest(string hero_id)
		{
			_log.LogFormat(LogTag, "request hero '{0}'", hero_id);
			// Sent without a reply handler.
			sendMessage(new SMInitRequest(hero_id));
		}

		public RequestData getRequestDataById(string requestId)
		{
			GOClanRequestInfo info;
			return clan.requests != null && clan.requests.TryGetValue(requestId, out info) ? info.data : null;
		}

		public RequestData getRequestCompleteDataById(string requestId)
		{
			RequestData data;
			return clan.requests_finalize != null && clan.requests_finalize.TryGetValue(requestId, out data) ? data : null;
		}

		/// <summary>
		/// Gives what the request still lacks, up to the cards the donor has, as the chat message
		/// reads them from the request.
		/// </summary>
		public void donateHero(string request_id, Action<RecompenseHelper> onDone)
		{
			var request = buildRequestMessage(request_id);
			// Example: goal 10, count 7 and 5 cards held give min(3, 5) = 3. An unknown request
			// still sends a donation of 0.
			var count = request == null ? 0 : Math.Min(request.goal - request.count, request.cardsHave);
			_server.sendMessage(new SMDonateHero(request_id, count), (command, message) =>
			{
				if (onDone != null) onDone(ServerMessageUtility.rewardFromUser(message));
			}, error => _log.LogError(LogTag, error), true);
		}

		/// <summary>
		/// Attaches the request's current state to a request message; a new one is announced.
		/// </summary>
		public void checkRequestMessage(Message message, Message msg, bool isNew)
		{
			// Other message types leave msg untouched.
			if (message.messageType != MessageType.request) return;
			msg.requestMessage = buildRequestMessage(message.requestId);
			// RequestAdded is raised only for new messages whose request exists in the clan state.
			if (isNew && msg.requestMessage != null) _eventDispatcher.executeEvent(GlobalEventsName.RequestAdded, msg.requestMessage);
		}

		/// <summary>
		/// No running cooldown and no open request of the player's own.
		/// </summary>
		public bool avalibleRequest()
		{
			long cooldownEnd;
			// A cooldown that ends exactly now no longer blocks.
			if (clan.cooldowns != null && clan.cooldowns.TryGetValue(CooldownKey, out cooldownEnd) && cooldownEnd > _serverTime.nowTimestamp) return false;
			// Any open request by the player blocks a new one.
			return !getClanHeroRequests().Exists(r => r.requestInfo.status == RequestStatus.open && r.requestInfo.userId == _playerState.id);
		}

		/// <summary>
		/// Heroes that still lack experience for their next level, which the request card shows.
		/// </summary>
		public List<PlayerHero> getHeroToRequests()
		{
			// Every owned hero must have a goHero here; heroes whose experience already reaches
			// ExpToLevelUp are left out.
			return new List<PlayerHero>(_playerState.state.heroes.by_id.Values).FindAll(hero => hero.goHero.ExpToLevelUp > hero.exp);
		}

		public List<GOClanRequest> getClanHeroRequests()
		{
			var result = new List<GOClanRequest>();
			if (clan.requests == null) return result;
			foreach (var info in clan.requests.Values)
			{
				// Only clan_hero_exp requests count, and their user info carries just the id.
				if (info.type == RequestType.clan_hero_exp)
					result.Add(new GOClanRequest { user = new GOClanUserInfo { userId = info.userId }, requestInfo = info });
			}
			return result;
		}

		public List<GODonatorsInfo> getMyDonators(string requestId)
		{
			return donators(getRequestDataById(requestId));
		}

		public List<GODonatorsInfo> getCompleteDonators(string requestId)
		{
			return donators(getRequestCompleteDataById(requestId));
		}

		/// <summary>
		/// data.info maps each donor's user id to the cards given.
		/// </summary>
		private static List<GODonatorsInfo> donators(RequestData data)
		{
			var result = new List<GODonatorsInfo>();
			if (data == null || data.info == null) return result;
			foreach (var donor in data.info)
			{
				result.Add(new GODonatorsInfo { user = new GOClanUserInfo { userId = donor.Key }, heroCount = donor.Value });
			}
			return result;
		}

		private RequestMessage buildRequestMessage(string requestId)
		{
			GOClanRequestInfo info;
			// Returns null for an unknown request or one without data.
			if (clan.requests == null || !clan.requests.TryGetValue(requestId, out info) || info.data == null) return null;
			var myId = _playerState.id;
			PlayerHero hero;
			// A null hero id becomes an empty key because Dictionary lookups throw on null; no
			// match leaves hero null and cardsHave 0.
			_playerState.state.heroes.by_id.TryGetValue(info.data.hero ?? string.Empty, out hero);
			int own;
			var request = new RequestMessage
			{
				id = requestId,
				requestStatus = info.status,
				count = info.data.count,
				goal = info.data.goal,
				isPlayerRequest = info.userId == myId,
				cardsHave = hero != null ? hero.exp : 0,
				ownDonate = info.data.info != null && info.data.info.TryGetValue(myId, out own) ? own : 0,
			};
			// The player's own request gets cardOnRequest; otherwise no cards gives haventCard and
			// any cards give possible.
			request.donateStatus = request.isPlayerRequest ? DonateStatus.cardOnRequest
				: request.cardsHave <= 0 ? DonateStatus.haventCard : DonateStatus.possible;
			return request;
		}
	}

	/// <summary>
	/// Registers RequestHeroModel as the IRequestHeroModel implementation.
	/// </summary>
	public class RequestHeroModelReg : IServiceInitializer
	{
		public void registerServices(IIoC ioc)
		{
			ioc.register<IRequestHeroModel, RequestHeroModel>();
		}
	}
}
