/// <summary>
/// Reuses the base boss view behaviour unchanged under a separate component type.
/// </summary>
public class BossViewWindow : GameGUI.Windows.BossView {
}
