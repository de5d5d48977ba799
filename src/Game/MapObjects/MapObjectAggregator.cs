/*
 * Builds map-object descriptions (regions, encounters, chests, ships, PvP buildings, weekly events
 * and clan bosses) from the player state, the mission helper and the template libraries, and
 * raises onObjectUpdated when the data behind them changes. getObject tries a fixed chain of typed
 * lookups and returns the first non-null result, falling back to a search through a region mission
 * and its child missions. Server state changes on the tracked paths, scene_object_update events,
 * clan event updates and PvP ship removals all pass through invokeOnObjectUpdated, which maps the
 * name before raising the event. getObject stores the region mission id in a field that the PvP
 * ship pool lookup reads. Weekly and daily-ship lookups may schedule timer tasks, which Dispose
 * cancels.
 */
using System.Collections.Generic;

using Data.GameObjects;

using Game.MapObjects.Data;
using Game.Quest;
using Game.Requirements;
using Game.Mission;
using Game.PvP.Building;
using Game.Clan.Event;

using GameGUI.Windows.Clan;

using Core;

using Common;

using Data;

using System;
using System.Linq;

using UnityEngine;

namespace Game.MapObjects
{
	/// <summary>
	/// Предоставляет информацию об объекте на карте
	/// </summary>
	public class MapObjectAggregator : ServerModel, IMapObjectAggregator
	{
		private const string LogTag = "MapObjectAggregator";

		/// <summary>
		/// Server state paths given to stateChangeTrack; each is paired with one handler in the
		/// constructor and unsubscribed with that same handler in Dispose.
		/// </summary>
		private const string PvPBuildingsPath = "pvp_buildings.by_id";
		private const string RegionsPath = "regions.opened";
		private const string MissionsPath = "missions";
		private const string PvPShipsPath = "pvp_ships";
		private const string FlagsPath = "flags";
		/// <summary>
		/// Mission ids that contain this text, compared after lowering case, are announced under
		/// their first active episode id instead of their own id.
		/// </summary>
		private const string FakeShipName = "tutorial_ship";

		private readonly ILog _log;
		private readonly IGameModel _gameModel;
		private readonly IScheduler _scheduler;
		private readonly IPlayerState _playerState;
		private readonly IQuestLibrary _questLibrary;
		private readonly IMissionHelper _missionHelper;
		private readonly IChestsController _chestController;
		private readonly IEventDispatcher _eventDispatcher;
		private readonly ISimpleLibrary<PvPBuildingTemplate> _pvpBuildingsLibrary;
		private readonly ISimpleLibrary<GOMissionTemplate> _missionLibrary;
		private readonly ISimpleLibrary<Library.RegionTemplate> _regionsLibrary;
		private readonly ISimpleLibrary<PvPShipsTemplate> _pvpShipsLibrary;
		private readonly ISimpleLibrary<ClanEventTemplate> _clanEventLibrary;
		private LazyInjection<IClanEventsModel> _clanEventsModel = new LazyInjection<IClanEventsModel>();

		/// <summary>
		/// Scheduler tasks keyed by the object id passed to hasPreliminarlyEnded; an entry is added
		/// while a preliminary end is still ahead and removed when a later check finds it reached,
		/// and Dispose cancels whatever remains.
		/// </summary>
		private readonly Dictionary<string, ISchedulerTask> _preliminaryEndings = new Dictionary<string, ISchedulerTask>();

		/// <summary>
		/// Set on every getObject call and read by getPvPShipPool, including during the recursive
		/// getObject calls that method makes.
		/// </summary>
		private string _regionMissionId = null;
		/// <summary>
		/// Ident of the last clan event resolved by getBoss; bossUpdated re-announces only this one
		/// object.
		/// </summary>
		private string _regionalBossName;
		private string _regionalBossId;

		public MapObjectAggregator(ILog log, Server.IServer server, IScheduler scheduler,
			IPlayerState playerState,
			IQuestLibrary questLibrary,
			IMissionHelper missionHelper,
			ISimpleLibrary<PvPBuildingTemplate> pvpBuildingsLibrary,
			ISimpleLibrary<GOMissionTemplate> missionLibrary,
			ISimpleLibrary<Library.RegionTemplate> regionsLibrary,
			IChestsController chestController,
			ISimpleLibrary<PvPShipsTemplate> pvpShipsLibrary,
			ISimpleLibrary<ClanEventTemplate> clanEventLibrary,
			IGameModel gameModel,
			IEventDispatcher eventDispatcher) : base(log, server, false)
		{
			_log = log;
			_scheduler = scheduler;
			_playerState = playerState;
			_questLibrary = questLibrary;
			_missionHelper = missionHelper;
			_pvpBuildingsLibrary = pvpBuildingsLibrary;
			_missionLibrary = missionLibrary;
			_regionsLibrary = regionsLibrary;
			_chestController = chestController;
			_pvpShipsLibrary = pvpShipsLibrary;
			_gameModel = gameModel;
			_eventDispatcher = eventDispatcher;
			_clanEventLibrary = clanEventLibrary;

			// Each subscription made here has a matching removal in Dispose, so adding a handler
			// means adding both.
			stateChangeTrack(PvPBuildingsPath, onBuildingStateChangedHandler);
			stateChangeTrack(RegionsPath, onRegionStateChangedHandler);
			stateChangeTrack(MissionsPath, onMissionsStateChangedHandler);
			stateChangeTrack(PvPShipsPath, onPvPShipsChangedHandler);
			_eventDispatcher.addEventListener("scene_object_update", 
                invokeOnObjectUpdatedEvent);
			// The constructor already reads _clanEventsModel.instance here, so the clan events
			// model is resolved during construction.
			_clanEventsModel.instance.onClanEventsUpdate += this.bossUpdated;
			_gameModel.onPvPShipRemove += onPvPShipRemoved;
		}

		/// <summary>
		/// Raised with the mapped name of any object whose data changed, whether the change came
		/// from server state tracking, scene events, clan events, ship removals or preliminary-end
		/// timers.
		/// </summary>
		public event Action<string> onObjectUpdated;

		public override void Dispose()
		{
			stateChangeTrackCancel(PvPBuildingsPath, onBuildingStateChangedHandler);
			stateChangeTrackCancel(RegionsPath, onRegionStateChangedHandler);
			stateChangeTrackCancel(MissionsPath, onMissionsStateChangedHandler);
			stateChangeTrackCancel(PvPShipsPath, onPvPShipsChangedHandler);
			_clanEventsModel.instance.onClanEventsUpdate -= this.bossUpdated;
			_eventDispatcher.removeEventListener("scene_object_update", 
                invokeOnObjectUpdatedEvent);
			_gameModel.onPvPShipRemove -= onPvPShipRemoved;

			// Cancels pending preliminary-end timers so that their callbacks cannot raise
			// onObjectUpdated after disposal.
			foreach (var pair in _preliminaryEndings)
			{
				_scheduler.remove(pair.Value);
			}

			base.Dispose();
		}

		/// <returns>ссылка на объект по переданному ID, или null, если такого объекта нет</returns>
		public MapObject getObject(string objectName, string regionMissionId)
		{
			_log.LogFormat(LogTag, "getObject('{0}', '{1}');", objectName, regionMissionId);

			// Stored before the lookups because getPvPShipPool filters ships through this field
			// rather than through its own parameter.
			_regionMissionId = regionMissionId;
			// Order matters because the first non-null result wins. Prefix-based lookups
			// (pvp_ship, weekly, PvPShips) and library lookups run before the generic region
			// search. For example, an id is answered as a building whenever getPvpBuilding finds
			// an instance for it, even if a mission episode has the same id.
			MapObject retVal = getPvpBuilding(objectName)
				?? getPvPShip(objectName)
				?? getWeekly(objectName)
				?? getRegion(objectName)
				?? getBoss(objectName)
				?? getPvPShipPool(objectName, regionMissionId)
				?? getObjectOnRegion(regionMissionId, objectName);

			return retVal;
		}

		/// <summary>
		/// Returns null when the id is not a region template. Otherwise it returns a region that is
		/// Invisible, Locked, or opened with progress counters.
		/// </summary>
		private MapObject getRegion(string regionId)
		{
			var templateFirst = _regionsLibrary.itemById(regionId);
			if (templateFirst == null)
			{
				return null;
			}
            string opensMission = templateFirst.opensMission;
			// For an unopened region, the opening quest is found through a GlobalFlags value named
			// open_ plus the region id. A quest qualifies when it contains a flag-change action
			// for that flag; open_all_regions is excluded.
			if (!_playerState.state.regions.regionOpened(regionId))
			{
				GlobalFlags f;
				bool hasQuest = Utils.tryParseEnum("open_" + regionId, out f);
				List<QuestTemplate> questTemplates = null;
				if (hasQuest)
				{
					var openingFlagName = f.ToString();
					questTemplates = _questLibrary.getQuests(quest => quest.id != "open_all_regions" &&
						QuestHelper.findAction<FlagChangeActionData>(quest,
						data => data.id == openingFlagName) != null);
				}

				// Without an opening quest the region still shows as Locked; only the error is
				// logged.
				if (questTemplates == null || questTemplates.Count == 0)
				{
					_log.LogErrorFormat(LogTag, "failed to find opening quest for '{0}'", regionId);
				}
				else
				{
					// Only the first quest's region is used; a mismatch among the quests is
					// logged, but the first region still decides.
					var openedByRegion = questTemplates[0].region;

					if (questTemplates.Find(item => item.region != openedByRegion) != null)
					{
						_log.LogErrorFormat(LogTag, "different opening regions in quests for '{0}'", regionId);
					}

					// If the opening quest's own region is still closed, this region is hidden
					// entirely. For example, region B opened by a quest in unopened region A
					// returns Invisible rather than Locked.
					if (!string.IsNullOrEmpty(openedByRegion)
						&& !_playerState.state.regions.regionOpened(openedByRegion))
					{
						return new MapObjectRegion()
						{
							state = MapObjectRegion.State.Invisible,
						};
					}
				}

				return new MapObjectRegion()
				{
					state = MapObjectRegion.State.Locked,
					id = opensMission,
					regionId = regionId,
				};
			}
			else
			{
				// Opened branch: main missions are the region mission's episodes whose templates
				// are not extra encounters. Each one counts as completed when its encounter state
				// is Finished or HideCompleted.
				var mission = getRegionAndSubmissions(opensMission);
				var currentMission = _missionHelper.getMission(opensMission);
				List<string> mainMissionIds = new List<string>();
				foreach (var missionId in currentMission.missionTemplate.episodes.Keys)
				{
					var missionTemplate = _missionLibrary.itemById(missionId);
					if (!missionTemplate.extra_encounter)
					{
						mainMissionIds.Add(missionTemplate.id);
					}
				}
				int mainQuestsCount = mainMissionIds.Count;
				int mainQuestsCompleted = 0;
				foreach (var missionId in mainMissionIds)
				{
					var encounterInstance = (MapObjectEncounter)getObjectOnRegion(opensMission, missionId);
					if (encounterInstance.state == MapObjectEncounter.State.Finished
						|| encounterInstance.state == MapObjectEncounter.State.HideCompleted)
					{
						mainQuestsCompleted++;
					}
				}

				// Side encounters are the extra-encounter missions among the region and its child
				// missions. sideEncountersCount counts only those currently Active, every one of
				// them goes into extras, and sideEncountersCompleted stays 0.
				List<string> extras = new List<string>();
				int sideEncountersCount = 0;
				int sideEncountersCompleted = 0;
				foreach (var missionWrapper in mission)
				{
					if (missionWrapper.missionTemplate.extra_encounter)
					{
						var encounterInstance = (MapObjectEncounter)getObjectOnRegion(opensMission, missionWrapper.missionTemplate.id);
						if (encounterInstance.state == MapObjectEncounter.State.Active)
						{
							sideEncountersCount++;
						}
						extras.Add(missionWrapper.missionTemplate.id);
					}
				}

				// region_1 gets one extra main quest counted as already completed, so 2 of 3
				// becomes 3 of 4.
				if (regionId == "region_1")
				{
					mainQuestsCount++;
					mainQuestsCompleted++;
				}

				int chestsCount = 0;
				int chestsCompleted = 0;
				// The chest pool comes from the first daily_chest mission. chestsCount is its
				// episode count only when updateChestsData succeeds, while chestsCompleted counts
				// Finished or Waited chests in the pool either way.
				var chestMission = mission.Find(wrapper => wrapper.missionTemplate.id.StartsWith("daily_chest"));
				if (chestMission != null)
				{
					var instance = (MapObjectPooled<MapObjectChest>)getPoolInstance(chestMission);
					var success = _chestController.updateChestsData(instance, opensMission, chestMission);
					chestsCount = success ? chestMission.missionTemplate.episodes.Count : 0;
					chestsCompleted = 0;
					foreach (var mapObjectChest in instance.pooled)
					{
						if (mapObjectChest.state == MapObjectChest.State.Finished
							|| mapObjectChest.state == MapObjectChest.State.Waited)
						{
							chestsCompleted++;
						}
					}
				}

				int shipsCount = 0;
				int shipsCompleted = 0;
				// Ships in this region: an active ship counts unless its user id, as a string, is
				// already a key in the group's completed set. Each completed ship counts toward
				// both totals, so a ship listed in both sets is counted once.
				foreach(var groupPair in _playerState.state.pvp_ships)
				{
					foreach(var ship in groupPair.Value.active)
					{
						if (ship.Value.region_id == regionId && !groupPair.Value.completed.ContainsKey(ship.Value.user_id.ToString()))
						{
							shipsCount++;
						}
					}
					foreach(var completedShip in groupPair.Value.completed)
					{
						if (completedShip.Value.region_id == regionId)
						{
							shipsCount++;
							shipsCompleted++;
						}
					}
				}

				// Unfinished main quests give MissionInactive first, then any active side
				// encounter gives MissinoActive, otherwise the result is Truce. For example, main
				// 4 of 4 with one active side encounter yields MissinoActive.
				var state = mainQuestsCount > mainQuestsCompleted
					? MapObjectRegion.State.MissionInactive
					: sideEncountersCount > 0
						? MapObjectRegion.State.MissinoActive
						: MapObjectRegion.State.Truce;

				return new MapObjectRegion()
				{
					state = state,
					id = opensMission,
					regionId = regionId,
					extras = extras.ToArray(),
					buildingData1 = getPvpBuilding((templateFirst as Library.RegionTemplate).pvp_building1),
					buildingData2 = getPvpBuilding((templateFirst as Library.RegionTemplate).pvp_building2),
					mainQuestsCount = mainQuestsCount,
					mainQuestsCompleted = mainQuestsCompleted,
					sideEncountersCount = sideEncountersCount,
					sideEncountersCompleted = sideEncountersCompleted,
					chestsCount = chestsCount,
					chestsCompleted = chestsCompleted,
					shipsCount = shipsCount,
					shipsCompleted = shipsCompleted
				};
			}
		}

		/// <summary>
		/// Answers only ids starting with PvPShips. With no PvP ships in the player state, it
		/// builds one Locked, Disabled placeholder for each template in the game model's ship
		/// library. Otherwise it collects the active ships whose region id is a substring of
		/// _regionMissionId.
		/// </summary>
		private MapObjectPooled<MapObjectPvPShip> getPvPShipPool(string poolId, string regionId)
		{
			if (!poolId.StartsWith("PvPShips"))
			{
				return null;
			}

			var mapObject = new MapObjectPooled<MapObjectPvPShip>();
			mapObject.id = poolId;
			mapObject.parentId = regionId;
			mapObject.pooled = new List<MapObjectPvPShip>();
			if (_playerState.state.pvp_ships == null || _playerState.state.pvp_ships.Count == 0)
			{
				var ids = _gameModel.pvpShipsLibrary.keys;
				for (int i = 0; i < ids.Count; ++i)
				{
					var template = _gameModel.pvpShipsLibrary.itemById(ids[i]);
					var ship = new MapObjectPvPShip();
					ship.id = template.ship_type;
					ship.state = MapObjectShip.State.Locked;
					ship.shipData = new PvPShipWrapper(null, null);
					ship.shipData.state = PvPShipWrapper.State.Disabled;
					mapObject.pooled.Add(ship);
				}
			}
			else
			{
				foreach (var groupPair in _playerState.state.pvp_ships)
				{
					foreach (var ship in groupPair.Value.active)
					{
						if (!_regionMissionId.Contains(ship.Value.region_id))
						{
							continue;
						}

						// regionId here equals _regionMissionId, so the recursive getObject keeps
						// the field unchanged. The as-cast adds null when the ship id resolves to
						// nothing or to another object type.
						mapObject.pooled.Add(getObject(ship.Value.shipId, regionId) as MapObjectPvPShip);
					}
				}
			}

			return mapObject;
		}

		/// <summary>
		/// Handles only ids starting with pvp_ship, and returns null when PvPShipWrapper has no
		/// such ship. Any state other than Active maps to BattleFinished, and parentId is the
		/// template ident when a template exists.
		/// </summary>
		private MapObjectPvPShip getPvPShip(string shipId)
		{
			if (!shipId.StartsWith("pvp_ship"))
			{
				return null;
			}

			MapObjectPvPShip mapObject = null;
			var shipData = PvPShipWrapper.getPvPShip(shipId);
			if (shipData != null)
			{
				mapObject = new MapObjectPvPShip();
				mapObject.id = shipId;
				mapObject.state = shipData.state == PvPShipWrapper.State.Active ? MapObjectShip.State.BattleActive :
					MapObjectShip.State.BattleFinished;
				if (shipData.template != null)
				{
					mapObject.parentId = shipData.template.ident;
				}
				mapObject.shipData = shipData;
			}

			return mapObject;
		}

		/// <summary>
		/// Handles only ids starting with weekly. The result is Locked when no current weekly
		/// faction is found; otherwise the weekly-day mission whose id contains the faction name
		/// decides the state.
		/// </summary>
		private MapObjectWeekly getWeekly(string weeklyId)
		{
			if (!weeklyId.StartsWith("weekly"))
			{
				return null;
			}

			var factions = WeeklyQuestHelper.getOrderedWeeklyFactions();

			bool weeklyStarted = false;
            var currentFactionWrapper = WeeklyQuestHelper.getCurrentWeeklyFaction(factions, out weeklyStarted);
			if (!currentFactionWrapper.HasValue)
			{
				return new MapObjectWeekly()
				{
					state = MapObjectWeekly.State.Locked
				};
			}

			var currentFaction = currentFactionWrapper.Value;

            var currentFactionName = currentFaction.ToString();
			var missionWrapper = _missionHelper.getMission(id => WeeklyQuestHelper.isWeeklyDay(id)
				&& id.Contains(currentFactionName));

            // A preliminary end overrides everything; otherwise weeklyStarted picks Active or
            // MissionIncative. The check may also schedule a refresh keyed by weeklyId.
            var state = hasPreliminarlyEnded(missionWrapper, weeklyId)
                    ? MapObjectWeekly.State.PreliminaryEnded
                    : weeklyStarted
                        ? MapObjectWeekly.State.Active
                        : MapObjectWeekly.State.MissionIncative;

			// The short day label is taken by the current faction's position in the ordered
			// faction list, so DaysShort needs an entry for each position.
			var currentDay = LocPath.DaysShort[factions.IndexOf(currentFaction)];
			return new MapObjectWeekly()
			{
				id = weeklyId,
				state = state,
				currentDay = currentDay
			};
		}

		/// <summary>
		/// Returns null for empty ids or when no building instance exists. If a template names this
		/// id as its inheritor and that template's instance has a building, that instance is
		/// reported under the declaring template's id, while sceneObjectId keeps the requested id.
		/// </summary>
		private MapObjectPvPBuilding getPvpBuilding(string pvpBuildingId)
		{
			if (string.IsNullOrEmpty(pvpBuildingId))
			{
				return null;
			}

			var instance = PvPBuildingUtility.getPvPBuilding(_playerState,
				_pvpBuildingsLibrary, pvpBuildingId);
			string opensBuildingId;
			_pvpBuildingsLibrary.find(template => template.inheritor == pvpBuildingId, out opensBuildingId);
			if (opensBuildingId != null)
			{
				var templateInstance = PvPBuildingUtility.getPvPBuilding(_playerState,
				                                                         _pvpBuildingsLibrary,
				                                                         opensBuildingId);
				
				if (templateInstance.building != null)
				{
					instance = templateInstance;
				}
				else
				{
					opensBuildingId = null;
				}
			}

			if (instance == null)
			{
				return null;
			}

			var isClaimed = instance.building != null;
			var isOwned = isClaimed && instance.userIsOwner;
			var hasReward = instance.hasReward;

			// Owned when the building is claimed by this user, Enemy when it is claimed by someone
			// else, Free when it is unclaimed.
			var mapObject = new MapObjectPvPBuilding()
			{
				id = opensBuildingId ?? pvpBuildingId,
				sceneObjectId = pvpBuildingId,
				state = isClaimed
					? isOwned
						? MapObjectPvPBuilding.State.Owned
						: MapObjectPvPBuilding.State.Enemy
					: MapObjectPvPBuilding.State.Free,
				hasReward = hasReward
			};

			return mapObject;
		}

		/// <summary>
		/// Any non-empty name is tried as a clan event. The method returns null when no template
		/// exists, which lets getObject fall through to the region search.
		/// </summary>
		private MapObjectBoss getBoss(string bossId)
		{
			if (string.IsNullOrEmpty(bossId))
			{
				return null;
			}

			var clanEvent = new ClanEventWrapper(bossId);
			if (clanEvent.template == null)
			{
				return null;
			}

			var value = clanEvent.state;
			// Four clan event states map to boss states; any other value gives Unknown.
			var state = value == ClanEventWrapper.ClanEventState.activated ? MapObjectBoss.State.Available
						: value == ClanEventWrapper.ClanEventState.finished ? MapObjectBoss.State.Finished
						: value == ClanEventWrapper.ClanEventState.locked ? MapObjectBoss.State.Inactive
						: value == ClanEventWrapper.ClanEventState.cooldown ? MapObjectBoss.State.Cooldown
						: MapObjectBoss.State.Unknown;

			// Remembered so that bossUpdated can announce this boss when clan events change.
			_regionalBossName = clanEvent.ident;

			return new MapObjectBoss()
			{
				state = state,
				eventId = bossId,
				loose = clanEvent.eventData == null ? false :
					(clanEvent.eventData.value < clanEvent.getStageGoal()),
				cooldownDuration = clanEvent.getDuration(),
				remainCooldownDuration = clanEvent.getRemainDuration()
			};
		}

		/// <summary>
		/// Called on every clan events update; it does nothing until getBoss has resolved a boss.
		/// </summary>
		private void bossUpdated()
		{
			if (string.IsNullOrEmpty(_regionalBossName))
			{
				return;
			}

			invokeOnObjectUpdated(_regionalBossName);
		}

		/// <param name="regionMissionId"> id миссии, содержащей переданную</param>
		/// <param name="objectId"> id объекта, информацию о котором необходимо получить </param>
		private MapObject getObjectOnRegion(string regionMissionId, string objectId)
		{
			if (regionMissionId == null) return null;

			List<MissionWrapper> regionAndSubmissions = getRegionAndSubmissions(regionMissionId);
			if (regionAndSubmissions == null || regionAndSubmissions.Count == 0)
			{
				return null;
			}

			for (int i = 0; i < regionAndSubmissions.Count; i++)
			{
				var mission = regionAndSubmissions[i];
				if (mission.missionTemplate.id == objectId)
				{
					// getMissionInstance never returns null, so a match on the mission's own id
					// always ends the search here.
					var pool = getPoolInstance(mission) ?? getMissionInstance(mission);
					if (pool != null)
					{
						return pool;
					}
				}

				var objectWrapper = mission.getEpisodeWrapper(objectId);
				if (objectWrapper != null)
				{
					return getObjectInstance(objectWrapper, mission);
				}
			}

			return null;
		}

		/// <summary>
		/// Only the submission, chest and battle types produce objects; any other type returns
		/// null.
		/// </summary>
		private MapObject getObjectInstance(LevelObjectWrapper levelObjectWrapper, MissionWrapper parentMission)
		{
			switch (levelObjectWrapper.levelObjectTemplate.type)
			{
				case "submission":
					return getSubmissionInstance(levelObjectWrapper, parentMission);
				case "chest":
					return getChestInstance(levelObjectWrapper, parentMission);
				case "battle":
					return getBattleInstance(levelObjectWrapper, parentMission);
			}

			return null;
		}

		/// <summary>
		/// Builds an encounter for a whole mission, with parentId null. Extra encounters check
		/// active episodes before finished, and when idle they depend on the initial quest's
		/// required mission. Main missions check finished first and are never Inactive.
		/// </summary>
		private MapObject getMissionInstance(MissionWrapper missionWrapper)
		{
			string id = missionWrapper.missionTemplate.id;

			int reloadTime = 0;
			int cooldown = 0;
			MapObjectEncounter.State state;
			if (missionWrapper.missionTemplate.extra_encounter)
			{
				// Only extra encounters get a reload time and cooldown; main missions keep both at
				// 0.
				reloadTime = missionWrapper.questMissionCooldownTime(out cooldown);
				state = missionWrapper.activeEpisodesCount > 0
					? MapObjectEncounter.State.Active
					: missionWrapper.finished
					? MapObjectEncounter.State.Finished
					: requiredMissionActiveOrNone(missionWrapper)
					? MapObjectEncounter.State.Available
					: MapObjectEncounter.State.Inactive;
			}
			else
			{
				state = missionWrapper.finished
					? MapObjectEncounter.State.HideCompleted
					: missionWrapper.activeEpisodesCount > 0
						? MapObjectEncounter.State.Active
						: MapObjectEncounter.State.Available;
			}

			return new MapObjectEncounter()
			{
				id = id,
				parentId = null,
				state = state,
				finishedEpisodes = missionWrapper.finishedEpisodesCount,
				episodesCount = missionWrapper.episodesCount,
				isExtraEncounter = missionWrapper.missionTemplate.extra_encounter,
				sideEncounterReloadTime = reloadTime,
				cooldownDuration = cooldown
			};
		}

		/// <summary>
		/// Returns null with a logged error if the submission's mission cannot be found. A finished
		/// mission is hidden and an active episode is Active. Otherwise the encounter is Available
		/// only when the episode leading to it is active, or when no episode leads to it.
		/// </summary>
		private MapObject getSubmissionInstance(LevelObjectWrapper levelObject, MissionWrapper parentMission)
		{
			var id = levelObject.id;
			var missionWrapper = _missionHelper.getMission(id);
			if (missionWrapper == null)
			{
				_log.LogErrorFormat(LogTag, "Can't find mission with id {0}", id);
				return null;
			}

			var state = missionWrapper.finished
						? MapObjectEncounter.State.HideCompleted
						: levelObject.state == LevelObjectWrapper.State.Active
							? MapObjectEncounter.State.Active
							: previousEncounterActiveOrNone(levelObject, parentMission)
								? MapObjectEncounter.State.Available
								: MapObjectEncounter.State.Inactive;

			return new MapObjectEncounter()
			{
				id = id,
				parentId = parentMission.missionTemplate.id,
				state = state,
				finishedEpisodes = missionWrapper.finishedEpisodesCount,
				episodesCount = missionWrapper.episodesCount,
				isExtraEncounter = missionWrapper.missionTemplate.extra_encounter
			};
		}

		private MapObjectChest getChestInstance(LevelObjectWrapper levelObject, MissionWrapper parentMission)
		{
			// parentId comes from parentMission.mission.id here, while the encounter and ship
			// builders use missionTemplate.id.
			var mapObject = new MapObjectChest()
			{
				id = levelObject.id,
				parentId = parentMission.mission.id
			};

			statusFromWrapper(mapObject, levelObject);

			return mapObject;
		}

		private MapObject getBattleInstance(LevelObjectWrapper levelObject, MissionWrapper parentMission)
		{
			var id = levelObject.id;
			MapObject mapObject = null;
			// Only battle ids containing ship become MapObjectShip. Others log an error and return
			// null, which statusFromWrapper ignores.
			if (id.Contains("ship"))
			{
				mapObject = new MapObjectShip()
				{
					id = id,
					parentId = parentMission.missionTemplate.id
				};
			}
			else
			{
				_log.LogErrorFormat(LogTag, "unknown battle type for id '{0}'", id);
			}

			statusFromWrapper(mapObject, levelObject);

			return mapObject;
		}

		/// <summary>
		/// Pools exist only for daily_chest and daily_ship missions; returning null for anything
		/// else lets getObjectOnRegion fall back to an encounter.
		/// </summary>
		private MapObject getPoolInstance(MissionWrapper missionWrapper)
		{
			var id = missionWrapper.missionTemplate.id;
			if (id.StartsWith("daily_chest"))
			{
				return getPool<MapObjectChest>(missionWrapper, statusFromWrapper);
			}

			if (id.StartsWith("daily_ship"))
			{
                // While a daily ship mission has ended early, every ship in the pool is forced to
                // PreliminaryEnded instead of its episode status. The check may also schedule a
                // refresh keyed by the mission id.
                return hasPreliminarlyEnded(missionWrapper, id) 
                    ? getPool<MapObjectShip>(missionWrapper, 
                        (item, wrapper) => item.state = MapObjectShip.State.PreliminaryEnded) 
                    : getPool<MapObjectShip>(missionWrapper, statusFromWrapper);
			}

			return null;
		}

		/// <summary>
		/// Creates one T per episode key of the mission template, in the dictionary's order, and
		/// lets onWrapping set its state from the matching episode wrapper. The pool's id is the
		/// mission template id, and parentId is left unset.
		/// </summary>
		private MapObjectPooled<T> getPool<T>(MissionWrapper levelObject, Action<T, LevelObjectWrapper> onWrapping) where T : MapObject, new()
		{
			List<T> pool = new List<T>();

			foreach (var episode in levelObject.missionTemplate.episodes)
			{
				var episodeId = episode.Key;
				var mapObjectShip = new T() {id = episodeId};

				var episodeWrapper = levelObject.getEpisodeWrapper(mapObjectShip.id);
				onWrapping(mapObjectShip, episodeWrapper);
				pool.Add(mapObjectShip);
			}

			var mapObject = new MapObjectPooled<T>()
			{
				id = levelObject.missionTemplate.id,
				pooled = pool
			};
			return mapObject;
		}

		/// <summary>
		/// Sets state from an episode wrapper for ships, chests and bosses, and ignores null
		/// objects. The error is logged only when all three tryCast calls return false.
		/// </summary>
		private void statusFromWrapper(MapObject mapObject, LevelObjectWrapper wrapper)
		{
			if (mapObject == null)
			{
				return;
			}

			// Ships stay Locked while the ships_enabled global flag is off. Otherwise Unknown
			// gives Locked, Active gives BattleActive and any other state gives BattleFinished.
			// Chests and bosses follow the same three-way split.
			if (!mapObject.tryCast<MapObjectShip>(item => item.state = _playerState.state.getGlobalFlag(GlobalFlags.ships_enabled)
			                                                           ? wrapper.state == LevelObjectWrapper.State.Unknown
			                                                             ? MapObjectShip.State.Locked
			                                                             : wrapper.state == LevelObjectWrapper.State.Active
			                                                               ? MapObjectShip.State.BattleActive
			                                                               : MapObjectShip.State.BattleFinished
			                                                           : MapObjectShip.State.Locked)
			 && !mapObject.tryCast<MapObjectChest>(item => item.state = wrapper.state == LevelObjectWrapper.State.Unknown
				? MapObjectChest.State.Inactive
				: wrapper.state == LevelObjectWrapper.State.Active
					? MapObjectChest.State.Available
					: MapObjectChest.State.Finished)
			 && !mapObject.tryCast<MapObjectBoss>(item => item.state = wrapper.state == LevelObjectWrapper.State.Unknown
				? MapObjectBoss.State.Unknown
				: wrapper.state == LevelObjectWrapper.State.Active
					? MapObjectBoss.State.Available
					: MapObjectBoss.State.Finished)
			)
			{
				_log.LogErrorFormat(LogTag, "unknown type '{0}' in statusFromWrapper()", mapObject.GetType().Name);
			}
		}

		/// <summary>
		/// Returns the region mission followed by all its child missions, or null with a logged
		/// error when the region mission does not exist; getObjectOnRegion checks for that null.
		/// </summary>
		private List<MissionWrapper> getRegionAndSubmissions(string regionMissionId)
		{
			var regionMissionWrapper = _missionHelper.getMission(regionMissionId);
			if (regionMissionWrapper == null)
			{
				_log.LogErrorFormat(LogTag, "Can't find mission for region '{0}'", regionMissionId);
				return null;
			}

			var regionAndSubmissions =
				new List<MissionWrapper>() { regionMissionWrapper };
			var submissions = _missionHelper.getAllChildMissions(regionMissionId);
			regionAndSubmissions.AddRange(submissions);

			return regionAndSubmissions;
		}

		/// <summary>
		/// Returns true when the mission has no initial quest, or when that quest has no
		/// episode-complete requirement.
		/// </summary>
		private bool requiredMissionActiveOrNone(MissionWrapper mission)
		{
			var initialQuest = _questLibrary.getQuest(mission.missionTemplate.initial_quest);

			if (initialQuest == null)
			{
				return true;
			}

			var requirement = RequirementsHelper.episodeComplete(initialQuest.reqs);
			if (string.IsNullOrEmpty(requirement))
			{
				return true;
			}

			// The requirement is read as mission.episode, using only the first two dot-separated
			// parts. For example, m1.e2 gives true only if mission m1 has active episodes and e2
			// is among them.
			var problems = requirement.Split('.');
			var missionWithProblem = problems[0];
			var requiredEpisodeId = problems[1];

			var missionWrapper = _missionHelper.getMission(missionWithProblem);

			return missionWrapper.activeEpisodesCount > 0
			       && missionWrapper.mission.active_episodes.Contains(requiredEpisodeId);
		}

		/// <summary>
		/// Finds the first episode whose next-episode keys contain this object; the object is
		/// available only when that predecessor is Active. With no predecessor, it counts as
		/// available.
		/// </summary>
		private bool previousEncounterActiveOrNone(LevelObjectWrapper levelObject, MissionWrapper parentMission)
		{
			string previousObjectId = null;
			foreach (var episode in parentMission.missionTemplate.episodes)
			{
				var nextEpisodeKeys = episode.Value.getNextEpisodeKeys();
				if (nextEpisodeKeys.Contains(levelObject.id))
				{
					previousObjectId = episode.Key;
					break;
				}
			}

			if (!string.IsNullOrEmpty(previousObjectId))
			{
				var wrapper = parentMission.getEpisodeWrapper(previousObjectId);
				return wrapper.state == LevelObjectWrapper.State.Active;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Linear scan of all region templates; returns the first region that uses the building in
		/// either slot, or null.
		/// </summary>
		private string getRegionByBuildingId(string buildingId)
		{
			var ids = _regionsLibrary.keys;
			foreach (var id in ids)
			{
				var region = _regionsLibrary.itemById(id);
				if (region.pvp_building1 == buildingId || region.pvp_building2 == buildingId)
				{
					return id;
				}
			}

			return null;
		}

		/// <summary>
		/// Each changed building id is replaced by its template's inheritor when one is set. This
		/// matches the sceneObjectId that getPvpBuilding reports, and the region holding that
		/// building is announced as well.
		/// </summary>
		private void onBuildingStateChangedHandler(string command, Dictionary<string, object> pvpBuildingMessage)
		{
			_log.Log(LogTag, "PvPBuilding state has changed");

			foreach (var pair in pvpBuildingMessage)
			{
				var id = pair.Key;
				var template = _pvpBuildingsLibrary.itemById(id);
				id = string.IsNullOrEmpty(template.inheritor)
					? id
					: template.inheritor;
				invokeOnObjectUpdated(id);

				var regionId = getRegionByBuildingId(id);
				if (regionId != null)
				{
					invokeOnObjectUpdated(regionId);
				}
			}
		}

		/// <summary>
		/// Every key of the opened-regions message is announced unchanged.
		/// </summary>
		private void onRegionStateChangedHandler(string command, Dictionary<string, object> openedRegionMessage)
		{
			_log.Log(LogTag, "Changes in regions");
			foreach (var pair in openedRegionMessage)
			{
				invokeOnObjectUpdated(pair.Key);
			}
		}

		/// <summary>
		/// The message is a dictionary of dictionaries, and every inner key is a mission id. Ids
		/// are deduplicated so each object is announced once per message.
		/// </summary>
		private void onMissionsStateChangedHandler(string command, Dictionary<string, object> missionsMessage)
		{
			var updateObjectNames = new List<string>();
			foreach(var pair in missionsMessage)
			{
				foreach(var missionPair in ((Dictionary<string, object>)pair.Value))
				{
					var missionId = missionPair.Key;
					// Tutorial-ship missions are announced under their first active episode; with
					// no active mission or episode, the mission id is kept.
					if (missionId.ToLower().Contains(FakeShipName))
					{
						var activeMission = _missionHelper.getActiveMission(missionId);
						if (activeMission != null)
						{
							var episodes = activeMission.mission.active_episodes;
							if (episodes != null && episodes.Count > 0)
							{
								missionId = episodes[0];
							}
						}
					}
					if (!updateObjectNames.Contains(missionId))
					{
						updateObjectNames.Add(missionId);
					}
				}
			}
			_log.Log(LogTag, "Changes in missions: " + updateObjectNames.toString());
			foreach(var item in updateObjectNames)
			{
				invokeOnObjectUpdated(item);
			}
		}

		/// <summary>
		/// Handles the game model's ship-removal event by announcing the removed ship's id
		/// directly.
		/// </summary>
		private void onPvPShipRemoved(string shipId)
		{
			invokeOnObjectUpdated(shipId);
		}

		/// <summary>
		/// Announces the PvPShips pool once for each message key that matches a ship group in the
		/// player state, so several matching keys announce it several times.
		/// </summary>
		private void onPvPShipsChangedHandler(string command, Dictionary<string, object> shipsMessage)
		{
			foreach (var pair in shipsMessage)
			{
				var id = pair.Key;
				foreach (var group in _playerState.state.pvp_ships)
				{
					if (group.Key == id)
					{
						_log.LogFormat(LogTag, "Group {0} founded", id);
						invokeOnObjectUpdated("PvPShips");
					}
				}
			}
		}

		/// <summary>
		/// Handler for scene_object_update events; only non-empty string payloads are announced,
		/// and anything else is ignored.
		/// </summary>
		private void invokeOnObjectUpdatedEvent(object obj)
		{
			if(obj == null)
			{
				return;
			}
			string name = obj as string;
			if(!string.IsNullOrEmpty(name))
			{
				invokeOnObjectUpdated(name);
			}
		}

		/// <summary>
		/// Every notification passes through here; the name is mapped by MergeObject.getFieldName
		/// before listeners receive it.
		/// </summary>
		private void invokeOnObjectUpdated(string objectName)
		{
			var name = MergeObject.getFieldName(objectName);
			if (onObjectUpdated != null)
			{
				onObjectUpdated.Invoke(name);
			}
		}

        /// <summary>
        /// Moves the mission's preliminary end 15*60 earlier. Once fewer than 30 remain, it returns
        /// true and cancels any pending timer for the object. Otherwise it schedules, once per
        /// object id, a callback after remain*1000 that re-announces the object. For example, a
        /// countdown of 1000 gives remain 100 and schedules 100000, while a countdown of 920 gives
        /// remain 20 and returns true.
        /// </summary>
        private bool hasPreliminarlyEnded(MissionWrapper missionWrapper, string updateObjectId)
        {
            const int extraTime = 15 * 60;

            int countdown;
            if (!missionWrapper.hasPreliminaryEnd(out countdown))
            {
                return false;
            }

            var remain = countdown - extraTime;

            const int secondsToEnd = 30;
            if (remain < secondsToEnd)
            {
                if (_preliminaryEndings.ContainsKey(updateObjectId))
                {
                    _scheduler.remove(_preliminaryEndings[updateObjectId]);
                    _preliminaryEndings.Remove(updateObjectId);
                }
                _log.LogFormat(LogTag, "preliminary end for '{0}' happened", updateObjectId);
                return true;
            }

            if (!_preliminaryEndings.ContainsKey(updateObjectId))
            {
                // The task stays in the dictionary after it fires. It is removed only when a later
                // call finds remain below 30, or cancelled in Dispose.
                _preliminaryEndings.Add(updateObjectId, _scheduler.schedule((int)(remain * 1000), x =>
                {
                    invokeOnObjectUpdated(updateObjectId);
                }, null));

                _log.LogFormat(LogTag, "created preliminary end for '{0}' in '{1}'", updateObjectId, remain);
            }

            return false;
        }
	}
}
