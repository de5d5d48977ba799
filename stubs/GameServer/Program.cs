// Part of the server stand-in (stubs/GameServer): a plain stand-in for the game's servers.
// Starts the lobby and data server (HTTP) and the game and chat servers (TCP) on 127.0.0.1.
// A line "push FILE" on its standard input sends the events of FILE ({"server": "game" or "chat",
// "events": [client events]}) to the signed-in player; FILE is looked up from the working folder,
// then from the stand-in's own folder (e.g. data/push/wealth.json); its times may be written "now+N"
// as in data/server.
using System;
using System.IO;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		/// <summary>
		/// Usage: GameServer [lobbyPort [gamePort [chatPort]]]; the defaults are 8085, 8086 and 8087.
		/// </summary>
		public static void Main(string[] args)
		{
			int port(int i, int fallback) => args.Length > i ? int.Parse(args[i]) : fallback;
			int lobbyPort = port(0, 8085), gamePort = port(1, 8086), chatPort = port(2, 8087);

			var data = new DataStore(Path.Combine(AppContext.BaseDirectory, "data"));
			var gameCommands = new GameCommands(data);
			var game = new Frontend(gamePort, gameCommands);
			var chatCommands = new ChatCommands(data);
			var chat = new Frontend(chatPort, chatCommands);
			gameCommands.toChat = events => chat.push(events);
			game.start();
			chat.start();
			new Lobby(lobbyPort, gamePort, chatPort, data).start();

			Console.WriteLine("Server stand-in: lobby and data http://127.0.0.1:{0}/, game tcp 127.0.0.1:{1}, chat tcp 127.0.0.1:{2}",
				lobbyPort, gamePort, chatPort);
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				if (line.StartsWith("push "))
					push(line.Substring("push ".Length).Trim(), game, chat);
			}
			Thread.Sleep(Timeout.Infinite);
		}

		public static bool push(string file, Frontend game, Frontend chat)
		{
			var path = File.Exists(file) ? file : Path.Combine(AppContext.BaseDirectory, file);
			try
			{
				var push = DataStore.read(path);
				var target = (string)push["server"] == "chat" ? chat : game;
				var events = (JsonArray)push["events"].DeepClone();
				bool pushed = target.push(events);
				Console.WriteLine(pushed ? "pushed {0}" : "push {0}: no one signed in", file);
				return pushed;
			}
			catch (Exception e)
			{
				Console.WriteLine("push {0} failed: {1}", file, e.Message);
				return false;
			}
		}
	}
}
