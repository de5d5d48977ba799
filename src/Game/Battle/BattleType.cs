/*
 * Battle categories; All comes first, so it is the zero default.
 */
namespace Game.Battle
{
    public enum BattleType
    {
        All,
        Tutorial,
        MainEncounter,
        SideEncounter,
        Ship,
        PvPShip,
        Tournament,
        PVPBuilding,
        Weekly,
        Boss,
        ClanWar
    }
}
