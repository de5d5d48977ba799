using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Core;
using GameGUI.ScreenManagement;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    [Collection("engine loop")]
    public class StartTests
    {
        static int freePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The program as the player starts it: first scene, runner, bootstrap, lobby, sign-in,
        /// dictionaries and game server on the server stand-in, then the region screen of the
        /// player's current mission.
        /// </summary>
        [Fact(Skip = "The start stops in GameController.reloadData: IBoosterScreenModel has no implementation, so the IoC holds null for it")]
        public void startReachesTheRegionScreenAfterGameStart()
        {
            int lobbyPort = freePort(), gamePort = freePort(), chatPort = freePort();
            var data = new GameServer.DataStore(Path.Combine(AppContext.BaseDirectory, "data"));
            new GameServer.Frontend(gamePort, new GameServer.GameCommands(data)).start();
            new GameServer.Frontend(chatPort, new GameServer.ChatCommands(data)).start();
            new GameServer.Lobby(lobbyPort, gamePort, chatPort, data).start();

            EngineLoop.Reset();
            EngineLoop.PersistentDataPath = Path.Combine(Path.GetTempPath(), "start-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(EngineLoop.PersistentDataPath);
            TheGame.ioc = TheGame.produceIoC();
            var configuration = TheGame.ioc.getClass<ISettings>().serverConfigurations.configurations["local"];
            string url = "http://127.0.0.1:" + lobbyPort + "/";
            configuration.lobbyServer = configuration.fileServer = url;
            configuration.resourceRevisions = url + "files.txt";
            configuration.resourceChecksums = url + "checksums.txt";
            bool gameStarted = false;
            TheGame.ioc.getClass<IEventDispatcher>().addEventListener("game_start_received", x => gameStarted = true);

            SceneManager.LoadScene("ApplicationRunner");
            var screenManager = TheGame.ioc.getClass<IScreenManager>();
            var until = DateTime.Now.AddSeconds(60);
            while (DateTime.Now < until && GameObject.Find("RegionScreen") == null)
            {
                EngineLoop.RunFrame(1f / 30f);
                Thread.Sleep(5);
            }

            try
            {
                Assert.True(gameStarted);
                Assert.Equal("sc_region_1", screenManager.currentScreen.name);
                Assert.NotNull(GameObject.Find("RegionScreen"));
                Assert.NotNull(GameObject.Find("region_1"));
            }
            finally
            {
                Application.Quit();
                EngineLoop.Reset();
            }
        }
    }
}
