/*
 * Declares the taunt message model: settable templates per category, per-source timeouts, the next
 * message with an out show delay, and setters for building and defenders messages.
 */
using System;
using System.Collections.Generic;
using Game;
namespace GameGUI.TauntMessage
{
	public interface ITauntMessageModel : IServerModel, IDisposable
	{
		int showTime { get; }
		string currentDefendersMessage { get; }
		event Action<MessageSource> onMessagesUpdated;
		List<TauntMessageTemplate> getSettableMessages(Category category);
		int typeTimeout(MessageSource type);
		TauntMessageData nextMessage(MessageSource type, string sourceId, out int showDelay);
		void setBuildingMessage(string type, string messageId);
		void setDefendersMessage(string messageId);
	}
}
