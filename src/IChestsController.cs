/*
 * Contract for refreshing a region's pooled chest objects, returning a boolean result.
 */
using Game.MapObjects.Data;
using Game.Mission;

public interface IChestsController
{
    bool updateChestsData(MapObjectPooled<MapObjectChest> objects, string regionId, MissionWrapper missionWrapper);
}
