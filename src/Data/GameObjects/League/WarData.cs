/*
 * A clan's current war: target id and name, end time, side and battle state.
 */
using Data.GameObjects.Clan;

namespace Data.GameObjects.League
{
  public class WarData
  {
    public string target;
    public string targetName;
    public long ended_at;

    public ClanWarSide side;
    public ClanWarBattleState status;
  }
}
