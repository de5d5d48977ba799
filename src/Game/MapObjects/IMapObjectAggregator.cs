/*
 * Looks up map objects by name within a region mission and signals their updates by string.
 */
using System;
using Game.MapObjects.Data;

namespace Game.MapObjects
{
    public interface IMapObjectAggregator
    {
        event Action<string> onObjectUpdated;

        MapObject getObject(string objectName, string regionMissionId);
    }
}
