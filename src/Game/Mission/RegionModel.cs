/*
 * Serves one region's map objects and its saved mission parameters. init must come first: it
 * stores the region mission id, which scopes every aggregator lookup, and it loads the parameters
 * from the game model under the prefixed key. After that, parameters change only locally until
 * pushSavedMissionParameters writes them back. Aggregator updates are relayed through
 * onObjectUpdated from construction until Dispose, and they are not filtered by region.
 */
using System;
using System.Collections.Generic;
using Game.MapObjects;
using Game.MapObjects.Data;
using Game.MapObjects.Library;

namespace Game.Mission
{
    /// <summary>
    /// One region's objects through the map aggregator; the camera and pool state are kept here and pushed to the
    /// player's storage under "mission_&lt;id&gt;".
    /// </summary>
    public class RegionModel : IRegionModel, IDisposable
    {
        private const string LogTag = "RegionModel";
        private const string MissionKeyPrefix = "mission_";

        private readonly ILog _log;
        private readonly IGameModel _gameModel;
        private readonly IMapObjectAggregator _aggregator;
        private readonly ISimpleLibrary<RegionTemplate> _regionsLibrary;
        /// <summary>
        /// Per-object pool data, keyed by object name. It is kept only in this instance and is
        /// never written to storage.
        /// </summary>
        private readonly Dictionary<string, PoolObjectData> _poolData = new Dictionary<string, PoolObjectData>();
        private string _regionMissionId;
        private MissionExtra _parameters;

        public event Action<string> onObjectUpdated;

        public RegionModel(ILog log, IGameModel gameModel, IMapObjectAggregator aggregator, ISimpleLibrary<RegionTemplate> regionsLibrary)
        {
            _log = log;
            _gameModel = gameModel;
            _aggregator = aggregator;
            _regionsLibrary = regionsLibrary;
            // The subscription lasts for the model's whole life. Dispose must be called to remove
            // it; otherwise the aggregator's event keeps this model reachable and keeps calling
            // it.
            _aggregator.onObjectUpdated += objectUpdated;
        }

        public void Dispose()
        {
            _aggregator.onObjectUpdated -= objectUpdated;
        }

        /// <summary>
        /// The id of the region that opens the mission; null for a mission no region opens (the global map).
        /// </summary>
        public string toRegionId(string regionMissionId)
        {
            string regionId;
            // The first template, in find's order, whose opensMission equals the id supplies the
            // region id through the out parameter.
            _regionsLibrary.find(template => template.opensMission == regionMissionId, out regionId);
            return regionId;
        }

        public void init(string regionMissionId)
        {
            _regionMissionId = regionMissionId;
            // Reloads the parameters from storage, discarding any local parameters that were not
            // yet pushed.
            _parameters = _gameModel.remoteLoad<MissionExtra>(MissionKeyPrefix + regionMissionId);
        }

        public MapObject getObject(string objectName)
        {
            return _aggregator.getObject(objectName, _regionMissionId);
        }

        public void savePlayerCurrentMission()
        {
            // Stores the region mission id as the player's current mission under the game model's
            // shared key.
            _gameModel.remoteSave(GameModel.CurrentMissionKey, _regionMissionId);
        }

        public void saveCurrentMissionParametersLocal(MissionExtra parameters)
        {
            // Replaces only the in-memory copy; nothing reaches storage until
            // pushSavedMissionParameters is called.
            _parameters = parameters;
        }

        public void pushSavedMissionParameters()
        {
            // Skipped before init, and also when nothing was loaded or set.
            if (_parameters == null || _regionMissionId == null)
            {
                return;
            }

            _log.LogFormat(LogTag, "push parameters of '{0}'", _regionMissionId);
            // The cast makes the call bind to the remoteSave overload that takes an object.
            _gameModel.remoteSave(MissionKeyPrefix + _regionMissionId, (object)_parameters);
        }

        public MissionExtra getPlayerState()
        {
            return _parameters;
        }

        public PoolObjectData getPoolData(string objectName)
        {
            PoolObjectData data;
            // An unknown name returns null instead of throwing.
            _poolData.TryGetValue(objectName, out data);
            return data;
        }

        public void saveObjectData(string objectName, PoolObjectData data)
        {
            _poolData[objectName] = data;
        }

        private void objectUpdated(string objectName)
        {
            if (onObjectUpdated != null)
            {
                onObjectUpdated(objectName);
            }
        }
    }
}
