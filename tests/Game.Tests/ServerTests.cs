/*
 * Runs the client's server-side code against real local sockets and an HTTP listener, with the
 * engine loop pumped by hand. A static constructor fills the global IoC once before any test.
 * runUntil then drives EngineLoop frames until a condition holds, so asynchronous callbacks that
 * complete on the home thread can fire. The lobby test answers one request with a fixed JSON reply
 * and checks both what the client sent and how the reply was read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Common;
using Core;
using Data.Server;
using Platform;
using Server;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Tests here share the engine loop and the global IoC, so the collection runs them one at a
    /// time.
    /// </summary>
    [CollectionDefinition("engine loop", DisableParallelization = true)]
    public class EngineLoopCollection
    {
    }

    [Collection("engine loop")]
    public partial class ServerTests
    {
        static ServerTests()
        {
            // Every service but the stat service, which the quiet one below stands in for.
            var ioc = new IoC();
            // The stat service initializer is skipped and IStat is registered separately below, so
            // the start's stat events go to a proxy that returns null for every call.
            ReflectionUtility.forAllTypes<IServiceInitializer>(x => { if (!(x is Game.Stat.StatServiceInitializer)) x.registerServices(ioc); });
            ioc.register<Game.Stat.IStat>(new Given<Game.Stat.IStat> { value = DispatchProxy.Create<Game.Stat.IStat, Nothing>() });
            TheGame.ioc = ioc;
        }

        /// <summary>
        /// A factory that returns the same preset instance on every create call.
        /// </summary>
        class Given<T> : IClassFactory<T> where T : class
        {
            public T value;

            public object create()
            {
                return value;
            }
        }

        /// <summary>
        /// Takes every call and gives nothing back: the start's stat events and the game settings.
        /// </summary>
        public class Nothing : DispatchProxy
        {
            protected override object Invoke(MethodInfo method, object[] args)
            {
                return null;
            }
        }

        /// <summary>
        /// Makes the network clients of one XConnection, on the given home thread.
        /// </summary>
        class Clients : ISmartFactory<INetworkClient>
        {
            public IHomeThreadHelper home;

            public object create()
            {
                return new TcpClientZE(home);
            }
        }

        /// <summary>
        /// The server's end of the socket: NUL-ended text frames in both directions.
        /// </summary>
        class Peer
        {
            readonly Socket _socket;
            /// <summary>
            /// Holds received bytes that are not yet part of a returned frame; a partial frame
            /// stays here across calls.
            /// </summary>
            readonly List<byte> _buffer = new List<byte>();

            public Peer(Socket socket)
            {
                _socket = socket;
                _socket.ReceiveTimeout = 10000;
            }

            public bool hasFrame()
            {
                // Drains only what has already arrived, so the check never blocks; runUntil calls
                // it between engine frames.
                while (_socket.Available > 0)
                {
                    var chunk = new byte[4096];
                    int n = _socket.Receive(chunk);
                    for (int i = 0; i < n; i++) _buffer.Add(chunk[i]);
                }
                return _buffer.Contains(0);
            }

            /// <summary>
            /// Runs frames until the client has sent a whole frame, and gives it.
            /// </summary>
            public string read()
            {
                runUntil(hasFrame);
                int end = _buffer.IndexOf(0);
                var frame = Encoding.UTF8.GetString(_buffer.GetRange(0, end).ToArray());
                // Removes the frame and its NUL terminator, leaving any later frames buffered for
                // the next read.
                _buffer.RemoveRange(0, end + 1);
                return frame;
            }

            public void write(params string[] frames)
            {
                // Each frame gets a NUL after it, so write("a", "b") sends a, NUL, b, NUL.
                _socket.Send(Encoding.UTF8.GetBytes(string.Join("\0", frames) + "\0"));
            }
        }

        class HttpClients : ISmartFactory<Server.Auxiliary.IJsonHttpClient>
        {
            public IHomeThreadHelper home;

            public object create()
            {
                return new Server.Auxiliary.JsonHttpClient(home, new Server.Auxiliary.AsyncHttpClient(home), new JsonToDictionary(), new Platform.Log.UnityLog());
            }
        }

        static IHomeThreadHelper homeThread()
        {
            return new UnityEngine.GameObject("home").AddComponent<HomeThreadHelper>();
        }

        /// <summary>
        /// Polls for up to ten seconds, each pass advancing the engine by a 0.02 s frame and
        /// sleeping 5 ms; the final assert turns a timeout into a test failure.
        /// </summary>
        static void runUntil(Func<bool> done)
        {
            var end = DateTime.Now.AddSeconds(10);
            while (!done() && DateTime.Now < end)
            {
                EngineLoop.RunFrame(0.02f);
                Thread.Sleep(5);
            }
            Assert.True(done());
        }

        static string zlibBase64(string json)
        {
            var output = new MemoryStream();
            // Disposing the zlib stream flushes the compressed tail before the bytes are read;
            // MemoryStream.ToArray still works after the stream is closed.
            using (var z = new ZLibStream(output, CompressionLevel.Optimal))
                z.Write(Encoding.UTF8.GetBytes(json));
            return Convert.ToBase64String(output.ToArray());
        }

        [Fact]
        public void lobbySocialApplicationReplyIsReadIntoSocialApplication()
        {
            var lobbyUrl = string.Format("http://127.0.0.1:{0}/", GameStart.freePort());
            var lobby = new HttpListener();
            lobby.Prefixes.Add(lobbyUrl);
            lobby.Start();
            string path = null, form = null;
            // Serves exactly one request on a listener thread, recording its path and form body
            // for the assertions after runUntil.
            lobby.BeginGetContext(result => {
                var context = lobby.EndGetContext(result);
                path = context.Request.Url.AbsolutePath;
                form = new StreamReader(context.Request.InputStream).ReadToEnd();
                var body = Encoding.UTF8.GetBytes("{\"social\":{\"AUTH\":\"auth-7\",\"user\":{\"id\":1001,\"bundle_part\":\"\"}},"
                    + "\"user\":{\"data_rewrite\":0,\"country\":\"WW\"},\"gmt_offset_server\":10800,\"gmt_offset_client\":0,"
                    + "\"session_number\":4,\"now\":1700000000,\"subscription_available\":1,\"ab_test\":{\"prefix\":\"b2\"},"
                    + "\"ban\":{\"expired_at\":1600000000,\"is_permanent\":0,\"reason\":\"cheat\"}}");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }, null);
            var home = homeThread();
            var settings = new Settings(null, null, null);
            settings.serverConfiguration = new Data.Settings.PiratesServerSettings.Configuration { lobbyServer = lobbyUrl };
            var rpc = new Server.Rpc.RpcPandaServer(new Platform.Log.UnityLog(), new HttpClients { home = home }, new PlatformStuff(),
                DispatchProxy.Create<Data.Settings.IGameSettings, Nothing>(), settings);
            Server.Rpc.SocialApplication reply = null;

            // The error callback fails the test, so only a successful reply ends the wait below.
            rpc.socialAuthentication(new Server.Rpc.PandaRegistrationContext { id = "device-1", environment = "Android" }, x => reply = x, Assert.Fail);
            runUntil(() => reply != null);

            Assert.Equal("/social/application", path);
            Assert.StartsWith("md_id=device-1&md_name=&sig=", form);
            Assert.Contains("&env=Android&", form);
            Assert.Equal(1001, reply.userId);
            Assert.Equal("auth-7", reply.mac);
            Assert.Equal(4, reply.sessionNumber);
            Assert.Equal(1700000000, reply.time);
            // gmt_offset_server is in seconds: 10800 / 3600 gives three hours.
            Assert.Equal(TimeSpan.FromHours(3), reply.gmtOffsetServer);
            // subscription_available 1 is read as true, ab_test.prefix as abTestPath, and
            // social.AUTH as mac.
            Assert.True(reply.subscriptionAvailable);
            Assert.Equal("b2", reply.abTestPath);
            Assert.Equal(1600000000, reply.banExpireAt);
            Assert.Equal("cheat", reply.userBanReason);
            lobby.Stop();
        }
    }
}
