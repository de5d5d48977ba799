/*
 * Drives a full client session against a local lobby on HttpListener and a game socket on
 * TcpListener. The server first asks the lobby which game to join, then opens a TCP connection. It
 * sends a SYN line with the game id, its auth key and base64 JSON holding main and mobile set to
 * 1, and counts as connected once it reads an ACK with a key. Messages are numbered by cmd_id, and
 * each reply reaches the callback with its own cmd_id whatever order replies arrive in; a dropped
 * connection brings a reconnect with RSY and that key.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Core;
using Data.Server;
using Platform;
using Server;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Replies matched by cmd_id through PiratesServer, which owns its XConnection.
    /// </summary>
    public partial class ServerTests
    {
        [Fact]
        public void piratesServerMatchesRepliesByCmdId()
        {
            // Port 0 lets the system choose a free port, read back from LocalEndpoint for the
            // lobby's reply.
            var game = new TcpListener(IPAddress.Loopback, 0);
            game.Start();
            var lobby = new HttpListener();
            var lobbyUrl = string.Format("http://127.0.0.1:{0}/", GameStart.freePort());
            lobby.Prefixes.Add(lobbyUrl);
            lobby.Start();
            string backendPath = null;
            // The lobby answers a single request: it records the path asked for and sends the game
            // id, host and the game listener's port; the doubled braces are literal ones, leaving
            // only {0} to fill.
            lobby.BeginGetContext(result => {
                var context = lobby.EndGetContext(result);
                backendPath = context.Request.Url.PathAndQuery;
                var body = Encoding.UTF8.GetBytes(string.Format("{{\"id\":\"game-1\",\"host\":\"127.0.0.1\",\"port\":[{0}]}}", ((IPEndPoint)game.LocalEndpoint).Port));
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }, null);
            var home = homeThread();
            var platform = new PlatformStuff();
            var log = new Platform.Log.UnityLog();
            var json = new JsonToDictionary();
            var settings = new Settings(null, null, null);
            // HttpListener prefixes must end with a slash, while lobbyServer is given without one;
            // the request path asserted below starts with its own slash.
            settings.serverConfiguration = new Data.Settings.PiratesServerSettings.Configuration { lobbyServer = lobbyUrl.TrimEnd('/') };
            var server = new PiratesServer(new EventDispatcher(home, log), settings, new Server.Auxiliary.AsyncHttpClient(home), log,
                new GameTimer(platform), new GameScheduler(platform), json, new Clients { home = home },
                new UserIdentification(null, platform, null), new Data.IonicArchiver(), home, new PiratesServerTime(), ServerType.Game, true);
            bool connected = false;
            var events = new List<string>();
            server.onData += (name, data) => events.Add(name);
            server.init("auth-1");

            server.connect(() => connected = true);
            runUntil(() => game.Pending());
            var socket = game.AcceptSocket();
            var peer = new Peer(socket);
            var syn = peer.read().Split(' ');
            Assert.Equal("/mcore/server/backend/Game?uid=" + platform.getDeviceId(), backendPath);
            Assert.Equal(new[] { "SYN", "QUE", "game-1", "auth-1" }, new[] { syn[0], syn[1], syn[2], syn[3] });
            var extra = json.parse(Encoding.UTF8.GetString(Convert.FromBase64String(syn[4])));
            Assert.Equal(1, extra["main"]);
            Assert.Equal(1, extra["mobile"]);
            peer.write("ACK key-1");
            runUntil(() => connected);

            ServerAnswer first = null, second = null;
            server.sendMessage(new SMBase("hero_upgrade"), x => first = x);
            server.sendMessage(new SMBase("hero_fuse"), x => second = x);
            Assert.Equal("1>PAS JSN {\"name\":\"hero_upgrade\",\"cmd_id\":1}", peer.read());
            Assert.Equal("2>PAS JSN {\"name\":\"hero_fuse\",\"cmd_id\":2}", peer.read());
            // The replies come back in reverse order, the first as a D-marked zlibBase64 payload,
            // yet each callback still gets the answer bearing its own cmd_id.
            peer.write("1>D" + zlibBase64("{\"cmd_id\":2,\"srv_time\":100,\"events\":[{\"name\":\"hero_fuse\",\"users\":{\"1001\":{\"level\":3}}}]}"),
                "2>{\"cmd_id\":1,\"events\":[{\"name\":\"hero_upgrade\",\"users\":{\"1001\":{}}}]}");
            runUntil(() => first != null && second != null);

            Assert.Equal("hero_upgrade", ((Dictionary<string, object>)first.eventList[0])["name"]);
            Assert.Equal("hero_fuse", ((Dictionary<string, object>)second.eventList[0])["name"]);
            // onData fires in arrival order, so hero_fuse comes before hero_upgrade.
            Assert.Equal(new[] { "hero_fuse", "hero_upgrade" }, events);

            // The server closes the connection: the client sees it at once and reconnects with its key.
            socket.Close();
            runUntil(() => game.Pending());
            Assert.StartsWith("RSY key-1", new Peer(game.AcceptSocket()).read());
            server.shutdown();
            game.Stop();
            lobby.Stop();
        }
    }
}
