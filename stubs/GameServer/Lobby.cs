// Part of the server stand-in (stubs/GameServer): a plain stand-in for the game's servers.
// The lobby and data server over HTTP: server config, settings, sign-in, backend addresses,
// the revision list, dict.zip, single dictionary files and empty bundles. The sign-in's answer
// comes from data/server/lobby.json, read at each sign-in: the user id, a ban, or an error code
// (101 is maintenance). It also receives the client's stat events (/stat/...) and error logs
// (/flogs/...), as the local server configuration's statUrl and flogsUrl name them, and logs
// each one's body.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

namespace GameServer
{
	public class Lobby
	{
		private readonly int _gamePort;
		private readonly int _chatPort;
		private readonly string _base;
		private readonly DataStore _data;
		private readonly HttpListener _listener = new HttpListener();
		/// <summary>The stat events and error logs received, as logged.</summary>
		public readonly ConcurrentQueue<string> received = new ConcurrentQueue<string>();

		public Lobby(int port, int gamePort, int chatPort, DataStore data)
		{
			_gamePort = gamePort;
			_chatPort = chatPort;
			_data = data;
			_base = string.Format("http://127.0.0.1:{0}/", port);
			_listener.Prefixes.Add(_base);
		}

		public void start()
		{
			_listener.Start();
			new Thread(() => {
				while (true)
				{
					var context = _listener.GetContext();
					ThreadPool.QueueUserWorkItem(_ => serve(context));
				}
			}) { IsBackground = true }.Start();
		}

		private void serve(HttpListenerContext context)
		{
			var request = context.Request;
			int status = 200;
			byte[] body;
			try
			{
				body = answer(request, ref status);
			}
			catch (Exception e)
			{
				Console.WriteLine("lobby: {0} failed: {1}", request.Url, e);
				status = 500;
				body = DataStore.utf8("{\"code\":500}");
			}
			Console.WriteLine("lobby: {0} {1} -> {2}", request.HttpMethod, request.Url.PathAndQuery, status);
			try
			{
				context.Response.StatusCode = status;
				context.Response.ContentLength64 = body.Length;
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
			catch (Exception e)
			{
				// A client that gave up on its request (the stand-in stopped a while) is gone: its reply is lost, the lobby goes on.
				Console.WriteLine("lobby: reply to {0} failed: {1}", request.Url.PathAndQuery, e.Message);
			}
		}

		private byte[] answer(HttpListenerRequest request, ref int status)
		{
			// Double slashes (the client appends "/" to a URL that already ends with one) are ignored.
			var parts = request.Url.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries);
			var path = "/" + string.Join("/", parts);
			var head = parts.Length > 0 ? parts[0] : string.Empty;
			var id = parts.Length > 1 ? parts[parts.Length - 1] : string.Empty;

			if (head == "config" && parts.Length == 2)
				return json(new JsonObject { ["config"] = _base + "server-config/" + id });
			if (head == "server-config" && parts.Length == 2)
				return json(new JsonObject {
					["type"] = id,
					["connections"] = new JsonObject { ["game"] = _base + "game" }
				});
			if (head == "settings" && parts.Length == 2)
				return json(new JsonObject());
			if (head == "stat" || head == "flogs")
			{
				string body;
				using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
					body = reader.ReadToEnd();
				var line = head + ": " + (head == "flogs" ? HttpUtility.UrlDecode(body) : body);
				received.Enqueue(line);
				Console.WriteLine(line);
				return json(new JsonObject());
			}
			if (path == "/social/application")
				return json(socialApplication(request, ref status));
			if (path.StartsWith("/mcore/server/backend/"))
			{
				var chat = id.Equals("Chat", StringComparison.OrdinalIgnoreCase) || id == "clash";
				return json(new JsonObject {
					["id"] = (chat ? "chat-" : "game-") + "1",
					["host"] = "127.0.0.1",
					["port"] = new JsonArray(chat ? _chatPort : _gamePort)
				});
			}
			if (path.EndsWith("/files.txt"))
				return DataStore.utf8(_data.fileList);
			if (path.EndsWith("/checksums.txt"))
				return DataStore.utf8(_data.checksums);
			if (path.EndsWith("/dict.zip"))
				return _data.dictZip;
			if (path.StartsWith("/s/bundles/"))
				return new byte[0];
			byte[] file;
			if (_data.files.TryGetValue(path, out file))
				return file;
			status = 404;
			return DataStore.utf8("{\"code\":404}");
		}

		/// <summary>
		/// Signs in anyone: the device id (md_id) is taken as is, and the player of lobby.json is
		/// given to it; the AUTH token carries that player's id to the game and chat servers. A
		/// non-zero error_code answers {"code"} instead; a ban (is_permanent, or duration in seconds
		/// from now, and reason) is given as ban.expired_at/is_permanent/reason.
		/// </summary>
		private JsonObject socialApplication(HttpListenerRequest request, ref int status)
		{
			string form;
			using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
				form = reader.ReadToEnd();
			var fields = HttpUtility.ParseQueryString(form);
			var now = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			var lobby = DataStore.read(_data.lobbyFile);
			var code = (int?)lobby["error_code"] ?? 0;
			if (code != 0)
			{
				status = 503;
				return new JsonObject { ["code"] = code };
			}
			var ban = lobby["ban"] as JsonObject;
			var userId = (int)lobby["user_id"];
			return new JsonObject {
				["ban"] = ban == null ? null : new JsonObject {
					["expired_at"] = now + ((int?)ban["duration"] ?? 0),
					["is_permanent"] = (int?)ban["is_permanent"] ?? 0,
					["reason"] = (string)ban["reason"]
				},
				["social"] = new JsonObject {
					["AUTH"] = Session.authToken(userId.ToString(), fields["md_id"] ?? "device"),
					["user"] = new JsonObject {
						["id"] = userId,
						["bundle_part"] = "",
						["partner"] = fields["partner"] ?? "unknown"
					},
					["device"] = new JsonObject { ["regdate"] = now }
				},
				["user"] = new JsonObject { ["data_rewrite"] = 0, ["country"] = "WW" },
				["gmt_offset_server"] = 0,
				["gmt_offset_client"] = 0,
				["session_number"] = 1,
				["now"] = now,
				["paid_type"] = 0,
				["subscription_available"] = 0
			};
		}

		private static byte[] json(JsonNode node)
		{
			return DataStore.utf8(node.ToJsonString());
		}
	}
}
