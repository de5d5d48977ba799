using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Core;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Tests
{
    /// <summary>
    /// The program started as the player starts it, for the tests of jobs: the server stand-in on free loopback
    /// ports (its objects stay reachable, to push events), the engine stand-in reset with the host's scene roots
    /// (SceneRoots), fresh services with their settings pointed at those ports, then the first scene. Nothing runs
    /// until the test calls runUntil or runFrames; Dispose quits and resets the engine. Use it in the
    /// "engine loop" collection, one at a time.
    /// </summary>
    public sealed class GameStart : IDisposable
    {
        public const float FrameSeconds = 1f / 30f;

        public readonly GameServer.DataStore data;
        public readonly GameServer.Frontend game, chat;
        public readonly GameServer.Lobby lobby;

        public GameStart()
        {
            int lobbyPort = freePort(), gamePort = freePort(), chatPort = freePort();
            data = new GameServer.DataStore(Path.Combine(AppContext.BaseDirectory, "data"));
            game = new GameServer.Frontend(gamePort, new GameServer.GameCommands(data));
            chat = new GameServer.Frontend(chatPort, new GameServer.ChatCommands(data));
            lobby = new GameServer.Lobby(lobbyPort, gamePort, chatPort, data);
            game.start();
            chat.start();
            lobby.start();

            EngineLoop.Reset();
            EngineLoop.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(EngineLoop.PersistentDataPath);
            SceneManager.Roots = SceneRoots.table;
            TheGame.ioc = TheGame.produceIoC();
            var configuration = TheGame.ioc.getClass<ISettings>().serverConfigurations.configurations["local"];
            string url = "http://127.0.0.1:" + lobbyPort + "/";
            configuration.lobbyServer = configuration.fileServer = url;
            configuration.resourceRevisions = url + "files.txt";
            configuration.resourceChecksums = url + "checksums.txt";
            SceneManager.LoadScene("ApplicationRunner");
        }

        /// <summary>
        /// Runs frames (with the servers answering in real time) until the condition holds; false after the timeout.
        /// </summary>
        public bool runUntil(Func<bool> condition, float timeoutSeconds = 60)
        {
            var until = DateTime.Now.AddSeconds(timeoutSeconds);
            while (!condition())
            {
                if (DateTime.Now > until) return false;
                frame();
            }
            return true;
        }

        /// <summary>
        /// Runs frames for the given seconds of real time.
        /// </summary>
        public void runFrames(float seconds)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < until) frame();
        }

        /// <summary>
        /// A touch on the object (or the active object at path), as the host's click gives it; false when there is none.
        /// </summary>
        public bool click(string path)
        {
            return click(GameObject.Find(path));
        }

        public bool click(GameObject go)
        {
            if (go == null) return false;
            HostTouch.click(go, frame);
            return true;
        }

        public void Dispose()
        {
            Application.Quit();
            EngineLoop.Reset();
        }

        static void frame()
        {
            EngineLoop.RunFrame(FrameSeconds);
            Thread.Sleep(5);
        }

        static int freePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
