/*
 * Picks a target region mission and an object inside it: a boss building, a PvP building, the main
 * or an extra encounter, or a PvP ship. It then hands that target to onMissionOpenedOrLoaded,
 * which creates a RegionTransporterWaiter and starts the region unless its logic scene is already
 * the current screen. The waiter is driven by the game mode watcher. Once the game is idle, the
 * RegionPresenter shows the same mission and the region's start quest node is no longer active, it
 * disposes itself and makes the presenter interact with the object. Each bool transport method
 * returns false and starts nothing when no target is found.
 */
namespace Game.Mission {
	using Core;
	using Data.GameObjects;
	using Common;
	using Data;
	using GameGUI;
	using GameGUI.ScreenManagement;
	using Game.MapObjects;
	using Game.MapObjects.Data;
	using Game.MapObjects.Library;
	using Game.Quest;
	using static Game.SceneObjects;
	using UnityEngine;
	using System;
	using System.Collections.Generic;
	using System.Text.RegularExpressions;
	
	public class RegionTransporter : IRegionTransporter {
		
		const string LogTag = "RegionTransporter";
		const string TutorialShipRegionName = "region_1";
		const string TutorialShipName = "tutorial_ship_region_1";
		
		ILog _log;
		IGUIManager _guiManager;
		IPlayerState _playerState;
		ISceneObjects _sceneObjects;
		IScreenManager _screenManager;
		IMissionHelper _missionHelper;
		IGameController _gameController;
		IGameModeWatcher _gameModeWatcher;
		IEventDispatcher _eventDispatcher;
		IMapObjectAggregator _mapObjectAggregator;
		ISimpleLibrary<RegionTemplate> _regionsLibrary;
		ISimpleLibrary<GOMissionTemplate> _missionLibrary;
		GameGUI.Notification.IGUINotificationAggregator _guiNotificationAggregator;
		
		public RegionTransporter(ILog _log, IGUIManager _guiManager, IPlayerState _playerState, ISceneObjects _sceneObjects, IScreenManager _screenManager, IMissionHelper _missionHelper, IGameController _gameController, IGameModeWatcher _gameModeWatcher, IEventDispatcher _eventDispatcher, IMapObjectAggregator _mapObjectAggregator, ISimpleLibrary<RegionTemplate> _regionsLibrary, ISimpleLibrary<GOMissionTemplate> _missionLibrary, GameGUI.Notification.IGUINotificationAggregator _guiNotificationAggregator) {
			this._log = _log;
			this._guiManager = _guiManager;
			this._playerState = _playerState;
			this._sceneObjects = _sceneObjects;
			this._screenManager = _screenManager;
			this._missionHelper = _missionHelper;
			this._gameController = _gameController;
			this._regionsLibrary = _regionsLibrary;
			this._missionLibrary = _missionLibrary;
			this._eventDispatcher = _eventDispatcher;
			this._gameModeWatcher = _gameModeWatcher;
			this._mapObjectAggregator = _mapObjectAggregator;
			this._guiNotificationAggregator = _guiNotificationAggregator;
		}
		
		/// <summary>
		/// The mission id is "sc_" plus the region, for example "region_3" gives "sc_region_3", and
		/// it must be one of the mission library keys. Otherwise the error is logged and nothing
		/// starts.
		/// </summary>
		public bool transportToBoss(string bossId, string region) {
			List<String> missionKeys = _missionLibrary.keys;
			string bossRegionSupposedId = "sc_" + region;
			string bossRegionId = missionKeys.find(id => id == bossRegionSupposedId);

			if(string.IsNullOrEmpty(bossRegionId)) {
				_log.LogErrorFormat(LogTag, "Unknown region '{0}' in building '{1}'", region, bossId);
				return false;
			}

			onMissionOpenedOrLoaded(region, bossRegionId, bossId);
			return true;
		}

		public bool transportToPvpBuilding(string buildingType) {
			List<String> missionKeys = _missionLibrary.keys;
			// Takes the first "region_<digits>" part of the building type, for example
			// "pvp_region_12_b" gives "region_12" and then "sc_region_12". With no match the
			// region is empty and the lookup uses just "sc_".
			CaptureCollection regions = Regex.Match(buildingType, "region_\\d+").Captures;
			string region = regions.Count == 0? string.Empty : regions[0].Value;
			string buildingRegionSupposedId = "sc_" + region;
			string buildingRegionId = missionKeys.find(id => id == buildingRegionSupposedId);

			if(string.IsNullOrEmpty(buildingRegionId)) {
				_log.LogErrorFormat(LogTag, "Unknown region '{0}' in building '{1}'", buildingRegionSupposedId, buildingType);
				return false;
			}

			onMissionOpenedOrLoaded(region, buildingRegionId, buildingType);
			return true;
		}

		/// <summary>
		/// Chooses the last region of the sorted opened list. The sort is by string, so opened
		/// region_1, region_2 and region_10 sort as region_1, region_10, region_2, and region_2 is
		/// picked.
		/// </summary>
		public bool transportToMainEncounter() {
	
			var openedRegions = getSortedOpenedRegions();
			if(openedRegions == null)
				return false;

			if(openedRegions.Count == 0)
				return false;
			var currentRegion = openedRegions[openedRegions.Count - 1];

			string regionMissionId = _regionsLibrary.itemById(currentRegion).opensMission;
			var mission = _missionHelper.getMission(regionMissionId);
			// Episodes are tried in their listed order, and the first one not flagged as an extra
			// encounter is the target.
			foreach (var missionEpisodeId in mission.mission.active_episodes) {
				var episode = _missionLibrary.itemById(missionEpisodeId);
				if(episode.extra_encounter)
					continue;
				onMissionOpenedOrLoaded(currentRegion, regionMissionId, missionEpisodeId);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Walks regions in sorted order. In each region it sorts the active child missions flagged
		/// extra_encounter by id and takes the first one whose map object is a MapObjectEncounter
		/// in the Active state.
		/// </summary>
		public bool transportToExtraEncounter() {
			var openedRegions = getSortedOpenedRegions();
			if(openedRegions == null)
				return false;

			for (int i = 0; i < openedRegions.Count; i++) {
				string region = openedRegions[i];
				string regionMissionId = _regionsLibrary.itemById(region).opensMission;
				var missionWrapperList = _missionHelper.getActiveChildMissions(regionMissionId).FindAll(wrapper => wrapper.missionTemplate.extra_encounter);
				missionWrapperList.Sort((wrapper1, wrapper2) => wrapper1.missionTemplate.id.CompareTo(wrapper2.missionTemplate.id));
				for (int missionIndex = 0; missionIndex < missionWrapperList.Count; missionIndex++) {

					var missionId = missionWrapperList[missionIndex].missionTemplate.id;
					var objEncounter = _mapObjectAggregator.getObject(missionId, regionMissionId) as MapObjectEncounter;
					if(objEncounter != null && objEncounter.state == MapObjectEncounter.State.Active) {
						onMissionOpenedOrLoaded(region, regionMissionId, missionId);
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// An unfinished tutorial ship mission takes priority over every tier. After that, tiers
		/// are tried in sorted key order, and the first tier with a matching ship wins.
		/// </summary>
		public bool transportToPvpShip() {
			var shipTiers = _playerState.state.pvp_ships.keys();
			if(shipTiers == null || shipTiers.Length == 0)
				return false;

			var tiers = new List<string>(shipTiers);
			tiers.Sort();
			
			var currentRegionId = _gameModeWatcher.environmentRegion;
			var mission = _missionHelper.getActiveMissionWithEpisode(TutorialShipName);
			if(mission != null && !mission.finished) {
				var regionMissionId = _regionsLibrary.itemById(TutorialShipRegionName).opensMission;
				onMissionOpenedOrLoaded(TutorialShipRegionName, regionMissionId, TutorialShipName);
				return true;
			}

			for (int i = 0; i < tiers.Count; i++) {
				var key = tiers[i];
				PvPShipsGroup tier = _playerState.state.pvp_ships[key];
				if(tier.active == null)
					continue;
				
				// First choice is a ship in the region the player is currently in, provided that
				// region is opened and the ship's owner is not in the tier's completed map, which
				// is keyed by user_id as a string.
				var ship = findShip(tier.active, shipData => {
					var regionId = shipData.region_id;
					return _playerState.state.regions.regionOpened(regionId) &&
						currentRegionId == regionId && !tier.completed.ContainsKey(shipData.user_id.ToString());
				});

				if(ship == null) {
					// Fallback is any uncompleted ship in any opened region.
					ship = findShip(tier.active, shipData => 
						_playerState.state.regions.regionOpened(shipData.region_id) && 
						!tier.completed.ContainsKey(shipData.user_id.ToString()));
				}

				if(ship != null) {
					string regionMissionId = _regionsLibrary.itemById(ship.region_id).opensMission;
					onMissionOpenedOrLoaded(ship.region_id, regionMissionId, ship.shipId);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns the first ship, in the dictionary's enumeration order, that satisfies the
		/// predicate, or null when none does.
		/// </summary>
		static PvPShip findShip(Dictionary<string, PvPShip> tierActive, Func<PvPShip, bool> predicate) {
			foreach (var pair in tierActive) {
				var shipData = pair.Value;
				if(predicate(shipData))
					return shipData;
			}

			return null;
		}

		/// <summary>
		/// Clears weekly GUI notifications and, once the global map screen is ready, creates a
		/// waiter with a null region id, "GlobalMapScreen" as the mission id and "weekly" as the
		/// object. With a null region id the waiter's quest key becomes "quest_".
		/// </summary>
		public void transportToWeekly() {

			_guiNotificationAggregator.removeNotifications(GameGUI.Notification.NotificationType.Weekly);
			openNotCurrentAndRun<GlobalMapScreen>(() => new RegionTransporterWaiter(_gameModeWatcher, null, "GlobalMapScreen", "weekly"));
		}

		/// <summary>
		/// Returns null when no region is opened. The "opened" and "region_0" keys are dropped, so
		/// the result can be an empty list, which callers must also handle.
		/// </summary>
		List<string> getSortedOpenedRegions() {
			var openedRegions = _playerState.state.regions.opened.keys();
			if(openedRegions == null || openedRegions.Length == 0)
				return null;

			var result = new List<string>(Array.FindAll(openedRegions, region => region != "opened" && region != "region_0"));
			result.Sort();

			return result;
		}

		/// <summary>
		/// If the current screen is already of type T, onReady is handed to that screen's
		/// ifOrOnReadyOnce. Otherwise T is opened and the same happens in the open callback.
		/// </summary>
		void openNotCurrentAndRun<T>(Action onReady = null) where T : class, IGUIScreen {
			Action<IGUIScreen> waitScreenReadyOrRun = screen => screen.ifOrOnReadyOnce(onReady);

			var currentScreen = _guiManager.currentScreen as T;
			if(currentScreen != null) {
				waitScreenReadyOrRun(currentScreen);
			} else {
				_guiManager.openScreen<T>(string.Empty, screen => waitScreenReadyOrRun(screen));
			}
		}

		void onMissionOpenedOrLoaded(string regionId, string regionMissionId, string regionObjectId) {

			// The waiter is not kept in a field here. Its constructor calls init on the watcher
			// base before the region start below.
			new RegionTransporterWaiter(_gameModeWatcher, regionId, regionMissionId, regionObjectId);

			if(_screenManager.currentScreen == null || _screenManager.currentScreen.logicScene != regionMissionId)
				_gameController.startRegion(regionMissionId);
		}

		class RegionTransporterWaiter : GameModeWatcherInstance {
			readonly string _regionId;
			readonly string _regionMissionId;
			readonly string _regionObjectId;
			
			LazyInjection<IPlayerState> _playerState = new LazyInjection<IPlayerState>();
			LazyInjection<IQuestsModel> _questModel = new LazyInjection<IQuestsModel>();


			public RegionTransporterWaiter(IGameModeWatcher _gameModeWatcher, string regionId, string regionMissionId, string regionObjectId) : base(_gameModeWatcher) {
				_regionId = regionId;
				_regionMissionId = regionMissionId;
				_regionObjectId = regionObjectId;

				init();
			}

			public override int order { 
				get { return 9; }
			}

			protected override bool needUpdates() {
				return true;
			}

			/// <summary>
			/// Unsubscribing first keeps handlers from piling up across repeated checks; the
			/// handler is added again below only while the check keeps failing.
			/// </summary>
			protected override bool momentCame () {
				_questModel.instance.onQuestsChanged -= onQuestsChanged;

				var result = _gameModeWatcher.idleMoment() && SceneObjectInstance<RegionPresenter>.instance != null && SceneObjectInstance<RegionPresenter>.instance.regionMissionId == _regionMissionId;
				if(!result)
					return false;

				bool conditionsExecuted = true;

				GOPlayerQuest regionQuest;
				// For region "region_2" the keys are "quest_region_2" and "start_region_2". A
				// missing quest or node lets the interaction go ahead.
				_playerState.instance.state.quests.current.TryGetValue("quest_" + _regionId, out regionQuest);

				GOPlayerQuestNode startIslandNode;
				if(regionQuest != null && regionQuest.nodes.TryGetValue("start_" + _regionId, out startIslandNode)) {
					conditionsExecuted = startIslandNode == null || 
						startIslandNode.status != QuestNodeStatus.active;
				}

				if(!conditionsExecuted) {
					// While the start node is active, any quest change calls runWhenPossible,
					// which rechecks this condition.
					_questModel.instance.onQuestsChanged += onQuestsChanged;
				}
				
				return conditionsExecuted;
			}

			void onQuestsChanged() {
				runWhenPossible();
			}
			
			protected override void onMomentCame () {
				// The waiter is disposed before the interaction, so it does not fire a second
				// time.
				Dispose();

				SceneObjectInstance<RegionPresenter>.instance.interact(_regionObjectId);
			}
		}
	}
}
