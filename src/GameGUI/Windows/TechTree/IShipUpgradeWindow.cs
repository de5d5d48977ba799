namespace GameGUI.Windows.TechTree
{
    /// <summary>
    /// The ship upgrade window; its presenter reaches it by its class, so nothing is called through this.
    /// </summary>
    public interface IShipUpgradeWindow
    {
    }
}
