/*
 * Tracks rewards the server has already put into player state but the UI has not yet shown, and
 * reports experience and wealth as state minus those pending rewards. level_up messages create
 * LevelUpHandles and replies to sendWithDeferredAccrue create RecompenseHandles, each held in a
 * ListMonitor until disposed. Disposing a handle recomputes totalPending and raises the change
 * events with before and after values. After each server dispatch, boosters found in inventory are
 * opened and pending stat changes are reported, while quest changes queue finished region
 * completion quests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common;
using Core;
using Data.GameObjects;
using Data.Server;
using Game;
using Game.Auxiliary;
using Game.Inventory;
using Game.MapObjects.Library;
using Game.Quest;
using GameGUI;
using GameGUI.Screens;

namespace Server.Auxiliary
{
	public class RecompenseAccruer : ServerModel, IRecompenseAccruer
	{
		const string LogTag = "RecompenseAccruer";
		const string ExpPath = "exp";
		const string WealthPath = "wealth";
		const string QuestsCurrentPath = "quests.current";
		readonly IEventDispatcher _eventDispatcher;
		readonly IQuestController _questController;
		readonly IClientWithUI _clientWithUI;
		readonly IGameEffects _gameEffects;
		readonly IPlayerState _playerState;
		readonly IQuestsModel _questModel;
		readonly ILog _log;
		readonly IBoosterScreenModel _boosterScreenModel;
		/// <summary>
		/// Handles from server replies; only those whose reward has claimable content are added.
		/// </summary>
		ListMonitor<RecompenseHandle> _messageHandlers;
		/// <summary>
		/// Level up handles, kept sorted by playerLevelReceived.
		/// </summary>
		ListMonitor<LevelUpHandle> _levelUpHandlers;
		/// <summary>
		/// Set while a batch of boosters is being opened; a request made during that time gets null
		/// instead of starting a second batch.
		/// </summary>
		bool _isOpeningBoosters;
		/// <summary>
		/// Set by exp and wealth state changes and cleared once checkExpAndWealthChanged has
		/// reported them after a server dispatch.
		/// </summary>
		bool _statsNeedUpdate;
		/// <summary>
		/// _expWas and _wealthWas hold the last seen or reported values, with pending rewards
		/// already subtracted.
		/// </summary>
		long _expWas;
		PlayerWealth _wealthWas;
		readonly List<string> _regionCompletionQuests = new List<string>();

		public event Action onLevelUp;
		public event Action onRegionCompleted;
		public event Action<long, long> onExperienceChanged;
		public event Action<PlayerWealth, PlayerWealth> onRecompenseChanged;

		/// <summary>
		/// Sum of the rewards of all registered handles, rebuilt from scratch by
		/// refreshTotalPending.
		/// </summary>
		public RecompenseHelper totalPending { get; private set; }

		public Queue<LevelUpHandle> levelUpHandlers
		{
			// Builds a new queue from the list on each call, so dequeuing from it removes no
			// handle; only disposing a handle does.
			get { return new Queue<LevelUpHandle>(_levelUpHandlers); }
		}

		public List<BoosterWrapper> boosterHandlers { get; private set; }
		public Queue<QuestWrapper> regionCompletionHandlers { get; private set; }

		public RecompenseAccruer(ILog log, IQuestsModel questModel, IServer server, IEventDispatcher eventDispatcher, IQuestController questController, IBoosterScreenModel boosterScreenModel, IClientWithUI clientWithUI, IGameEffects gameEffects, IPlayerState playerState, ISimpleLibrary<RegionTemplate> regionLibrary)
			: base(log, server, false)
		{
			_eventDispatcher = eventDispatcher;
			_questController = questController;
			_boosterScreenModel = boosterScreenModel;
			_clientWithUI = clientWithUI;
			_gameEffects = gameEffects;
			_playerState = playerState;
			_questModel = questModel;
			_log = log;
			totalPending = new RecompenseHelper();
			fillRegionCompletionQuests(regionLibrary);
			_messageHandlers = new ListMonitor<RecompenseHandle>(_log, onHandleRemoved, new List<RecompenseHandle>());
			_levelUpHandlers = new ListMonitor<LevelUpHandle>(_log, onHandleRemoved, new List<LevelUpHandle>());
			regionCompletionHandlers = new Queue<QuestWrapper>();
			this.server.onDispatched += onServerMessageDispatched;
			// Starting values come straight from state, since no handle is pending yet.
			_expWas = _playerState.state.exp;
			_wealthWas = _playerState.state.wealth;
			stateChangeTrack(ExpPath, onExpChanged, null);
			stateChangeTrack(WealthPath, onWealthChanged, null);
			stateChangeTrack(QuestsCurrentPath, onCurrentQuestsChanged);
			// Runs the quest check once on the quests already in state, so a region completion
			// quest finished before this object existed is queued too.
			onCurrentQuestsChanged(null, ObjectUtils.firstByPath<Dictionary<string, object>>(_playerState.stateRaw, QuestsCurrentPath, true));
		}

		public override void Dispose()
		{
			// Unsubscribes the same server event, paths and handlers that the constructor
			// registered.
			server.onDispatched -= onServerMessageDispatched;
			stateChangeTrackCancel(ExpPath, onExpChanged, null);
			stateChangeTrackCancel(WealthPath, onWealthChanged, null);
			stateChangeTrackCancel(QuestsCurrentPath, onCurrentQuestsChanged);
			base.Dispose();
		}

		[ServerMessageHandler("level_up")]
		void levelUpReceiver(Dictionary<string, object> serverMessage)
		{
			// The level recorded is the player's level at the time the message is handled; the
			// reward comes from the user object inside the message.
			var handle = new LevelUpHandle(_levelUpHandlers, _playerState.state.level, ServerMessageUtility.rewardFromUser(ServerMessageUtility.getUserFromEvent(serverMessage)));
			_levelUpHandlers.Add(handle);
			// Ascending sort, so levelUpHandlers hands out the lowest level first even if messages
			// arrive out of order.
			_levelUpHandlers.target.Sort((handle1, handle2) => handle1.playerLevelReceived.CompareTo(handle2.playerLevelReceived));
			_log.LogFormat(LogTag, "level received '{0}' and enqueued", handle.playerLevelReceived);
			if (onLevelUp != null)
			{
				onLevelUp();
			}
			_eventDispatcher.executeEvent("level_up", _playerState.state.level);
		}

		void onHandleRemoved(IRecompenseHandle handle)
		{
			// totalPending is rebuilt without the removed handle, and adding that handle back
			// gives the value just before removal. Example: exp 1000 with pending 50 and 30;
			// removing the 30 handle gives before 1000 - 80 = 920 and now 1000 - 50 = 950, so
			// onExperienceChanged(920, 950) fires.
			refreshTotalPending();
			var pendingBefore = totalPending + handle.recompense;
			var wealthBefore = GOPlayerExtension.minus(_playerState.state.wealth, pendingBefore);
			var expBefore = _playerState.state.exp - pendingBefore.exp;
			var wealthNow = GOPlayerExtension.minus(_playerState.state.wealth, totalPending);
			var expNow = _playerState.state.exp - totalPending.exp;
			if (wealthBefore != wealthNow && onRecompenseChanged != null)
			{
				onRecompenseChanged(wealthBefore, wealthNow);
			}
			if (expBefore != expNow && onExperienceChanged != null)
			{
				onExperienceChanged(expBefore, expNow);
				_expWas = expNow;
			}
		}

		void onExpChanged(string path, Dictionary<string, object> message)
		{
			if (totalPending == null)
			{
				_log.LogError(LogTag, "tell Alex: totalPending == null");
				return;
			}
			// The change is only recorded here; listeners hear of it from checkExpAndWealthChanged
			// after the next server dispatch.
			_expWas = _playerState.state.exp - totalPending.exp;
			_statsNeedUpdate = true;
		}

		void onWealthChanged(string path, Dictionary<string, object> message)
		{
			_wealthWas = GOPlayerExtension.minus(_playerState.state.wealth, totalPending);
			_statsNeedUpdate = true;
		}

		void onCurrentQuestsChanged(string command, Dictionary<string, object> message)
		{
			if (message == null)
			{
				return;
			}
			foreach (var item in message)
			{
				// Keys carry a merge command and a field name; removal entries are ignored, and
				// the rest are matched against region completion quest ids by ordinal comparison.
				if (MergeObject.getMergeCommand(item.Key) == MergeObject.MergeCommand.Remove)
				{
					continue;
				}
				var updatedQuestId = MergeObject.getFieldName(item.Key);
				var regionCompletionQuest = _regionCompletionQuests.Find(questId => string.CompareOrdinal(questId, updatedQuestId) == 0);
				// A quest already waiting in regionCompletionHandlers is not queued twice, and an
				// unfinished one is skipped while the loop goes on.
				if (regionCompletionQuest != null && !Utils.has(regionCompletionHandlers, wrapper => wrapper.template.id == regionCompletionQuest))
				{
					var quest = _questModel.wrapQuest(regionCompletionQuest);
					if (!quest.isFinished)
					{
						continue;
					}
					regionCompletionHandlers.Enqueue(quest);
					_log.LogFormat(LogTag, "region completion quest '{0}' enqueued", updatedQuestId);
					if (onRegionCompleted != null)
					{
						onRegionCompleted();
					}
					// At most one region completion is queued per change message.
					break;
				}
			}
		}

		void checkExpAndWealthChanged()
		{
			// Does nothing unless an exp or wealth change was seen since the last report.
			if (!_statsNeedUpdate)
			{
				return;
			}
			refreshTotalPending();
			var wealthNow = GOPlayerExtension.minus(_playerState.state.wealth, totalPending);
			var expNow = _playerState.state.exp - totalPending.exp;
			// Wealth is compared only once _wealthWas has a value, and each reported value becomes
			// the new baseline.
			if (_wealthWas != null && _wealthWas != wealthNow && onRecompenseChanged != null)
			{
				onRecompenseChanged(_wealthWas, wealthNow);
				_wealthWas = wealthNow;
			}
			if (_expWas != expNow && onExperienceChanged != null)
			{
				onExperienceChanged(_expWas, expNow);
				_expWas = expNow;
			}
			_statsNeedUpdate = false;
		}

		public void sendWithDeferredAccrue(SMBase message, Action<RecompenseHandle> onDone, Action<string> onError, bool filterResponse = true)
		{
			// Adapts a callback that wants only the handle to the overload that also passes the
			// user message.
			sendWithDeferredAccrue(message, (userMessage, handle) => onDone(handle), onError, filterResponse);
		}

		public void sendWithDeferredAccrue(SMBase message, Action<Dictionary<string, object>, RecompenseHandle> onDone, Action<string> onError, bool filterResponse = true)
		{
			_log.LogFormat(LogTag, "handle asked for '{0}'", message.name);
			// Input blocked for the booster screen is released if the request fails.
			onError += x => _gameEffects.unblockInput(BlockSender.BoosterScreen);
			_clientWithUI.sendWithUIBlock(message, (commandName, userMessage) => parseDeferredRecompense(userMessage, onDone), onError, filterResponse);
		}

		void parseDeferredRecompense(Dictionary<string, object> userMessage, Action<Dictionary<string, object>, RecompenseHandle> onDone)
		{
			var handle = new RecompenseHandle(_messageHandlers, ServerMessageUtility.rewardFromUser(userMessage));
			// A reward with no claimable content gets a handle that is never registered, so it
			// never counts toward totalPending, and disposing it raises no events.
			if (RecompenseHelperInfo.getInfo(handle.recompense).hasClaimable)
			{
				_messageHandlers.Add(handle);
			}
			openBoosters(userMessage, handle, onDone);
		}

		void refreshTotalPending()
		{
			// Rebuilt from the current lists rather than adjusted, so it matches the registered
			// handles.
			totalPending = new RecompenseHelper();
			foreach (var handle in _messageHandlers)
			{
				totalPending += handle.recompense;
			}
			foreach (var handle in _levelUpHandlers)
			{
				totalPending += handle.recompense;
			}
		}

		void openBoosters(Dictionary<string, object> userMessage, RecompenseHandle handle, Action<Dictionary<string, object>, RecompenseHandle> onDone)
		{
			// Opens the boosters in the reward's inventory before calling onDone; boosterHandlers
			// is null when none were found or another batch was already opening.
			openBoosters(handle.recompense.inventory, openedBoosters =>
			{
				boosterHandlers = openedBoosters;
				_log.LogFormat(LogTag, "handle is ready with '{1}' boosters found and rewards: {0}", handle.recompense, openedBoosters == null ? 0 : openedBoosters.Count);
				onDone(userMessage, handle);
			});
		}

		void openBoosters(Dictionary<string, int> inventory, Action<List<BoosterWrapper>> onDone = null)
		{
			// A null result tells the caller that this call opened no boosters.
			if (_isOpeningBoosters)
			{
				if (onDone != null)
				{
					onDone(null);
				}
				return;
			}
			var boosters = findPositiveCountBoosters(inventory);
			if (boosters == null || boosters.Count == 0)
			{
				if (onDone != null)
				{
					onDone(null);
				}
				return;
			}
			// Each booster id is opened once per unit of its count. Example: {a: 2, b: 1} gives
			// totalBoosterCount 3 and three openBooster calls.
			var totalBoosterCount = 0;
			foreach (var booster in boosters)
			{
				totalBoosterCount += booster.count;
			}
			// Input is blocked for the booster screen before the requests start.
			_gameEffects.blockInput(false, null, BlockSender.BoosterScreen);
			_isOpeningBoosters = true;
			var openedBoosters = new List<BoosterWrapper>();
			foreach (var booster in boosters)
			{
				for (var i = 0; i < booster.count; i++)
				{
					_boosterScreenModel.openBooster(booster.id, opened =>
					{
						openedBoosters.Add(opened);
						if (openedBoosters.Count == totalBoosterCount)
						{
							_isOpeningBoosters = false;
							if (onDone != null)
							{
								onDone(openedBoosters);
							}
						}
					}, error =>
					{
						// A failed open lowers the target so the batch still finishes: with {a: 2,
						// b: 1} and one failure, onDone runs after two successes, and if every
						// open fails it runs with an empty list.
						totalBoosterCount--;
						_log.LogError(LogTag, error);
						if (openedBoosters.Count == totalBoosterCount)
						{
							_isOpeningBoosters = false;
							if (onDone != null)
							{
								onDone(openedBoosters);
							}
						}
					});
				}
			}
		}

		void onServerMessageDispatched()
		{
			// Boosters now in inventory are opened first, then exp and wealth changes are
			// reported.
			findAndOpenBoosters(null);
			checkExpAndWealthChanged();
		}

		void findAndOpenBoosters(object dummy)
		{
			Dictionary<string, int> boosters;
			// Nothing happens if the inventory has no booster entry.
			if (!_playerState.state.inventory.by_type.TryGetValue(Inventory.Booster, out boosters))
			{
				return;
			}
			openBoosters(boosters, openedBoosters =>
			{
				// Null means another batch was running or no booster had a positive count; an
				// empty list still reaches the waiter.
				if (openedBoosters != null)
				{
					IoCUtility.instantiateWithDependencies<BoosterScreenWaiter>(TheGame.ioc).init(openedBoosters);
				}
			});
		}

		List<InventoryItemWrapper> findPositiveCountBoosters(Dictionary<string, int> boosters)
		{
			// Returns null for a null or empty dictionary and skips counts below 1, so the list
			// can still come back empty.
			if (boosters == null || boosters.Count == 0)
			{
				return null;
			}
			var result = new List<InventoryItemWrapper>();
			foreach (var booster in boosters)
			{
				if (booster.Value < 1)
				{
					continue;
				}
				var item = new InventoryItemWrapper {id = booster.Key, count = booster.Value};
				result.Add(item);
			}
			return result;
		}

		void fillRegionCompletionQuests(ISimpleLibrary<RegionTemplate> regionLibrary)
		{
			// Collects the complete_quest id of each region through Utils.addNotNull, once at
			// construction.
			for (var i = 0; i < regionLibrary.keys.Count; i++)
			{
				var regionId = regionLibrary.keys[i];
				var completeQuest = regionLibrary.itemById(regionId).complete_quest;
				Utils.addNotNull(_regionCompletionQuests, completeQuest);
			}
		}

		/// <summary>
		/// Wraps a list of handles so that removals report back. Add only logs, while Remove calls
		/// onRemoved only if the item was in the list, so removing the same handle twice fires
		/// once.
		/// </summary>
		public class ListMonitor<T> : IEnumerable<T> where T : IRecompenseHandle
		{
			readonly Action<T> _onRemoved;
			public readonly List<T> target;
			readonly ILog _log;

			public ListMonitor(ILog log, Action<T> onRemoved, List<T> target)
			{
				_log = log;
				_onRemoved = onRemoved;
				this.target = target;
			}

			public IEnumerator<T> GetEnumerator()
			{
				return target.GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			public void Add(T item)
			{
				target.Add(item);
				_log.LogFormat(LogTag, "registered handle with rewards: {0}", item.recompense);
			}

			public void Remove(T item)
			{
				if (!target.Remove(item))
				{
					return;
				}
				if (_onRemoved != null)
				{
					_onRemoved(item);
				}
				_log.LogFormat(LogTag, "removed handle with rewards: {0}", item.recompense);
			}
		}
	}

	public class RecompenseHandle : IRecompenseHandle, IDisposable
	{
		readonly RecompenseAccruer.ListMonitor<RecompenseHandle> _handlers;

		public RecompenseHelper recompense { get; private set; }
		public bool disposed { get; private set; }

		public RecompenseHandle(RecompenseAccruer.ListMonitor<RecompenseHandle> handlers, RecompenseHelper recompense)
		{
			_handlers = handlers;
			this.recompense = recompense;
		}

		public void appendRecompense(RecompenseHelper recompense)
		{
			// The larger amount counts the next time totalPending is rebuilt.
			this.recompense += recompense;
		}

		public void Dispose()
		{
			disposed = true;
			// Removal from the monitor triggers onHandleRemoved in RecompenseAccruer, which raises
			// the before and after events; a second Dispose finds nothing to remove.
			_handlers.Remove(this);
		}
	}

	public class LevelUpHandle : IRecompenseHandle, IDisposable
	{
		readonly RecompenseAccruer.ListMonitor<LevelUpHandle> _handlers;

		public int playerLevelReceived { get; private set; }
		public RecompenseHelper recompense { get; private set; }

		public LevelUpHandle(RecompenseAccruer.ListMonitor<LevelUpHandle> handlers, int playerLevelReceived, RecompenseHelper recompense)
		{
			_handlers = handlers;
			this.playerLevelReceived = playerLevelReceived;
			this.recompense = recompense;
		}

		public void Dispose()
		{
			// Same removal path as RecompenseHandle.Dispose, but sets no disposed flag.
			_handlers.Remove(this);
		}
	}
}
