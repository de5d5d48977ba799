/*
 * Chat kinds with explicit values: General is 0, Request is 1.
 */
namespace GameGUI.Windows.Chat
{
	public enum ChatType
	{
		General = 0,
		Request = 1
	}
}
