/*
 * Dispatches server messages, given as dictionaries, to methods of one target object chosen by
 * message name. The constructor scans the object's instance methods once for attributes of type T
 * and fills a name-to-method table. routeMessage looks the name up, falls back to a handler
 * registered as "default", and invokes the method on the target with the message as its only
 * argument. Handlers can also be added or removed by name at runtime, and shutdown drops the
 * table.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Server 
{
	public class ServerMessageRouter<T> where T : ServerMessageHandler
	{
		private const string LogTag = "ServerMessageRouter";

		private object _routableObject;
		private Dictionary<string, MethodInfo> _routeTable = new Dictionary<string, MethodInfo>();

		private ILog _log;
		private string _logTag;
		private bool _showWarnings;

		public ServerMessageRouter(ILog log, object routableObject, string logTag = "", bool showWarnings = false)
		{
			_log = log;
			_logTag = logTag;
			_routableObject = routableObject;
			_showWarnings = showWarnings;

			register(routableObject);
		}

		public IEnumerable<string> registeredRouts
		{
			get { return _routeTable.Keys; }
		}

		public void shutdown()
		{
			_log.Log(LogTag, _logTag, "Shutdown.");
			// After this the table is null, so the router must not be registered into or routed
			// through again.
			_routeTable = null;
		}

		#region Private methods

		/// <summary>
		/// Each attribute contributes one key: its messageName, or the method name when that is
		/// null. On the first duplicate key the error is logged and registration stops, so methods
		/// not yet scanned are left out.
		/// </summary>
		private void register(object extension)
		{
			// Collect all the methods in the extension that have API attribute
			var methods = extension.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			foreach (var method in methods)
			{
				// Get all custom attributes of type T
				var attributes = method.GetCustomAttributes(typeof(T), true);
				if (attributes.Length == 0) continue;

				foreach (var obj in attributes)
				{
					var attr = obj as ServerMessageHandler;
					var methodName = attr.messageName ?? method.Name;
					if (_routeTable.ContainsKey(methodName))
					{
						_log.LogError(LogTag, _logTag, string.Format("Can't add method '{0}' for message name '{1}'! Route table already have the method with the same name!", method.Name, methodName));
						return;
					}

					_routeTable.Add(methodName, method);
				}
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Only handler.Method is stored and later invoked on the routable object, so the
		/// delegate's own target is not used; a name already in the table makes Dictionary.Add
		/// throw.
		/// </summary>
		public void registerMethod(string methodName, System.Action<Dictionary<string, object>> handler)
		{
			_routeTable.Add(methodName, handler.Method);
		}

		public void unregisterMethod(string methodName)
		{
			_routeTable.Remove(methodName);
		}

		public void routeMessage(Dictionary<string, object> message)
		{
			if (!message.ContainsKey("name"))
			{
				_log.LogError(LogTag, _logTag, "Message doesn't have a name!");
				return;
			}

			var messageName = (string)message["name"];
			routeMessage(messageName, message);
		}

		/// <summary>
		/// Example: for "shop" with no "shop" entry, the "default" handler receives the message;
		/// with neither, the message is dropped and logged only when warnings are enabled.
		/// </summary>
		public void routeMessage(string messageName, Dictionary<string, object> message)
		{
			var requestedName = messageName;
			if (!_routeTable.ContainsKey(messageName))
			{
				messageName = "default";
				if (!_routeTable.ContainsKey(messageName))
				{
					if (_showWarnings) _log.LogError(LogTag, _logTag, string.Format("Can't find the handler for the message '{0}'!", requestedName));
					return;
				}
			}

			var handler =_routeTable[messageName];
			handler.Invoke(_routableObject, new object[] { message });
		}

		#endregion
	}
}
