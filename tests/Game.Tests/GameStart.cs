using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;
using Xunit;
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
        public readonly GameServer.ChatCommands chatCommands;
        public readonly GameServer.Lobby lobby;

        /// <summary>
        /// firstScene names another scene to start from, as the editor plays the open scene; persistentDataPath keeps the
        /// data of an earlier start (its dictionaries and local saves) for it.
        /// </summary>
        public GameStart(string firstScene = "ApplicationRunner", string persistentDataPath = null)
        {
            int lobbyPort = freePort(), gamePort = freePort(), chatPort = freePort();
            data = new GameServer.DataStore(Path.Combine(AppContext.BaseDirectory, "data"));
            var gameCommands = new GameServer.GameCommands(data);
            game = new GameServer.Frontend(gamePort, gameCommands);
            chatCommands = new GameServer.ChatCommands(data);
            chat = new GameServer.Frontend(chatPort, chatCommands);
            gameCommands.toChat = events => chat.push(events);
            lobby = new GameServer.Lobby(lobbyPort, gamePort, chatPort, data);
            game.start();
            chat.start();
            lobby.start();

            EngineLoop.Reset();
            EngineLoop.PersistentDataPath = persistentDataPath ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(EngineLoop.PersistentDataPath);
            SceneManager.Roots = SceneRoots.table;
            TheGame.ioc = TheGame.produceIoC();
            // A start is a new program: the stat helper's static injections (the stat sender, the application) resolve anew.
            foreach (var field in typeof(Game.Stat.InitStatHelper).GetFields(BindingFlags.NonPublic | BindingFlags.Static)
                .Where(x => x.FieldType.IsGenericType && x.FieldType.GetGenericTypeDefinition() == typeof(LazyInjection<>)))
                field.SetValue(null, Activator.CreateInstance(field.FieldType));
            var configuration = TheGame.ioc.getClass<ISettings>().serverConfigurations.configurations["local"];
            string url = "http://127.0.0.1:" + lobbyPort + "/";
            configuration.lobbyServer = configuration.fileServer = url;
            configuration.resourceRevisions = url + "files.txt";
            configuration.resourceChecksums = url + "checksums.txt";
            configuration.statUrl = url + "stat/event";
            configuration.flogsUrl = url + "flogs/addlog";
            SceneManager.LoadScene(firstScene);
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
        /// Runs a battle's frames until its end window shows, 60 s at most, touch called before each; false when it did not
        /// show. The frames run without runUntil's pause for the servers, which the battle asks nothing until its end.
        /// </summary>
        public bool runBattle(Action touch)
        {
            var until = DateTime.Now.AddSeconds(60);
            while (GameObject.Find("GlobalCanvas/BattleEndWindow") == null && DateTime.Now < until)
            {
                touch?.Invoke();
                EngineLoop.RunFrame(FrameSeconds);
            }
            return GameObject.Find("GlobalCanvas/BattleEndWindow") != null;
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
            EngineLoop.Touch(go, frame);
            return true;
        }

        /// <summary>Text typed on the keyboard that a touch on the input field at path opened, then its done key.</summary>
        public bool type(string path, string text)
        {
            return EngineLoop.Type(GameObject.Find(path), text, frame);
        }

        /// <summary>
        /// Sends the events of a push file (e.g. data/push/quest_node.json) to the signed-in player, as the stand-in's
        /// push command does; false when no one is signed in.
        /// </summary>
        public bool push(string file)
        {
            return GameServer.Program.push(file, game, chat);
        }

        /// <summary>
        /// A touch on the button that closes a window the region shows on entry, as the user closes it: a direct message
        /// is claimed, then confirmed; an offer is closed. False when none shows.
        /// </summary>
        public bool closeEntryPopup()
        {
            return new[] { "DirectMessageWindow/claimButton", "DirectMessageWindow/okButton", "OfferWindow/_closeButton" }.Any(x => click("GlobalCanvas/" + x));
        }

        /// <summary>
        /// A touch on a region's label, then on the region info window's enter once the camera has flown to the label and
        /// the window takes touches.
        /// </summary>
        public void enterRegion(string label)
        {
            Assert.True(click("SceneObjectLabels/" + label));
            var effects = TheGame.ioc.getClass<IGameEffects>();
            Assert.True(runUntil(() => GameObject.Find("GlobalCanvas/RegionInfoWindow/_enterButton") != null && !effects.inputBlocked, 10));
            runFrames(1);
            Assert.True(click("GlobalCanvas/RegionInfoWindow/_enterButton"));
        }

        /// <summary>
        /// The popup that push adds to the notification queue; earlier popups may still be shown, or leave meanwhile.
        /// </summary>
        public GameObject popupAfter(Action push, float timeoutSeconds = 10)
        {
            var queue = GameObject.Find("GlobalCanvas/notificationQueue").transform;
            var shown = queue.Cast<Transform>().ToList();
            push();
            Transform added = null;
            Assert.True(runUntil(() => (added = queue.Cast<Transform>().FirstOrDefault(popup => !shown.Contains(popup))) != null, timeoutSeconds));
            return added.gameObject;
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

        /// <summary>A loopback port that no one listens on now.</summary>
        internal static int freePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>
    /// The program started once up to the region screen of sc_region_1 with its top bar, for a test class of jobs
    /// (an xunit class fixture); answers holds the names of the server's answers since then.
    /// </summary>
    public sealed class RegionStart : IDisposable
    {
        public readonly GameStart start = new GameStart();
        public readonly List<string> answers = new List<string>();

        public RegionStart()
        {
            string loaded = null;
            TheGame.ioc.getClass<IEventDispatcher>().addEventListener("mission_loaded", x => loaded = (string)x);
            Xunit.Assert.True(start.runUntil(() => loaded != null));
            TheGame.ioc.getClass<Server.IServer>().onData += (name, _) => answers.Add(name);
            Xunit.Assert.True(start.runUntil(() => topBar("_nickName") != null));
            start.runFrames(1);
        }

        /// <summary>The text the top bar's part shows, as the host's tree reads it (null while hidden).</summary>
        public static string topBar(string part)
        {
            return GameObject.Find("GlobalCanvas/statsPanel/" + part)?.GetComponent<UnityEngine.UI.Text>().text;
        }

        public void Dispose()
        {
            start.Dispose();
        }
    }
}
