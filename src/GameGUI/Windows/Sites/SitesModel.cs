/*
 * Supplies the PvP sites list and the actions on sites. The list comes from the PvP building
 * library and the player state; attacks and reward claims go through a fresh building model made
 * by a factory. The constructor subscribes to server state changes under pvp_buildings.by_id and
 * raises onSiteUpdated for each change, and Dispose removes that subscription. init sends a
 * preview request once for every closed building. The sites property rebuilds the list on every
 * read, so each read reflects the current player state.
 */
using System;
using System.Collections.Generic;

using GameGUI.Notification;

using Game;
using Game.Auxiliary;
using Game.PvP.Building;

using Core;

using Data;
using Data.GameObjects;
using Data.Server.Battle;

using Server;

namespace GameGUI.Windows.Sites
{
	public class SitesModel : ServerModel, ISitesModel
	{
		private const string LogTag = "SitesModel";

		private readonly ILog _log;
		private readonly ISimpleLibrary<PvPBuildingTemplate> _pvpBuildingsLibrary;
		private readonly IPlayerState _playerState;
		private readonly ILocalization _localization;
		private readonly ISmartFactory<IPvPBuildingModel> _pvpBuildingModelFactory;

		public SitesModel(
			ILog log,
			IServer server,
			ISimpleLibrary<PvPBuildingTemplate> pvpBuildingsLibrary,
			IPlayerState playerState,
			ILocalization localization,
			ISmartFactory<IPvPBuildingModel> pvpBuildingModelFactory
		) : base(log, server)
		{
			_log = log;
			_pvpBuildingsLibrary = pvpBuildingsLibrary;
			_playerState = playerState;
			_localization = localization;
			_pvpBuildingModelFactory = pvpBuildingModelFactory;

			// This subscription must be matched by the cancel in Dispose.
			stateChangeTrack("pvp_buildings.by_id", onBuildingStateChangedHandler);
		}

		bool isInited = false;
		public event Action onSiteUpdated;

		public override void Dispose()
		{
			stateChangeTrackCancel("pvp_buildings.by_id", onBuildingStateChangedHandler);

			base.Dispose();
		}

		/// <summary>
		/// Uses a new building model per call. The battle starts only after the preview succeeds,
		/// and onError is shared by both steps.
		/// </summary>
		public void attackPvPBuilding(string buildingType, Action onDone, Action<string> onError)
		{
			IPvPBuildingModel pvpBuildingModel = _pvpBuildingModelFactory.create() as IPvPBuildingModel;
			pvpBuildingModel.buildingType = buildingType;
			pvpBuildingModel.pvpBuildingPreview(()=>
			{
				PvPBuildingHelper.startBattle(pvpBuildingModel, onDone, onError);
			}, onError);
		}

		public void claimReward(string buildingType, Action<RecompenseHelper> onDone, Action<string> onError)
		{
			IPvPBuildingModel pvpBuildingModel = _pvpBuildingModelFactory.create() as IPvPBuildingModel;
			pvpBuildingModel.buildingType = buildingType;
			pvpBuildingModel.pvpBuildingClaimRewards(onDone, onError);
		}

		public IList<SiteWrapper> sites
		{
			get { return getSites(); }
		}

		/// <summary>
		/// Runs its work at most once per instance. If pvp_buildings or by_id is still null it
		/// returns without setting isInited, so a later call can try again.
		/// </summary>
		public void init()
		{
			if(isInited || _playerState.state.pvp_buildings == null || _playerState.state.pvp_buildings.by_id == null)
				return;

			foreach(var building in _playerState.state.pvp_buildings.by_id)
			{
				if(building.Value.building_data != null && building.Value.building_data.closed)
				{
					server.sendMessage(new SMPVPBuildingPreview(building.Key));
				}
			}

			isInited = true;
		}

		/// <summary>
		/// Rebuilds the list from every library key. When a building names an inherited building
		/// id, that building replaces the one it inherits from. Say key b inherits a: if a came
		/// first it is removed again when b is handled, and if a comes later it is skipped through
		/// the blacklist. A building that names an inherited id but has no player building is
		/// skipped, which leaves its base in the list.
		/// </summary>
		private IList<SiteWrapper> getSites()
		{
			List<SiteWrapper> loadedData = new List<SiteWrapper> ();

			List<string> keys = _pvpBuildingsLibrary.keys;
			long playerId = _playerState.playerId;
			List<string> inheritedIdBlacklist = new List<string>();

			foreach(var buildingType in keys)
			{
				var wrapper = PvPBuildingUtility.getPvPBuilding(_playerState, _pvpBuildingsLibrary, buildingType);
				bool isActive = GOPlayerExtension.regionOpened (_playerState.state.regions, wrapper.template.region);

				if(!string.IsNullOrEmpty(wrapper.inheritedBuildingId))
				{
					if(wrapper.building == null)
						continue;

					inheritedIdBlacklist.Add(wrapper.inheritedBuildingId);
					loadedData.RemoveAll((SiteWrapper site) => { return site.id == wrapper.inheritedBuildingId; });
				}
				else if(inheritedIdBlacklist.Contains(buildingType))
				{
					continue;
				}

				var data = new SiteWrapper();
				string fId = buildingType;
				string fIId = wrapper.inheritedBuildingId;

				// A site is active only when its region is open and the player has the building;
				// then data holds the wrapper. Otherwise data holds only the template, even if
				// isActive is true because the region is open.
				if(isActive && wrapper.building != null)
				{
					data.isActive = isActive;
					data.id = fId;
					data.inheritedBuildingId = fIId;
					data.data = wrapper;
					data.userIsOwner = wrapper.userIsOwner;
					// The title uses the inherited id when there is one, so a replacement building
					// shows its base building's name.
					data.title = _localization.localizedOrKey(Data.LocPath.RegionObjects.PvpBuildingName(string.IsNullOrEmpty(fIId) ? fId : fIId));
					data.description = _localization.localizedOrKey(Data.LocPath.RegionObjects.RegionName("sc_" + wrapper.template.region));
				}
				else
				{
					data.isActive = isActive;
					data.id = fId;
					data.inheritedBuildingId = fIId;
					data.data = wrapper.template;
					data.title = _localization.localizedOrKey(Data.LocPath.RegionObjects.PvpBuildingName(string.IsNullOrEmpty(fIId) ? fId : fIId));
					data.description = _localization.localizedOrKey(Data.LocPath.RegionObjects.RegionName("sc_" + wrapper.template.region));
				}

				loadedData.Add(data);
			}

			// Sorted by id so that rows keep a stable order regardless of library key order.
			loadedData.Sort((site1, site2) => { return site1.id.CompareTo(site2.id); });

			return loadedData;
		}

		private void onBuildingStateChangedHandler(string command, Dictionary<string, object> pvpBuildingMessage)
		{
			_log.Log(LogTag, "PvPBuilding state has changed");

			if(onSiteUpdated != null)
				onSiteUpdated.Invoke();
		}
	}
}
