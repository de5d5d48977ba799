/*
 * Display data for one league ribbon: index, image name, active state, colour, and division and
 * clan counts.
 */
namespace Data.GameObjects.League
{
  public class LeagueRibbonInfo
  {
    public string id;
    public int ind;
    public string imgName;
    public bool isActive;
    public int divisionCount;
    public int clansInDivision;
    public int clansInMaxLeague;
    public string color;
  }
}
