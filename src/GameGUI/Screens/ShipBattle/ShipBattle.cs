namespace GameGUI
{
    /// <summary>
    /// Screen of the clan war sea battle; the ship region presenter of its scene runs it.
    /// </summary>
    public class ShipBattle : GUIScreen
    {
    }
}
