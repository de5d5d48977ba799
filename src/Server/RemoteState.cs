/*
 * Keeps a TCP connection to a remote host and port: after connecting it sends an auth command with
 * the device id and then a ping every 3000 ms. Each received packet is decoded as UTF-8 JSON and
 * routed by its cmd field through a ServerMessageRouter to handler methods. When the link closes
 * or fails it retries after 3000 ms until shutdown. Subclasses answer requests through put,
 * makeReply and makeErrorReply.
 */
using Core;
using Platform;
using System;
using System.Collections.Generic;
using System.Text;
using Common;

namespace Server
{
	public class RemoteState : IRemoteState
	{
		const string LogTag = "RemoteState";
		const int DefaultPort = 8081;

		INetworkClient _client = null;
		IScheduler _scheduler;
		ITimer _timer;
		IPlatformStuff _platform;
		IJsonToDictionary _jsonParser;
		protected ILog _log;

		string _host;
		int _port;
		ITimerTask _pingTimer;

		ServerMessageRouter<ServerMessageHandler> _messageRouter = null;

		private bool active = true;

		const int reconnectTimeoutMs = 3000;

		public RemoteState(ITimer timer, IScheduler scheduler, IHomeThreadHelper homeThread,
						   IPlatformStuff platformStuff, ILog log, IJsonToDictionary jsonParser)
		{
			_timer = timer;
			_scheduler = scheduler;
			_platform = platformStuff;
			_log = log;
			_jsonParser = jsonParser;

			_messageRouter = new ServerMessageRouter<ServerMessageHandler>(log, this, LogTag, true);

			_client = new TcpClientZE(homeThread);
			_client.onClosed += onClientClosedHandler;
			_client.onConnected += onClientConnectedHandler;
			_client.onConnectionError += onClientConnectionErrorHandler;
			_client.onReceived += onClientReceivedHandler;
		}

		public void shutdown()
		{
			// Cleared before closing so the resulting close or error handler does not schedule a
			// reconnect.
			active = false;
			_messageRouter.shutdown();
			_client.onClosed -= onClientClosedHandler;
			_client.onConnected -= onClientConnectedHandler;
			_client.onConnectionError -= onClientConnectionErrorHandler;
			_client.onReceived -= onClientReceivedHandler;
			_client.closeSync();
		}

		/// <summary>
		/// Splits at the first colon: "host:9000" gives port 9000, "host" alone gives DefaultPort
		/// 8081, and "host:abc" gives 0, since TryParse writes 0 on failure.
		/// </summary>
		public void connect(string hostWithPort)
		{
			var parts = hostWithPort.Split(new char[] {':'}, 2);
			var host = parts[0];
			var port = DefaultPort;

			if (parts.Length == 2)
			{
				int.TryParse(parts[1], out port);
			}

			connect(host, port);
		}

		public void connect(string host, int port)
		{
			_host = host;
			_port = port;
			_log.LogFormat(LogTag, "Connecting to {0}:{1}", host, port);

			_client.connect(_host, _port);
		}

		void onClientConnectedHandler(INetworkClient client)
		{
			_log.Log(LogTag, "Connected.");

			// The same interval also paces the keepalive: a repeating timer pings until the link
			// closes and suspends it.
			_pingTimer = _timer.create(reconnectTimeoutMs, true, (x) => { sendPing(); });

			sendAuth(_platform.getDeviceId());
		}

		void onClientClosedHandler(INetworkClient client)
		{
			if (_pingTimer != null)
			{
				_pingTimer.suspend();
				_pingTimer = null;
			}

			if (active)
			{
				_log.Log(LogTag, "Connection closed!");
				reconnect();
			}
		}

		void onClientConnectionErrorHandler(INetworkClient client, string error)
		{
			if (active)
			{
				_log.Log(LogTag, "Connection error!");
				reconnect();
			}
		}

		void onClientReceivedHandler(INetworkClient client, byte[] bytes)
		{
			var json = Encoding.UTF8.GetString(bytes);
			var request = _jsonParser.parse(json);
			if (request == null)
			{
				_log.LogError(LogTag, "Can't parse incomming data!");
				return;
			}

			// Packets without cmd are dropped without a reply.
			if (!request.ContainsKey("cmd"))
				return;

			var command = (string)request["cmd"];
			_messageRouter.routeMessage(command, request);
		}

		void reconnect()
		{
			// Checks isConnected when the delay ends so a connection made meanwhile is not opened
			// again.
			_scheduler.schedule(reconnectTimeoutMs, (x) =>
			{
				if (!_client.isConnected)
				{
					_log.Log(LogTag, "Reconnecting...");
					_client.connect(_host, _port);
				}
			});
		}

		protected void put(Dictionary<string, object> data)
		{
			put(_jsonParser.serialize(data));
		}

		protected void put(string data)
		{
			_client.send(Encoding.UTF8.GetBytes(data));
		}

		public void monitor(string userId, string path)
		{
			put(new Dictionary<string, object> { {"cmd", "monitor"}, {"userId", userId}, {"path", path} });
		}

		void sendPing()
		{
			var request = new Dictionary<string, object>
			{
				{"cmd", "ping"}
			};

			put(request);
		}

		void sendAuth(string id)
		{
			var request = new Dictionary<string, object>
			{
				{"cmd", "auth"},
				{"deviceId", id}
			};

			put(request);
		}

		/// <summary>
		/// Copies reply and adds cmd "re_" plus the request's cmd and to set to the request's from;
		/// the request must carry cmd and from, and reply must not already hold either key, or the
		/// lookup or Add throws. A getGameObjects request yields re_getGameObjects.
		/// </summary>
		protected Dictionary<string, object> makeReply(Dictionary<string, object> request, Dictionary<string, object> reply)
		{
			return new Dictionary<string, object>(reply)
			{
				{"cmd", "re_" + request["cmd"]},
				{"to", request["from"]}
			};
		}

		protected Dictionary<string, object> makeErrorReply(Dictionary<string, object> request, string errorMessage)
		{
			var reply = new Dictionary<string, object>
			{
				{"cmd", "error"},
				{"to", request["from"]},
				{"text", errorMessage}
			};

			return reply;
		}
	}
}
