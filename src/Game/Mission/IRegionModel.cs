using System;
using Game.MapObjects.Data;

namespace Game.Mission
{
    /// <summary>
    /// The objects of one open region and the player's saved state in it.
    /// </summary>
    public interface IRegionModel
    {
        event Action<string> onObjectUpdated;

        string toRegionId(string regionMissionId);
        void init(string regionMissionId);
        MapObject getObject(string objectName);
        void savePlayerCurrentMission();
        void saveCurrentMissionParametersLocal(MissionExtra parameters);
        void pushSavedMissionParameters();
        MissionExtra getPlayerState();
        PoolObjectData getPoolData(string objectName);
        void saveObjectData(string objectName, PoolObjectData data);
    }
}
