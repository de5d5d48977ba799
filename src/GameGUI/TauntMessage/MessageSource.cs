/*
 * Sources a taunt message can come from: building, tournament, PvP ship.
 */
namespace GameGUI.TauntMessage
{
	public enum MessageSource
	{
		Building,
		Tournament,
		PvPShip
	}
}
