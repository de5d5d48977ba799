/*
 * Marks a method as the handler for a named server message; one method may carry several names.
 */
using System;

namespace Server
{
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public class ServerMessageHandler : Attribute
	{
		public ServerMessageHandler(string messageName)
		{
			this.messageName = messageName;
		}

		public string messageName { get; private set; }
	}
}
