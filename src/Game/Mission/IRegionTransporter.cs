/*
 * Declares moves to a boss in a region, or to a PvP building.
 */
namespace Game.Mission
{
    public interface IRegionTransporter
    {
        bool transportToBoss(string bossId, string region);
        bool transportToPvpBuilding(string buildingType);
    }
}
