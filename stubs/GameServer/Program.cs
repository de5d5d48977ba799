// Part of the server stand-in (stubs/GameServer): a plain stand-in for the game's servers.
// Starts the lobby and data server (HTTP) and the game and chat servers (TCP) on 127.0.0.1.
using System;
using System.IO;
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
			new Frontend(gamePort, new GameCommands(data)).start();
			new Frontend(chatPort, new ChatCommands(data)).start();
			new Lobby(lobbyPort, gamePort, chatPort, data).start();

			Console.WriteLine("Server stand-in: lobby and data http://127.0.0.1:{0}/, game tcp 127.0.0.1:{1}, chat tcp 127.0.0.1:{2}",
				lobbyPort, gamePort, chatPort);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
