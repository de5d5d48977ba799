/*
 * Keeps the badge lists behind the GUI's notification markers and queues popups when the player
 * state changes. Per-type id lists live in _list, and ids the player has already dismissed live in
 * _seen. Both are loaded from a local JSON file at construction and written back on quit and on
 * Dispose. State-path handlers and dispatcher events rebuild or extend these lists through
 * notificationsForType and notificationsForTypeAdd. Each change is pushed to the registered
 * Notifiable listeners that asked for that type, minus any types locked by global flags. Clan
 * handlers are attached only after the clan model first reports its data complete.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core;
using Data.GameObjects;
using Data.GameObjects.Chat;
using Data.GameObjects.Clan;
using Data.GameObjects.Tournament;
using Game;
using Game.Chat;
using Game.Clan;
using Game.Clan.Event;
using Game.PvP.Building;
using Game.Quest;
using Game.Requirements;
using Game.TechTree;
using GameGUI.Windows.Chat;
using GameGUI.Windows.Clan;
using GameGUI.Windows.HeroCollection;
using Platform.App;
using Server;
using UnityEngine;

namespace GameGUI.Notification
{
	public class GUINotificationAggregator : Game.ServerModel, IGUINotificationAggregator, IServerModel
	{
		private const string LogTag = "GUINotificationAggregator";
		private const string NotificationsSaveFile = "notifications.json";
		private const string RemoteChatDataFile = "storage_chat";

		private const string Dummy = "changed";
		private const string WealthPath = "wealth";
		private const string HeroesPath = "heroes.by_id";
		private const string TournamentsPath = "tournaments.available";
		private const string PvpBuildingsPath = "pvp_buildings.by_id";
		private const string QuestsCompletedPath = "quests.completed";
		private const string QuestsCurrentPath = "quests.current";
		private const string RegionsOpenedPath = "regions.opened";
		private const string MissionActivePath = "missions.active";
		private const string ClanInvite = "clan.invites";
		private const string ClanRequest = "clan.requests";
		private const string ClanStore = "clan.store";
		private const string ClanEventFinished = "clan.events_finished";
		private const string ClanEventStart = "clan.events";
		private const string ClanStash = "clan.stash";
		private const string ClanWar = "clan.wars";
		private const string UpgradeShipCabin = "tech_tree.buffs";

		/// <summary>
		/// Types listed here cannot be cleared by removeNotifications, removeNotification or
		/// seenNotifications, and convertDictionary skips them when saving, so they are rebuilt
		/// from live state each session.
		/// </summary>
		private readonly List<NotificationType> PermanentNotifications = new List<NotificationType>
		{
			NotificationType.TournamentFinished,
			NotificationType.QuestFinished,
			NotificationType.AchievementFinished,
			NotificationType.HeroUnlock,
			NotificationType.HeroUpgrade,
			NotificationType.PvPBuildingReward,
			NotificationType.DailyRewardClaim,
			NotificationType.DailyRewardBuy,
			NotificationType.SocialHelpshift,
			NotificationType.HeroTaskClaim
		};

		private readonly ISimpleLibrary<Game.PvP.Building.PvPBuildingTemplate> _pvpBuildingLibrary;
		private readonly IApplicationBehaviour _applicationBehaviour;
		private readonly INotificationQueue _notificationQueue;
		private readonly IEventDispatcher _eventDispatcher;
		private readonly IHeroesLibrary _heroesLibrary;
		private readonly IPlayerState _playerState;
		private readonly IQuestsModel _questModel;
		private readonly IChatModel _chatModel;
		private readonly IGameModel _gameModel;
		private readonly IHeroCollectionModel _heroCollectionModel;
		private readonly ILog _log;

		private readonly LazyInjection<IClanModel> _clanModel = new LazyInjection<IClanModel>();
		private readonly LazyInjection<ITechTreeModel> _techTreeModel = new LazyInjection<ITechTreeModel>();
		private readonly LazyInjection<ISimpleLibrary<ClanEventTemplate>> _clanEventLibrary = new LazyInjection<ISimpleLibrary<Game.Clan.Event.ClanEventTemplate>>();

		/// <summary>
		/// Each listener maps to the notification types it asked for in addNotifiable;
		/// notifyUpdated(type) refreshes only the listeners whose list contains that type.
		/// </summary>
		private Dictionary<Notifiable, List<NotificationType>> _notifiables = new Dictionary<Notifiable, List<NotificationType>>();
		/// <summary>
		/// Current badge ids per type. A type with no ids has its key removed by
		/// notificationsForType, so a missing key and an empty list both mean no badge.
		/// </summary>
		private Dictionary<NotificationType, List<string>> _list;
		/// <summary>
		/// Ids the player has dismissed per type. notificationsForTypeAdd filters these out, so an
		/// id is not badged again while it stays here.
		/// </summary>
		private Dictionary<NotificationType, List<string>> _seen;
		private NotificationSaves _saved;

		/// <summary>
		/// Snapshots taken by onPvpBuildingsChangedBefore and compared by
		/// onPvpBuildingsChangedAfter to find lost buildings and newly arrived rewards.
		/// </summary>
		private List<string> pvpBuildingsOwned = new List<string>();
		private List<string> pvpBuildingsHadRewards = new List<string>();
		/// <summary>
		/// Available tournament ids recorded by onTournamentsChangedBefore;
		/// onTournamentsChangedAfter treats message keys missing from this list as new tournaments.
		/// </summary>
		private List<string> prevTournaments = new List<string>();

		public GUINotificationAggregator(
			ILog log,
			Server.IServer server,
			ISimpleLibrary<Game.PvP.Building.PvPBuildingTemplate> pvpBuildingLibrary,
			IApplicationBehaviour applicationBehaviour,
			INotificationQueue notificationQueue,
			IChatModel chatModel,
			IEventDispatcher eventDispatcher,
			IHeroesLibrary heroesLibrary,
			IPlayerState playerState,
			IQuestsModel questModel,
			IGameModel gameModel) : base(log, server, false)
		{
			_pvpBuildingLibrary = pvpBuildingLibrary;
			_applicationBehaviour = applicationBehaviour;
			_notificationQueue = notificationQueue;
			_eventDispatcher = eventDispatcher;
			_heroesLibrary = heroesLibrary;
			_playerState = playerState;
			_questModel = questModel;
			_gameModel = gameModel;
			_chatModel = chatModel;

			_log = log;

			// The load must come first, because it creates _list and _seen, which every later call
			// reads.
			loadSavedNotifications();
			cleanObsolete();
			// On first run no HeroNew seen entry exists, so every hero already owned is added and
			// marked seen at once. Without this, the whole starting roster would be badged as new.
			if (!_seen.ContainsKey(NotificationType.HeroNew))
			{
				notificationsForTypeAdd(NotificationType.HeroNew, new List<string>(Common.Utils.keys(_playerState.state.heroes.by_id)));
				seenNotifications(NotificationType.HeroNew);
			}

			checkCurrentWeeklyQuest();

			// Subscribing to quit means the lists are saved even when Dispose never runs.
			_applicationBehaviour.onQuit += saveNotifications;

			// Each tracked path is followed by a direct call of its handler, so state that already
			// exists at construction is shown without waiting for a change.
			stateChangeTrack(HeroesPath, onHeroesChanged);
			onHeroesChanged(null, null);
			stateChangeTrack(TournamentsPath, onTournamentsChangedBefore, onTournamentsChangedAfter);
			onTournamentsChangedAfter(string.Empty, null);
			stateChangeTrack(QuestsCurrentPath, onCurrentQuestsChanged);
			onCurrentQuestsChanged(null, null);
			stateChangeTrack(PvpBuildingsPath, onPvpBuildingsChangedBefore, onPvpBuildingsChangedAfter);
			// PvPBuildingToCapture is first set to every known building id. The after-handler
			// below then removes the buildings the player owns. Example: buildings A, B, C with B
			// owned leaves [A, C].
			if (_playerState.state.pvp_buildings != null && _playerState.state.pvp_buildings.by_id != null)
			{
				notificationsForType(NotificationType.PvPBuildingToCapture, _playerState.state.pvp_buildings.by_id.Keys.ToList());
			}

			// At this point pvpBuildingsOwned and pvpBuildingsHadRewards are still empty lists. No
			// PvPBuildingLost popup can fire, but every building that has pending rewards at
			// startup queues a PvPBuildingReward popup.
			onPvpBuildingsChangedAfter(string.Empty, null);
			stateChangeTrack(QuestsCompletedPath, onCompletedQuestsChange);
			stateChangeTrack(RegionsOpenedPath, onRegionsChange, null);
			onRegionsChange(string.Empty, null);
			stateChangeTrack(UpgradeShipCabin, onUpgradeShip);
			stateChangeTrack(MissionActivePath, onActiveMissionsChange);
			onActiveMissionsChange(string.Empty, null);
			stateChangeTrack("hero_tasks", onHeroTasksChanged);
			onHeroTasksChanged(null, null);
			stateChangeTrack(ClanInvite, onClanInvitesChange);
			onClanInvitesChange(null, null);

			// The clan paths are not tracked here; clanReceivedDataComplete adds them once the
			// clan model signals its first complete data.
			_clanModel.instance.onClanGetDataComplete += clanReceivedDataComplete;
			_clanModel.instance.onPlayerClanUpdate += playerClanUpdates;
			_clanModel.instance.onClanDestroed += playerClanUpdate;
			_clanModel.instance.onClanMemebersUpdate += playerClanUpdate;

			_eventDispatcher.addEventListener("quest_finished", notifyQuestFinished);
			_eventDispatcher.addEventListener("helpshift_notification_update", onUpdateHelpshiftNotificationCount);
			_eventDispatcher.addEventListener("global_flags_changed", onGlobalFlagsUpdated);
			// The same flag event drives two handlers: one re-pushes every listener because lock
			// flags may have changed, and one checks the tech tree unlock flag.
			_eventDispatcher.addEventListener("global_flags_changed", notifyStartShip);

			_eventDispatcher.addEventListener("new_message_notif_gui", onNewMessages);
			_eventDispatcher.addEventListener("delete_message_notif_gui", removeChatNotification);
			_eventDispatcher.addEventListener("seen_message_notif_gui", seenChatNotification);

			// Badges chat rooms whose last message differs from the saved viewed position. This
			// must come after loadSavedNotifications, because it writes into _list.
			getNotifOnStartRooms(_chatModel.chat);

			// Clears the HeroNew badge list that the bootstrap above and the save file may have
			// filled. The seen entry is kept, so heroes stay filtered.
			removeNotifications(NotificationType.HeroNew);
		}

		private void clanReceivedDataComplete()
		{
			// Unsubscribing inside the handler makes this one-time setup: later data refreshes do
			// not register the path handlers a second time.
			_clanModel.instance.onClanGetDataComplete -= clanReceivedDataComplete;
			stateChangeTrack(ClanRequest, onClanRequestChange);
			onClanRequestChange(null, null);
			stateChangeTrack(ClanStore, onClanStoreChange, null);

			stateChangeTrack(ClanEventFinished, onClanEventFinished);
			onClanEventFinished(null, null);
			// ClanEventFinished is tracked twice, once for quest-type events and once for boss
			// events, because each handler fills a different badge type from the same
			// events_finished data.
			stateChangeTrack(ClanEventFinished, onClanBossFinished);
			onClanBossFinished(null, null);
			stateChangeTrack(ClanEventStart, onClanBossStarted, null);
			// Boss start is tracked with a path handler that only sees new entries in the change
			// message. Bosses already running are therefore found by scanning the event library
			// once here.
			clanBossesOnStart();
			stateChangeTrack(ClanStash, onClanStashAvailable);
			onClanStashAvailable(null, null);
			stateChangeTrack(ClanWar, onClanWar);
			onClanWar(null, null);
		}

		private void playerClanUpdates(GOClan clan)
		{
			playerClanUpdate();
		}

		/// <summary>
		/// Runs on clan update, destruction and member change. Leaving a clan clears every clan
		/// badge type. Losing request rights clears only the join-request badge, because
		/// onClanRequestChange stops refreshing it for such players.
		/// </summary>
		private void playerClanUpdate()
		{
			if (!ClanGOHelper.isPlayerInClan)
			{
				// ClanInvite is cleared as well; onClanInvitesChange rebuilds it from
				// state.clan.invites on its next change.
				removeNotifications(NotificationType.ClanBossFinished);
				removeNotifications(NotificationType.ClanBossStart);
				removeNotifications(NotificationType.ClanEvent);
				removeNotifications(NotificationType.ClanInvite);
				removeNotifications(NotificationType.ClanJoin);
				removeNotifications(NotificationType.ClanShop);
				removeNotifications(NotificationType.ClanStash);
				removeNotifications(NotificationType.ClanWar);
			}

			if (ClanGOHelper.isPlayerInClan && !ClanGOHelper.PlayerRights.canApplyRequest)
			{
				removeNotifications(NotificationType.ClanJoin);
			}
		}

		/// <summary>
		/// Undoes the subscriptions made in the constructor and in clanReceivedDataComplete, then
		/// saves. base.Dispose runs last, so the save happens while the object is still intact.
		/// </summary>
		public override void Dispose()
		{
			_applicationBehaviour.onQuit -= saveNotifications;

			_clanModel.instance.onClanGetDataComplete -= clanReceivedDataComplete;
			_clanModel.instance.onPlayerClanUpdate -= playerClanUpdates;
			_clanModel.instance.onClanDestroed -= playerClanUpdate;
			_clanModel.instance.onClanMemebersUpdate -= playerClanUpdate;

			stateChangeTrackCancel(HeroesPath, onHeroesChanged);
			stateChangeTrackCancel(TournamentsPath, onTournamentsChangedBefore, null);
			stateChangeTrackCancel(QuestsCurrentPath, onCurrentQuestsChanged);
			stateChangeTrackCancel(PvpBuildingsPath, onPvpBuildingsChangedBefore, onPvpBuildingsChangedAfter);
			stateChangeTrackCancel(QuestsCompletedPath, onCompletedQuestsChange);
			stateChangeTrackCancel(RegionsOpenedPath, onRegionsChange, null);
			stateChangeTrackCancel(UpgradeShipCabin, onUpgradeShip);
			stateChangeTrackCancel(MissionActivePath, onActiveMissionsChange);
			stateChangeTrackCancel("hero_tasks", onHeroTasksChanged);
			stateChangeTrackCancel(ClanInvite, onClanInvitesChange);
			stateChangeTrackCancel(ClanRequest, onClanRequestChange);
			stateChangeTrackCancel(ClanStore, onClanStoreChange, null);
			stateChangeTrackCancel(ClanEventFinished, onClanEventFinished);
			stateChangeTrackCancel(ClanEventFinished, onClanBossFinished);
			stateChangeTrackCancel(ClanEventStart, onClanBossStarted, null);

			_eventDispatcher.removeEventListener("quest_finished", notifyQuestFinished);
			_eventDispatcher.removeEventListener("helpshift_notification_update", onUpdateHelpshiftNotificationCount);
			_eventDispatcher.removeEventListener("global_flags_changed", onGlobalFlagsUpdated);
			_eventDispatcher.removeEventListener("global_flags_changed", notifyStartShip);
			_eventDispatcher.removeEventListener("new_message_notif_gui", onNewMessages);
			_eventDispatcher.removeEventListener("delete_message_notif_gui", removeChatNotification);
			_eventDispatcher.removeEventListener("seen_message_notif_gui", seenChatNotification);

			saveNotifications();
			base.Dispose();
		}

		[ServerMessageHandler("level_up")]
		private void levelUpReceiver(Dictionary<string, object> serverMessage)
		{
			var playerLevel = _playerState.state.level;
			foreach (var pvpBuildingId in _pvpBuildingLibrary.keys)
			{
				var pvpBuildingTemplate = _pvpBuildingLibrary.itemById(pvpBuildingId);
				// Templates with an empty inheritor are skipped.
				if (string.IsNullOrEmpty(pvpBuildingTemplate.inheritor))
				{
					continue;
				}
				var requiredLevel = RequirementsHelper.level(pvpBuildingTemplate.requirements);
				// A required level of 0 means RequirementsHelper found no level requirement, and
				// such buildings never badge here.
				if (requiredLevel > 0 && playerLevel == requiredLevel && _playerState.state.regions.regionOpened(pvpBuildingTemplate.region))
				{
					var notificationId = pvpBuildingId;
					notifyUpdated(NotificationType.PvPBuildingNew, notificationId);
				}
			}
		}

		/// <summary>
		/// Rebuilds both hero badge types from scratch on each change. Only heroes that
		/// isUpgradable reports as upgradable count. Locked ones go to HeroUnlock and the rest to
		/// HeroUpgrade, so a hero is in at most one of the two lists.
		/// </summary>
		private void onHeroesChanged(string command, Dictionary<string, object> message)
		{
			var notificationsUpgrade = new List<string>();
			var notificationsLocked = new List<string>();
			var heroInstances = _playerState.state.heroes.by_id;
			foreach (var heroInstance in heroInstances)
			{
				var heroData = heroInstance.Value;
				if (!heroData.isUpgradable(_heroesLibrary))
				{
					continue;
				}
				if (heroData.isLocked())
				{
					notificationsLocked.Add(heroInstance.Key);
				}
				else
				{
					notificationsUpgrade.Add(heroInstance.Key);
				}
			}
			notificationsForType(NotificationType.HeroUnlock, notificationsLocked);
			notificationsForType(NotificationType.HeroUpgrade, notificationsUpgrade);

			// ShipUpgrade is only ever set here, never cleared, so it stays until a listener
			// removes or marks it seen.
			if (_techTreeModel.instance.isSendNotif())
			{
				notificationsForType(NotificationType.ShipUpgrade, new List<string> { "shipUpgrade" });
			}
		}

		private void notifyStartShip(object flagName)
		{
			// Reacts only to the "tech_tree_lock" flag name, and only when the tech tree model
			// says a notification should be sent.
			if (flagName != null && flagName.ToString() == "tech_tree_lock" && _techTreeModel.instance.isSendNotif())
			{
				notificationsForType(NotificationType.ShipUpgrade, new List<string> { "shipUpgrade" });
			}
		}

		private void onTournamentsChangedBefore(string path, Dictionary<string, object> message)
		{
			prevTournaments = new List<string>();
			var tournaments = _playerState.state.tournaments;
			if (tournaments != null && tournaments.available != null)
			{
				foreach (var availableTournament in _playerState.state.tournaments.available)
				{
					prevTournaments.Add(availableTournament.Key);
				}
			}
		}

		/// <summary>
		/// Finished tournaments replace the TournamentFinished list each time. New tournaments are
		/// only added, and only while no tournament is Active.
		/// </summary>
		private void onTournamentsChangedAfter(string path, Dictionary<string, object> message)
		{
			var contains = false;

			List<string> notificationsFinished = null;

			var tournaments = _playerState.state.tournaments;
			if (tournaments != null && tournaments.available != null)
			{
				foreach (var availableTournament in _playerState.state.tournaments.available)
				{
					var status = GOUtils.statused(availableTournament.Value);
					if (status == TournamentStatus.Finished)
					{
						notificationsFinished = notificationsFinished ?? new List<string>();
						notificationsFinished.Add(availableTournament.Key);
					}

					// contains becomes true if any available tournament is Active, and that
					// suppresses the TournamentNew badge for this change.
					contains |= status == TournamentStatus.Active;
				}
			}

			if (!contains)
			{
				List<string> notifications = null;
				// On the constructor call message is null, so no TournamentNew badge is created at
				// startup. Keys are compared after getFieldName, which strips the merge-key form
				// down to a tournament id.
				if (prevTournaments != null && message != null)
				{
					foreach (var changedTournament in message)
					{
						if (!prevTournaments.Contains(Common.MergeObject.getFieldName(changedTournament.Key)))
						{
							notifications = notifications ?? new List<string>();
							notifications.Add(changedTournament.Key);
						}
					}
				}

				// Added through notificationsForTypeAdd, so tournaments already listed or seen are
				// dropped. A null list is ignored.
				notificationsForTypeAdd(NotificationType.TournamentNew, notifications);
			}

			enqueueNewNotifications(notificationsFinished, NotificationType.TournamentFinished, NotificationQueueItemData.Type.TournamentFinished);
			notificationsForType(NotificationType.TournamentFinished, notificationsFinished);
		}

		/// <summary>
		/// Snapshot of the buildings the player owns and those with pending rewards, for the
		/// after-handler to compare against.
		/// </summary>
		private void onPvpBuildingsChangedBefore(string path, Dictionary<string, object> message)
		{
			pvpBuildingsOwned = new List<string>();
			pvpBuildingsHadRewards = new List<string>();
			if (_playerState.state.pvp_buildings.by_id != null)
			{
				foreach (var pvpBuilding in _playerState.state.pvp_buildings.by_id)
				{
					var pvpBuildingState = pvpBuilding.Value;
					if (pvpBuildingState.userIsOwner(_playerState))
					{
						pvpBuildingsOwned.Add(pvpBuilding.Key);
					}

					if (pvpBuildingState.pending_rewards != null && pvpBuildingState.pending_rewards.Count > 0)
					{
						pvpBuildingsHadRewards.Add(pvpBuilding.Key);
					}
				}
			}
		}

		/// <summary>
		/// Example: owned before {A, B}, owned now {B} gives a PvPBuildingLost popup for A, and A
		/// is appended to PvPBuildingToCapture. Rewards before {} and now {C} give a
		/// PvPBuildingReward popup for C.
		/// </summary>
		private void onPvpBuildingsChangedAfter(string path, Dictionary<string, object> message)
		{
			var pvpBuildingsToCapture = new List<string>();
			var pvpBuildingsHasRewards = new List<string>();
			if (_playerState.state.pvp_buildings.by_id != null)
			{
				foreach (var pvpBuilding in _playerState.state.pvp_buildings.by_id)
				{
					var pvpBuildingState = pvpBuilding.Value;
					if (pvpBuildingState.userIsOwner(_playerState))
					{
						pvpBuildingsToCapture.Add(pvpBuilding.Key);
					}

					if (pvpBuildingState.pending_rewards != null && pvpBuildingState.pending_rewards.Count > 0)
					{
						pvpBuildingsHasRewards.Add(pvpBuilding.Key);
					}
				}
			}

			// Starts from the current to-capture list, appends every previously owned building,
			// then removes every building owned now. Previously owned but no longer owned
			// buildings therefore become capturable, and owned ones never remain.
			var pvpBuildingsToCaptureAll = new List<string>(notificationsForType(NotificationType.PvPBuildingToCapture));
			Common.Utils.executeForAll(pvpBuildingsOwned, pvpBuildingsToCaptureAll.Add);
			Common.Utils.executeForAll(pvpBuildingsToCapture, item =>
			{
				pvpBuildingsToCaptureAll.RemoveAll(current => current == item);
			});

			// Each building in the first list that is absent from the second is queued, so only
			// changes between the snapshot and now pop up.
			enqueueBuildingsNotifications(pvpBuildingsOwned, pvpBuildingsToCapture, NotificationQueueItemData.Type.PvPBuildingLost);
			enqueueBuildingsNotifications(pvpBuildingsHasRewards, pvpBuildingsHadRewards, NotificationQueueItemData.Type.PvPBuildingReward);

			notificationsForType(NotificationType.PvPBuildingToCapture, pvpBuildingsToCaptureAll);
			// PvPBuildingReward is permanent, so only this replacement changes it.
			notificationsForType(NotificationType.PvPBuildingReward, pvpBuildingsHasRewards);
		}

		/// <summary>
		/// Queues one popup of the given type for every id in list that is not in exclude. A
		/// duplicate id in list is queued twice.
		/// </summary>
		private void enqueueBuildingsNotifications(List<string> list, List<string> exclude, NotificationQueueItemData.Type type)
		{
			for (var i = 0; i < list.Count; i++)
			{
				var data = list[i];
				if (!exclude.Contains(data))
				{
					_notificationQueue.enqueue(new NotificationQueueItemData { type = type, id = data });
				}
			}
		}

		/// <summary>
		/// Queues a popup for each id of the list that the badge type neither lists nor has seen, so
		/// each change pops up once; called before the badge list is replaced.
		/// </summary>
		private void enqueueNewNotifications(List<string> list, NotificationType notificationType, NotificationQueueItemData.Type type)
		{
			var known = new List<string>();
			if (_list.TryGetValue(notificationType, out var listed)) known.AddRange(listed);
			if (_seen.TryGetValue(notificationType, out var seen) && seen != null) known.AddRange(seen);
			enqueueBuildingsNotifications(list ?? new List<string>(), known, type);
		}

		/// <summary>
		/// Picks the badge and popup type for a finished quest. A daily_reward tag gives
		/// DailyRewardClaim with a DailyRewardBuy popup. Otherwise a daily quest gives
		/// QuestFinished with a Quest popup, and anything else gives AchievementFinished with an
		/// Achievement popup. Quests without the interface_show tag are ignored.
		/// </summary>
		private void notifyQuestFinished(object questIdObj)
		{
			// The event payload is cast directly, so it must be a string quest id.
			var questId = (string)questIdObj;
			var wrapper = _questModel.wrapQuest(questId);
			if (!wrapper.template.hasTag(QuestTags.interface_show))
			{
				return;
			}
			var type = wrapper.template.hasTag(QuestTags.daily_reward) ? NotificationType.DailyRewardClaim :
					wrapper.type == Data.GameObjects.QuestType.daily ? NotificationType.QuestFinished : NotificationType.AchievementFinished;
			enqueueNewNotifications(new List<string> { questId }, type, type == NotificationType.DailyRewardClaim ? NotificationQueueItemData.Type.DailyRewardBuy :
				type == NotificationType.QuestFinished ? NotificationQueueItemData.Type.Quest : NotificationQueueItemData.Type.Achievement);
			notifyUpdated(type, questId);

			// A finished daily quest is no longer new, so its QuestNew badge is dropped.
			if (type == NotificationType.QuestFinished)
			{
				removeNotification(NotificationType.QuestNew, questId);
			}
		}

		private void onCurrentQuestsChanged(string command, Dictionary<string, object> message)
		{
			// The free booster badge shows only while the quest_free_booster quest is finished.
			// Any other state clears the badge.
			if (_playerState.state.quests.current.TryGetValue("quest_free_booster", out var freeBooster) && freeBooster.status == QuestStatus.finished)
			{
				notificationsForType(NotificationType.ShopFreeBooster, new List<string> { "booster_01" });
			}
			else
			{
				notificationsForType(NotificationType.ShopFreeBooster, null);
			}

			_playerState.state.quests.current.TryGetValue("quest_cashback", out var cashback);

			// Cash back is badged while the quest_cashback quest exists and the stash holds
			// buff_stash_gold; both are needed.
			if (cashback != null && _playerState.state.stash.by_name.ContainsKey("buff_stash_gold"))
			{
				notificationsForType(NotificationType.ShopCashBack, new List<string> { "buff_stash_gold" });
			}
			else
			{
				notificationsForType(NotificationType.ShopCashBack, null);
			}

			// Only quest ids in this change message can become QuestNew. The constructor call
			// passes null and returns here after the shop badges.
			var keys = Common.Utils.keys(message);
			if (keys == null)
			{
				return;
			}
			var questIds = new List<string>(keys);
			// Walks backwards so RemoveAt does not shift unvisited entries. Each key is first
			// rewritten to its plain field name, and entries that are not visible daily quests are
			// dropped.
			for (var i = questIds.Count - 1; i >= 0; i--)
			{
				var item = Common.MergeObject.getFieldName(questIds[i]);
				questIds[i] = item;
				var wrapper = _questModel.wrapQuest(item);
				if (wrapper == null || wrapper.template == null || wrapper.type != QuestType.daily || !wrapper.template.isVisible())
				{
					questIds.RemoveAt(i);
				}
			}
			// Adding filters out quests already listed or seen as new, so a quest reported again
			// does not re-badge.
			notificationsForTypeAdd(NotificationType.QuestNew, questIds);
		}

		/// <summary>
		/// Prunes the three quest-result badge lists in place to quests still current. Because the
		/// lists are edited directly, no notification goes out by itself, so the two explicit
		/// notifyUpdated calls below push the change.
		/// </summary>
		private void onCompletedQuestsChange(string command, Dictionary<string, object> a)
		{
			var currentQuests = _playerState.state.quests.current.Keys.ToList();
			removeObsolete(currentQuests, notificationsForType(NotificationType.DailyRewardClaim));
			removeObsolete(currentQuests, notificationsForType(NotificationType.QuestFinished));
			removeObsolete(currentQuests, notificationsForType(NotificationType.AchievementFinished));
			notifyUpdated(NotificationType.QuestFinished);
			notifyUpdated(NotificationType.AchievementFinished);
		}

		/// <summary>
		/// For every key of the change message whose field name is not in regions.opened, a
		/// RegionNew badge is added. notifyUpdated ignores ids already listed.
		/// </summary>
		private void onRegionsChange(string path, Dictionary<string, object> message)
		{
			if (message != null)
			{
				foreach (var element in message)
				{
					if (!_playerState.state.regions.opened.ContainsKey(Common.MergeObject.getFieldName(element.Key)))
					{
						notifyUpdated(NotificationType.RegionNew, Common.MergeObject.getFieldName(element.Key));
					}
				}
			}
		}

		/// <summary>
		/// Acts only while no buff is being updated. Then every changed buff key becomes a
		/// TechTreeBuffUpdated popup with nothing excluded, plus the ShipUpgrade badge.
		/// </summary>
		private void onUpgradeShip(string path, Dictionary<string, object> state)
		{
			if (state != null && (_playerState.state.tech_tree.updating_buff == null || string.IsNullOrEmpty(_playerState.state.tech_tree.updating_buff.name)))
			{
				enqueueBuildingsNotifications(state.Keys.Select(Common.MergeObject.getFieldName).ToList(), new List<string>(), NotificationQueueItemData.Type.TechTreeBuffUpdated);
				notificationsForType(NotificationType.ShipUpgrade, new List<string> { "shipUpgrade" });
			}
		}

		private void onActiveMissionsChange(string path, Dictionary<string, object> after)
		{
		}

		/// <summary>
		/// A Weekly badge appears once per new weekly faction. The last faction is stored in the
		/// save file, so a restart with the same faction does not re-badge. With no current
		/// faction, or when hasNext is true, the badge is cleared.
		/// </summary>
		private void checkCurrentWeeklyQuest()
		{
			var currentFaction = WeeklyQuestHelper.getCurrentWeeklyFaction(WeeklyQuestHelper.getOrderedWeeklyFactions(), out var hasNext);
			if (currentFaction == null || hasNext)
			{
				notificationsForType(NotificationType.Weekly, null);
				return;
			}
			var weeklyFaction = currentFaction.ToString();
			if (weeklyFaction != _saved.weekly_faction)
			{
				_saved.weekly_faction = weeklyFaction;
				notifyUpdated(NotificationType.Weekly, "weekly");
			}
		}

		/// <summary>
		/// The unread count string itself is the only id. A changed count replaces the list and
		/// notifies listeners; "0" clears it.
		/// </summary>
		private void onUpdateHelpshiftNotificationCount(object notifCount)
		{
			var unreadIssuesCount = notifCount as string;
			notificationsForType(NotificationType.SocialHelpshift, unreadIssuesCount == "0" ? null : new List<string> { unreadIssuesCount });
		}

		/// <summary>
		/// Re-pushes every listener, since a changed global flag can lock or unlock types in
		/// removeLocked.
		/// </summary>
		private void onGlobalFlagsUpdated(object dummy = null)
		{
			foreach (var pair in _notifiables)
			{
				updateNotifiable(pair.Key);
			}
		}

		/// <summary>
		/// Returns early when there is no active task map, leaving the previous badges in place.
		/// Otherwise seen HeroTaskNew ids are first cut to tasks still active, so a task id that
		/// returns later can badge again.
		/// </summary>
		private void onHeroTasksChanged(string command, Dictionary<string, object> message)
		{
			var heroTasks = _playerState.state.hero_tasks.active;
			if (heroTasks == null)
			{
				return;
			}
			var activeTasks = new List<string>(Common.Utils.keys(heroTasks));
			removeObsoleteSeen(activeTasks, NotificationType.HeroTaskNew);
			List<string> notificationsComplete = null;
			List<string> notificationsNew = null;
			foreach (var heroTask in heroTasks)
			{
				var task = heroTask.Value;
				var taskId = heroTask.Key;
				// Complete tasks feed the claim badge and the open ones feed the new badge; other
				// statuses feed neither. A null list clears its type.
				if (task.status == HeroTaskData.Status.complete)
				{
					notificationsComplete = notificationsComplete ?? new List<string>();
					notificationsComplete.Add(taskId);
				}
				else if (task.status == HeroTaskData.Status.open)
				{
					notificationsNew = notificationsNew ?? new List<string>();
					notificationsNew.Add(taskId);
				}
			}
			enqueueNewNotifications(notificationsComplete, NotificationType.HeroTaskClaim, NotificationQueueItemData.Type.HeroTaskFinished);
			notificationsForType(NotificationType.HeroTaskClaim, notificationsComplete);
			notificationsForType(NotificationType.HeroTaskNew, notificationsNew);
		}

		/// <summary>
		/// Rebuilds the invite badge from the invite map, and each invite not already listed or
		/// seen gets one ClanInviteReceive popup.
		/// </summary>
		private void onClanInvitesChange(string path, Dictionary<string, object> state)
		{
			var notifications = new List<string>();
			if (_playerState.state.clan.invites != null)
			{
				foreach (var invite in _playerState.state.clan.invites)
				{
					notifications.Add(invite.Key);
				}
			}
			enqueueNewNotifications(notifications, NotificationType.ClanInvite, NotificationQueueItemData.Type.ClanInviteReceive);
			notificationsForType(NotificationType.ClanInvite, notifications);
		}

		/// <summary>
		/// Only players in a clan with canApplyRequest see join requests. For others the list is
		/// left untouched here, and playerClanUpdate clears it.
		/// </summary>
		private void onClanRequestChange(string path, Dictionary<string, object> state)
		{
			if (ClanGOHelper.isPlayerInClan && ClanGOHelper.PlayerRights.canApplyRequest)
			{
				var notifications = new List<string>();
				foreach (var contractor in _playerState.state.clan.requests)
				{
					if (contractor.Value.type == RequestType.clan_join && contractor.Value.status == RequestStatus.open)
					{
						notifications.Add(contractor.Key);
					}
				}
				enqueueNewNotifications(notifications, NotificationType.ClanJoin, NotificationQueueItemData.Type.ClanJoinRequest);
				notificationsForType(NotificationType.ClanJoin, notifications);
			}
		}

		/// <summary>
		/// A new store cycle is detected when the started_at in the change message differs from the
		/// current store's started_at. The start time is used as the id, so each cycle pops up
		/// once.
		/// </summary>
		private void onClanStoreChange(string path, Dictionary<string, object> after)
		{
			if (_playerState.state.clan.store != null && after != null && after.ContainsKey("started_at") && _playerState.state.clan.store.started_at != (after["started_at"] as string))
			{
				enqueueNewNotifications(new List<string>() { _playerState.state.clan.store.started_at }, NotificationType.ClanShop, NotificationQueueItemData.Type.ClanStoreRefresh);
				notificationsForType(NotificationType.ClanShop, new List<string>() { _playerState.state.clan.store.started_at });
			}
		}

		/// <summary>
		/// Badges finished clan events of quest type, keyed by event ident. The list is replaced
		/// each time, so events leaving events_finished lose their badge.
		/// </summary>
		private void onClanEventFinished(string path, Dictionary<string, object> state)
		{
			var events = new List<string>();
			foreach (var @event in _playerState.state.clan.events_finished)
			{
				var eventWapper = new ClanEventWrapper(@event.Value.ident);
				if (eventWapper != null && eventWapper.template.type == ClanEventType.quest)
				{
					events.Add(@event.Value.ident);
				}
			}
			enqueueNewNotifications(events, NotificationType.ClanEvent, NotificationQueueItemData.Type.ClanEventFinished);
			notificationsForType(NotificationType.ClanEvent, events);
		}

		/// <summary>
		/// Same source as onClanEventFinished, but for boss events, and only those whose region the
		/// player has opened.
		/// </summary>
		private void onClanBossFinished(string path, Dictionary<string, object> state)
		{
			var events = new List<string>();
			foreach (var @event in _playerState.state.clan.events_finished)
			{
				var eventWapper = new ClanEventWrapper(@event.Value.ident);
				if (eventWapper != null && eventWapper.template.type == ClanEventType.boss && _playerState.state.regions.opened.ContainsKey(eventWapper.template.region))
				{
					events.Add(@event.Value.ident);
				}
			}
			enqueueNewNotifications(events, NotificationType.ClanBossFinished, NotificationQueueItemData.Type.ClanBossFinished);
			notificationsForType(NotificationType.ClanBossFinished, events);
		}

		/// <summary>
		/// Only entries of the change message whose key is not yet in clan.events are treated as
		/// started. Each entry's value must be a map carrying an "ident" string.
		/// </summary>
		private void onClanBossStarted(string path, Dictionary<string, object> after)
		{
			var events = new List<string>();
			if (after != null)
			{
				foreach (var element in after)
				{
					if (_playerState.state.clan.events != null && !_playerState.state.clan.events.ContainsKey(element.Key))
					{
						events.Add((element.Value as Dictionary<string, object>)["ident"] as string);
					}
				}
			}
			onClanBossStartedImpl(events);
		}

		/// <summary>
		/// Collects every boss template whose wrapper reports the activated state, so bosses
		/// already running at clan data load get badges.
		/// </summary>
		private void clanBossesOnStart()
		{
			var events = new List<string>();
			var templates = _clanEventLibrary.instance.keys;
			foreach (var template in templates)
			{
				var eventTemplate = _clanEventLibrary.instance.itemById(template);
				if (eventTemplate.type == ClanEventType.boss)
				{
					var eventWrapper = new ClanEventWrapper(template);
					if (eventWrapper.state == ClanEventWrapper.ClanEventState.activated)
					{
						events.Add(template);
					}
				}
			}
			onClanBossStartedImpl(events);
		}

		/// <summary>
		/// Shared filter for both boss-start paths: keeps boss events in opened regions, queues
		/// popups for unseen ones, then replaces the ClanBossStart list.
		/// </summary>
		private void onClanBossStartedImpl(List<string> events)
		{
			var bossEvents = new List<string>();
			foreach (var evend in events)
			{
				var clanEventWrapper = new ClanEventWrapper(evend);
				if (clanEventWrapper.template.type == ClanEventType.boss && _playerState.state.regions.opened.ContainsKey(clanEventWrapper.template.region))
				{
					bossEvents.Add(evend);
				}
			}
			enqueueNewNotifications(bossEvents, NotificationType.ClanBossStart, NotificationQueueItemData.Type.ClanBossStarted);
			notificationsForType(NotificationType.ClanBossStart, bossEvents);
		}

		/// <summary>
		/// This handler only sets the stash badge while salary has entries. Clearing it happens
		/// through removeNotifications, for example in playerClanUpdate.
		/// </summary>
		private void onClanStashAvailable(string path, Dictionary<string, object> state)
		{
			if (_playerState.state.clan.stash != null && _playerState.state.clan.stash.salary != null && !_playerState.state.clan.stash.salary.isListEmpty)
			{
				enqueueNewNotifications(new List<string>() { "stash" }, NotificationType.ClanStash, NotificationQueueItemData.Type.ClanStashAvailable);
				notificationsForType(NotificationType.ClanStash, new List<string>() { "stash" });
			}
		}

		private void onClanWar(string path, Dictionary<string, object> state)
		{
			var notifications = new List<string>();
			if (_playerState.state.clan.wars != null)
			{
				foreach (var war in _playerState.state.clan.wars)
				{
					if (war.Value.status != ClanWarStatus.battle && war.Value.status == ClanWarStatus.request)
					{
						notifications.Add(war.Key);
					}
				}
			}
			// A requested war can be attacked from the league window, where the popup leads.
			enqueueNewNotifications(notifications, NotificationType.ClanWar, NotificationQueueItemData.Type.ClanAttackAvailable);
			notificationsForType(NotificationType.ClanWar, notifications);
		}

		/// <summary>
		/// Badges every room whose last history position differs from the saved viewed position, in
		/// chunk or ident. A room with no saved position always badges. The current saved positions
		/// are published to ChatHelper.lastSeenMessages for seenChatNotification to store later.
		/// </summary>
		private void getNotifOnStartRooms(GOChat chat)
		{
			if (chat != null && chat.rooms != null)
			{
				var notifList = new List<string>();

				if (_chatModel.remoteChatStorage.viewedRooms == null)
				{
					_chatModel.remoteChatStorage.viewedRooms = new Dictionary<string, MessageID>();
				}

				var viewedRooms = new Dictionary<string, MessageID>();
				if (_chatModel.remoteChatStorage.viewedRooms == null)
				{
					_chatModel.remoteChatStorage.viewedRooms = new Dictionary<string, MessageID>();
				}

				foreach (var room in chat.rooms)
				{
					viewedRooms.Add(room.Key, _chatModel.remoteChatStorage.getViewedRooms(room.Key));
					var lastMessageChank = room.Value.last_history_chunk;
					var lastMessageIdent = room.Value.last_history_chunk_ident;
					// A room whose last chunk is 1 and last ident is -1 gets no badge, and its
					// saved view is deleted.
					if (lastMessageChank == 1 && lastMessageIdent == -1)
					{
						notifList.Remove(room.Key);
						removeChatNotification(room.Key);
						continue;
					}

					if (_chatModel.remoteChatStorage.viewedRooms.ContainsKey(room.Key))
					{
						var viewChank = _chatModel.remoteChatStorage.viewedRooms[room.Key].chunk;
						var viewIdent = _chatModel.remoteChatStorage.viewedRooms[room.Key].chunk_ident;

						if (viewChank != lastMessageChank || (viewChank == lastMessageChank && viewIdent != lastMessageIdent))
						{
							notifList.Add(room.Key);
						}
					}
					else
					{
						notifList.Add(room.Key);
					}
				}

				ChatHelper.lastSeenMessages = viewedRooms;

				// Saved views for rooms that are no longer in the chat are deleted, and their
				// badges with them.
				var savedRooms = Common.Utils.keys(_chatModel.remoteChatStorage.viewedRooms);

				foreach (var savedRoom in savedRooms)
				{
					if (!chat.rooms.ContainsKey(savedRoom))
					{
						notifList.Remove(savedRoom);
						removeChatNotification(savedRoom);
					}
				}

				// The result is merged into the existing Chat list rather than replacing it.
				changeChatNotificationItems(notifList);
			}
		}

		/// <summary>
		/// Payload is a room id. The saved viewed position is deleted along with the badge.
		/// </summary>
		private void removeChatNotification(object o)
		{
			var id = o as string;
			_chatModel.remoteChatStorage.deleteViewesRooms(id);
			removeNotification(NotificationType.Chat, id);
		}

		/// <summary>
		/// Stores the position published by getNotifOnStartRooms as the room's viewed point, so the
		/// next startup does not badge it again. The badge is removed even when no position is
		/// known.
		/// </summary>
		private void seenChatNotification(object o)
		{
			var id = o as string;
			if (ChatHelper.lastSeenMessages.ContainsKey(id))
			{
				var lastId = ChatHelper.lastSeenMessages[id];
				_chatModel.remoteChatStorage.updateViewedRooms(id, lastId.chunk, lastId.chunk_ident);
			}
			removeNotification(NotificationType.Chat, id);
		}

		private void onNewMessages(object o)
		{
			var rooms = o as List<string>;
			changeChatNotificationItems(rooms);
		}

		/// <summary>
		/// Merges rooms into the current Chat badge list. Duplicates are skipped, and so are rooms
		/// muted in the local chat storage file. With a null room list the list is simply
		/// reassigned, and notificationsForType sends no notification when nothing changed.
		/// </summary>
		private void changeChatNotificationItems(List<string> rooms)
		{
			var dummyList = new List<string>(notificationsForType(NotificationType.Chat));
			var chat = _gameModel.localLoad<RemoteChatStorage>(RemoteChatDataFile);
			if (rooms != null)
			{
				foreach (var roomID in rooms)
				{
					var roomIsMute = false;
					if (chat != null)
					{
						roomIsMute = chat.isRoomOnMute(roomID);
					}
					if (dummyList.All(x => x != roomID) && !roomIsMute)
					{
						dummyList.Add(roomID);
					}
				}
			}
			notificationsForType(NotificationType.Chat, dummyList);
		}

		/// <summary>
		/// Registers a listener for the given types and pushes the current state to it at once.
		/// Registering again replaces its type list and logs an error. The error log casts the
		/// listener to UnityEngine.Object to read its name.
		/// </summary>
		public void addNotifiable(Notifiable listener, params NotificationType[] notificationTypes)
		{
			var list = new List<NotificationType>(notificationTypes);
			if (_notifiables.ContainsKey(listener))
			{
				_log.LogError(LogTag, "the '{0}' Notifiable is subscribing again!", ((UnityEngine.Object)listener).name, false);
				_notifiables[listener] = list;
			}
			else
			{
				_notifiables.Add(listener, list);
			}
			updateNotifiable(listener);
		}

		public void removeNotifiable(Notifiable listener)
		{
			_notifiables.Remove(listener);
		}

		/// <summary>
		/// Clears a type's badges but keeps its seen ids. Permanent types and types with no entry
		/// are left alone.
		/// </summary>
		public void removeNotifications(NotificationType notificationType)
		{
			if (PermanentNotifications.Contains(notificationType) || !_list.ContainsKey(notificationType))
			{
				return;
			}
			_log.LogFormat(LogTag, "removing all notifications for type '{0}'", notificationType);
			notificationsForType(notificationType, null);
		}

		/// <summary>
		/// Removes one id and notifies. The early return covers permanent types, missing types and
		/// ids not present, so listeners are only refreshed on a real removal.
		/// </summary>
		public void removeNotification(NotificationType notificationType, string notificationId)
		{
			if (PermanentNotifications.Contains(notificationType) || !_list.ContainsKey(notificationType) || !_list[notificationType].Contains(notificationId))
			{
				return;
			}
			_log.LogFormat(LogTag, "removing notification '{0}' for type '{1}'", notificationId, notificationType);
			var simpleNotifications = _list[notificationType];
			simpleNotifications.Remove(notificationId);
			notifyUpdated(notificationType);
		}

		/// <summary>
		/// Moves the current ids into the seen list, then clears the badge. Example: listed [a, b]
		/// and seen [b] gives seen [b, a] and no badge, so a later add of a or b is filtered out.
		/// </summary>
		public void seenNotifications(NotificationType notificationType)
		{
			if (PermanentNotifications.Contains(notificationType) || !_list.ContainsKey(notificationType))
			{
				return;
			}
			_log.LogFormat(LogTag, "seen all notifications for type '{0}'", notificationType);
			var notifications = _list[notificationType];
			if (_seen.TryGetValue(notificationType, out var seenList))
			{
				notifications.RemoveAll(seenList.Contains);
				if (seenList != null)
				{
					seenList.AddRange(notifications);
				}
				else
				{
					// Any new seen list shares the list object taken from _list, and that object
					// stays as the seen list after the badge entry is removed.
					_seen[notificationType] = notifications;
				}
			}
			else
			{
				_seen.Add(notificationType, notifications);
			}
			notificationsForType(notificationType, null);
		}

		/// <summary>
		/// Adds one id to a type and notifies, ignoring duplicates. Empty or null ids are logged
		/// and dropped. The list returned by notificationsForType(type) is the one stored in _list,
		/// so adding to it changes the badges directly.
		/// </summary>
		private void notifyUpdated(NotificationType notificationType, string notificationId)
		{
			if (string.IsNullOrEmpty(notificationId))
			{
				_log.LogErrorFormat(LogTag, "received empty notification id for type '{0}'", notificationType);
				return;
			}
			var ident = notificationsForType(notificationType);
			if (ident.Contains(notificationId))
			{
				return;
			}
			_log.LogFormat(LogTag, "adding notification '{0}' for type '{1}'", notificationId, notificationType);
			ident.Add(notificationId);
			notifyUpdated(notificationType);
		}

		private void notifyUpdated(NotificationType type)
		{
			foreach (var pair in _notifiables)
			{
				var notifiable = pair.Key;
				var types = pair.Value;
				if (types.Contains(type))
				{
					updateNotifiable(notifiable);
				}
			}
		}

		/// <summary>
		/// Builds a per-listener map of only its requested types that currently have ids, removes
		/// flag-locked types, and hands it over. The lists in the map are the same objects as in
		/// _list, not copies.
		/// </summary>
		private void updateNotifiable(Notifiable notifiable)
		{
			var types = _notifiables[notifiable];
			var dictionary = _list.Where(pair => types.Contains(pair.Key)).ToDictionary(pair => pair.Key, pair => pair.Value);
			removeLocked(dictionary);
			notifiable.update(dictionary);
		}

		/// <summary>
		/// NotificationUtils.NotificationLock maps a global flag to the types it hides. A type is
		/// dropped if any set flag lists it. Locked types are collected first and removed after the
		/// loop, because the dictionary cannot change while it is being enumerated.
		/// </summary>
		private void removeLocked(Dictionary<NotificationType, List<string>> notifications)
		{
			List<NotificationType> types = null;
			foreach (var notification in notifications)
			{
				var type = notification.Key;
				foreach (var pair in NotificationUtils.NotificationLock)
				{
					if (!_playerState.state.getGlobalFlag(pair.Key))
					{
						continue;
					}
					if (!pair.Value.Contains(type))
					{
						continue;
					}
					types = types ?? new List<NotificationType>();
					if (!types.Contains(type))
					{
						types.Add(type);
					}
				}
			}
			if (types != null)
			{
				foreach (var type in types)
				{
					notifications.Remove(type);
				}
			}
		}

		/// <summary>
		/// Removes, in place, every saved id that is not in current, walking backwards so indices
		/// stay valid.
		/// </summary>
		private void removeObsolete(List<string> current, List<string> saved)
		{
			for (var i = saved.Count - 1; i >= 0; --i)
			{
				if (!current.Contains(saved[i]))
				{
					saved.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Cuts a type's seen ids to those still in current, and deletes the seen entry once it is
		/// empty.
		/// </summary>
		private void removeObsoleteSeen(List<string> current, NotificationType type)
		{
			if (!_seen.TryGetValue(type, out var seenList))
			{
				return;
			}
			seenList.RemoveAll(item => !current.Contains(item));
			if (seenList.Count == 0)
			{
				_seen.Remove(type);
			}
		}

		/// <summary>
		/// Startup pruning of saved data. RegionBoss ids are kept only if they match the first
		/// active episode of a mission whose key starts with "landmark". Seen QuestNew and HeroNew
		/// ids are cut to quests and heroes that still exist.
		/// </summary>
		private void cleanObsolete()
		{
			var regionBossesSeen = notificationsForType(NotificationType.RegionBoss);
			if (regionBossesSeen.Count != 0)
			{
				var regionBossesActive = new List<string>();
				foreach (var mission in _playerState.state.missions.active)
				{
					if (!mission.Key.StartsWith("landmark"))
					{
						continue;
					}
					var missionValue = mission.Value;
					var episodes = missionValue.active_episodes;
					if (episodes == null)
					{
						continue;
					}
					Common.Utils.addNotNull(regionBossesActive, Common.Utils.first(episodes));
				}
				removeObsolete(regionBossesActive, notificationsForType(NotificationType.RegionBoss));
			}
			cleanObsoleteSeen(_playerState.state.quests.current, NotificationType.QuestNew);
			cleanObsoleteSeen(_playerState.state.heroes.by_id, NotificationType.HeroNew);
		}

		/// <summary>
		/// Skips when the type's badge list is empty; the getter call also creates an empty entry
		/// for a type that has none.
		/// </summary>
		private void cleanObsoleteSeen(IDictionary dictionary, NotificationType type)
		{
			var notifications = notificationsForType(type);
			if (notifications.Count == 0)
			{
				return;
			}
			var keysArray = Common.Utils.keys(dictionary);
			removeObsoleteSeen(new List<string>(keysArray), type);
		}

		/// <summary>
		/// Getter that creates an empty entry on demand and returns the stored list itself, so
		/// callers can edit badges in place without triggering notifications.
		/// </summary>
		private List<string> notificationsForType(NotificationType type)
		{
			if (!_list.ContainsKey(type))
			{
				_list.Add(type, new List<string>());
			}
			return _list[type];
		}

		/// <summary>
		/// Appends ids that are neither seen nor already listed. Example: seen [a], listed [b],
		/// incoming [a, b, c] gives [b, c]. The incoming list is itself trimmed by RemoveAll. When
		/// the type has no entry, it is stored as the new list.
		/// </summary>
		private void notificationsForTypeAdd(NotificationType type, List<string> notifications)
		{
			if (notifications == null || notifications.Count == 0)
			{
				return;
			}
			if (_seen.TryGetValue(type, out var seenNoti))
			{
				if (seenNoti != null)
				{
					notifications.RemoveAll(seenNoti.Contains);
				}
			}
			List<string> notifListCombined;

			if (_list.TryGetValue(type, out var notifList) && notifList != null)
			{
				notifications.RemoveAll(notifList.Contains);
				notifListCombined = new List<string>(notifList);
				notifListCombined.AddRange(notifications);
			}
			else
			{
				notifListCombined = notifications;
			}
			
			notificationsForType(type, notifListCombined);
		}

		/// <summary>
		/// Replaces a type's whole list. A null or empty list removes the key, which counts as a
		/// change only if the key existed. Listeners are notified only when membership or order
		/// differs according to Common.Utils.sequenceEqual, which keeps repeated handler calls from
		/// refreshing the GUI.
		/// </summary>
		private void notificationsForType(NotificationType type, List<string> notifications)
		{
			var changed = false;
			if (notifications == null || notifications.Count == 0)
			{
				changed = _list.Remove(type);
			}
			else if (!_list.ContainsKey(type))
			{
				_list.Add(type, notifications);
				changed = true;
			}
			else
			{
				var old = _list[type];
				if (!Common.Utils.sequenceEqual(old, notifications))
				{
					_list[type] = notifications;
					changed = true;
				}
			}
			if (changed)
			{
				notifyUpdated(type);
				_log.LogFormat(LogTag, "notifications for '{0}' replaced with '{1}'", type, Common.Utils.toString(notifications));
			}
		}

		/// <summary>
		/// A save belonging to another player id is thrown away, so badges never carry over between
		/// accounts. The object is then normalised so list and seen are never null, and playerId is
		/// set before the typed maps are built.
		/// </summary>
		private void loadSavedNotifications()
		{
			_saved = _gameModel.localLoad<NotificationSaves>(NotificationsSaveFile);
			if (_saved != null && _saved.playerId != _playerState.playerId)
			{
				_saved = null;
			}
			_saved = _saved ?? new NotificationSaves();
			_saved.list = _saved.list ?? new Dictionary<string, List<string>>();
			_saved.seen = _saved.seen ?? new Dictionary<string, List<string>>();
			_saved.playerId = _playerState.playerId;
			loadDictionary(_saved.list, out _list);
			loadDictionary(_saved.seen, out _seen);
		}

		private void loadDictionary(Dictionary<string, List<string>> saved, out Dictionary<NotificationType, List<string>> list)
		{
			list = new Dictionary<NotificationType, List<string>>();
			foreach (var pair in saved)
			{
				// Keys that do not parse as a NotificationType are logged and skipped. Two keys
				// parsing to the same type keep the later list.
				if (!Common.Utils.tryParseEnum(pair.Key, out NotificationType type))
				{
					_log.LogErrorFormat(LogTag, "unknown notifications key '{0}' in save file", pair.Key);
					continue;
				}
				if (list.ContainsKey(type))
				{
					_log.LogErrorFormat(LogTag, "duplicate notifications key '{0}' in save file", type);
					list[type] = pair.Value;
				}
				else
				{
					list.Add(type, pair.Value);
				}
			}
		}

		/// <summary>
		/// Both the badge and the seen maps go through convertDictionary, so permanent types and
		/// empty lists are left out of the file. weekly_faction and playerId are written as they
		/// stand in _saved.
		/// </summary>
		private void saveNotifications()
		{
			_log.Log(LogTag, "Saving notifications...", false);
			convertDictionary(_list, out _saved.list);
			convertDictionary(_seen, out _saved.seen);
			_gameModel.localSave(_saved, NotificationsSaveFile);
		}

		private void convertDictionary(Dictionary<NotificationType, List<string>> list, out Dictionary<string, List<string>> saved)
		{
			var dictionary = new Dictionary<string, List<string>>();
			foreach (var pair in list)
			{
				var type = pair.Key;
				if (PermanentNotifications.Contains(type))
				{
					continue;
				}
				var notification = pair.Value;
				if (notification.Count == 0)
				{
					continue;
				}
				dictionary.Add(type.ToString(), notification);
			}
			saved = dictionary;
		}

		/// <summary>
		/// Shape of notifications.json: string-keyed badge and seen maps, the last weekly faction
		/// seen by checkCurrentWeeklyQuest, and the owning player id checked by
		/// loadSavedNotifications.
		/// </summary>
		private class NotificationSaves
		{
			public Dictionary<string, List<string>> list;
			public Dictionary<string, List<string>> seen;
			public string weekly_faction;
			public long playerId;
		}
	}
}
