/*
 * Holds a single expiry time for a cooldown, as a long.
 */
namespace Data.GameObjects.League
{
  public class CooldownData
  {
    public long expired_at;
  }
}
