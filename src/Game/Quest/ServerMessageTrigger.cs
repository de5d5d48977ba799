/*
 * Ends when the server sends a message whose command equals the configured message name. Execute
 * runs the base trigger setup and subscribes to the server's onData. shutdownActions unsubscribes
 * before the base shutdown.
 */
using System.Collections.Generic;
using Core;
using Server;

namespace Game.Quest
{
	[Action("server_message_received")]
	public class ServerMessageTrigger : BaseTrigger
	{
		private IServer _server;

		public ServerMessageTrigger(ILog log, IEventDispatcher eventDispatcher, IServer server) : base(log, eventDispatcher)
		{
			_server = server;
		}

		private ServerMessageTriggerData data
		{
			get
			{
				// A direct cast, so _actionData must be a ServerMessageTriggerData once Execute
				// has run.
				return (ServerMessageTriggerData)_actionData;
			}
		}

		public override void Execute(object actionData)
		{
			base.Execute(actionData);

			_server.onData += checkMessageName;
		}

		protected override void shutdownActions()
		{
			_server.onData -= checkMessageName;

			base.shutdownActions();
		}

		private void checkMessageName(string command, Dictionary<string, object> serverMessage)
		{
			// An exact command match. The payload is not inspected, and null is passed on as the
			// event data.
			if (command == data.messageName)
			{
				eventExecuted(null);
			}
		}
	}
}
