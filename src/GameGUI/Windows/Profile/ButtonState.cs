/*
 * Profile button states valued 0 to 3: Invisible, Avalible, Unavalible and Blocked.
 */
namespace GameGUI.Windows.Profile
{
	public enum ButtonState
	{
		Invisible,
		Avalible,
		Unavalible,
		Blocked
	}
}
