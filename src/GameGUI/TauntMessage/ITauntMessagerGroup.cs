/*
 * A set of TauntMessenger objects with add, remove, and update by source.
 */
namespace GameGUI.TauntMessage
{
	public interface ITauntMessagerGroup
	{
		void add(TauntMessenger messenger);
		void remove(TauntMessenger messenger);
		void update(MessageSource type);
	}
}
