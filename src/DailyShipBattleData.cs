/// <summary>
/// What a daily ship on the map saves: where it stands (yaw in w) and where it sails to.
/// </summary>
public class DailyShipBattleData : PoolObjectData
{
    public Data.Position4D position;
    public Data.Position3D lastDestination;
}
