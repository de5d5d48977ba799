/*
 * Button sets a battle end window can show, passed to setButtons.
 */
namespace GameGUI.Windows
{
	public enum BattleEndMode
	{
		Continue,
		Retry,
		NextBattle,
		Claim
	}
}
