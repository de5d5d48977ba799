/*
 * Ties a match label to the two user ids it shows, so the presenter can find it by either one.
 */
namespace Game.ShipsBattle
{
  public class MatchShipRealtionLabel
  {
    public string userId1;
    public string userId2;
    public ShipBattleLabel label;

    public MatchShipRealtionLabel(string userId1, string userId2, ShipBattleLabel label)
    {
      this.userId1 = userId1;
      this.userId2 = userId2;
      this.label = label;
    }
  }
}
