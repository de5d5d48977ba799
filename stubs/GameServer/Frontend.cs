// Part of the server stand-in (stubs/GameServer): a plain stand-in for the game's servers.
// The game and chat front end over TCP: NUL-ended UTF-8 frames. "SYN QUE <id> <AUTH> <extra>" is
// answered by "ACK <key>", "RSY <key> <n>" by "RSY <last client frame>" and a resend, and each
// "<n>>PAS JSN {json}" by "<m>>{cmd_id, srv_time, events}"; "<n>>NOOP" needs no answer. "POON" is
// sent every 5 s so that the client never finds the line silent. push() sends events unasked
// (cmd_id 0) to the last signed-in session.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
	/// <summary>One signed-in client: outlives its TCP connection, so that RSY can resume it.</summary>
	public class Session
	{
		private const int HistorySize = 400;

		public readonly string key = Guid.NewGuid().ToString("N");
		public readonly string userId;
		public int lastClientFrame;
		private int _lastServerFrame;
		private readonly List<KeyValuePair<int, string>> _history = new List<KeyValuePair<int, string>>();
		private NetworkStream _stream;

		/// <param name="auth">The AUTH token of SYN QUE, as authToken gave it.</param>
		public Session(string auth)
		{
			userId = auth.Split(':')[0];
		}

		/// <summary>The lobby's AUTH token: the player's id, then the device's.</summary>
		public static string authToken(string userId, string deviceId)
		{
			return userId + ":" + deviceId;
		}

		/// <summary>Sends events unasked, as a push (cmd_id 0).</summary>
		public void push(JsonArray events)
		{
			send(new JsonObject {
				["cmd_id"] = 0, ["srv_time"] = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ["events"] = events
			});
		}

		public void attach(NetworkStream stream)
		{
			lock (this) _stream = stream;
		}

		/// <summary>Sends a numbered data frame and keeps it for a resend after RSY.</summary>
		public void send(JsonObject message)
		{
			lock (this)
			{
				var frame = string.Format("{0}>{1}", ++_lastServerFrame, message.ToJsonString());
				_history.Add(new KeyValuePair<int, string>(_lastServerFrame, frame));
				if (_history.Count > HistorySize)
					_history.RemoveAt(0);
				Frontend.write(_stream, frame);
			}
		}

		public void resendAfter(int frame)
		{
			lock (this)
			{
				foreach (var item in _history)
					if (item.Key > frame)
						Frontend.write(_stream, item.Value);
			}
		}
	}

	/// <summary>Answers the commands of one server type.</summary>
	public interface ICommands
	{
		void onSignedIn(Session session);
		JsonArray handle(Session session, string name, JsonObject message);
		/// <summary>Keeps what pushed events change, as the server that sent them holds it.</summary>
		void pushed(JsonArray events);
	}

	public class Frontend
	{
		private readonly int _port;
		private readonly ICommands _commands;
		private readonly ConcurrentDictionary<string, Session> _sessions = new ConcurrentDictionary<string, Session>();
		private Session _lastSession;

		public Frontend(int port, ICommands commands)
		{
			_port = port;
			_commands = commands;
		}

		public void start()
		{
			var listener = new TcpListener(IPAddress.Loopback, _port);
			listener.Start();
			new Thread(() => {
				while (true)
				{
					var client = listener.AcceptTcpClient();
					new Thread(() => serve(client)) { IsBackground = true }.Start();
				}
			}) { IsBackground = true }.Start();
		}

		/// <summary>Pushes the events to the last signed-in session; false when there is none.</summary>
		public bool push(JsonArray events)
		{
			_commands.pushed((JsonArray)events.DeepClone());
			var session = _lastSession;
			if (session == null)
				return false;
			session.push(events);
			return true;
		}

		public static void write(NetworkStream stream, string frame)
		{
			if (stream == null)
				return;
			var bytes = Encoding.UTF8.GetBytes(frame + "\0");
			try
			{
				lock (stream) stream.Write(bytes, 0, bytes.Length);
			}
			catch (Exception e)
			{
				// The connection the frame was for is gone; a session's frames wait for its resend after RSY.
				Console.WriteLine("write failed: {0}", e.Message);
			}
		}

		private void serve(TcpClient client)
		{
			var stream = client.GetStream();
			Session session = null;
			var poon = new Timer(_ => { if (session != null) write(stream, "POON"); }, null, 5000, 5000);
			var pending = new List<byte>();
			var buffer = new byte[16384];
			try
			{
				int count;
				while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
				{
					for (int i = 0; i < count; i++)
					{
						if (buffer[i] != 0)
						{
							pending.Add(buffer[i]);
							continue;
						}
						var frame = Encoding.UTF8.GetString(pending.ToArray());
						pending.Clear();
						if (frame.Length > 0)
							session = onFrame(stream, session, frame);
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("[{0}] connection lost: {1}", _port, e.Message);
			}
			poon.Dispose();
			client.Close();
		}

		private Session onFrame(NetworkStream stream, Session session, string frame)
		{
			if (!frame.Contains("NOOP"))
				Console.WriteLine("[{0}] IN: {1}", _port, frame);
			var words = frame.Split(' ');
			if (frame.StartsWith("SYN QUE "))
			{
				session = new Session(words.Length > 3 ? words[3] : string.Empty);
				session.attach(stream);
				_sessions[session.key] = session;
				_lastSession = session;
				write(stream, "ACK " + session.key);
				_commands.onSignedIn(session);
				return session;
			}
			if (words[0] == "RSY" && words.Length > 2)
			{
				if (!_sessions.TryGetValue(words[1], out session))
				{
					write(stream, "ERR unknown_session");
					return null;
				}
				session.attach(stream);
				write(stream, "RSY " + session.lastClientFrame);
				session.resendAfter(int.Parse(words[2]));
				return session;
			}

			int mark = frame.IndexOf('>');
			int number;
			if (session == null || mark < 1 || !int.TryParse(frame.Substring(0, mark), out number))
				return session;
			session.lastClientFrame = number;
			var body = frame.Substring(mark + 1);
			if (!body.StartsWith("PAS JSN "))
				return session;

			var message = JsonNode.Parse(body.Substring("PAS JSN ".Length)).AsObject();
			var name = (string)message["name"];
			var cmdId = message["cmd_id"] == null ? 0 : (int)message["cmd_id"].GetValue<long>();
			JsonObject reply;
			try
			{
				reply = new JsonObject {
					["cmd_id"] = cmdId,
					["srv_time"] = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
					["events"] = _commands.handle(session, name, message)
				};
			}
			catch (Exception e)
			{
				Console.WriteLine("[{0}] {1} failed: {2}", _port, name, e);
				reply = new JsonObject { ["name"] = "FAIL", ["type"] = "err", ["cmd_id"] = cmdId };
			}
			session.send(reply);
			return session;
		}
	}
}
