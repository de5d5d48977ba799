/*
 * Presents a single server interface over two PiratesServer connections, Game and Chat, which are
 * kept in a dictionary keyed by ServerType. Game is created first and is the main server. Event
 * subscriptions are forwarded to every connection, and each message goes to the connection named
 * by its serverType. Sign-in runs as a coroutine on the home thread. It collects device, partner,
 * push and social-provider data, calls the registration RPC, stores the returned auth token and
 * user id, updates the server time offsets and initialises every connection with the token. Errors
 * on the main connection become dispatcher events, while an inactive secondary connection is
 * reconnected after a pause.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common;
using Data.Server;
using Game;
using Game.Stat;
using Platform;
using Platform.Notifications;
using Platform.SocialStuff;
using Server.Rpc;
using Thirdparty;
using UnityEngine;
using Core;


namespace Server
{
    public class MultiServer : IServer
    {
        private const string LogTag = "MultiServer";

        private const string Signature = "mobile-2395";

        // Порог ответа. Если больше, то считаем, что связь слишком медленная.
        private const int SLOW_RESPONSE_TIMEOUT = 2000;

        // Период до очередного переподключения.
        private const int ReconnectPauseTime = 5000;

        private readonly IEventDispatcher _eventDispatcher;
        private readonly ISettings _settings;
        private readonly ILog _log;
        private readonly IPlatformStuff _platformStuff;
        private readonly IUserIdentification _userIdentification;
        private readonly IHomeThreadHelper _homeThread;
        private readonly IScheduler _scheduler;
        private readonly IServerTime _serverTime;
        private readonly ISmartFactory<IRpcPandaServerContext> _rpcPandaServerContextFactory;
        private readonly INotificationCenter _notificationCenter;
        private readonly IAuthenticationProvider _socialAuthentication;

        /// <summary>
        /// Filled once by the constructor and emptied by shutdown. After that, every
        /// message-routing method here throws KeyNotFoundException, because it indexes the
        /// dictionary directly.
        /// </summary>
        private readonly Dictionary<ServerType, PiratesServer> _servers = new Dictionary<ServerType, PiratesServer>();
        /// <summary>
        /// Holds only the most recently scheduled reconnect of a secondary connection, because each
        /// new schedule overwrites it; close cancels only this one.
        /// </summary>
        private ISchedulerTask _reconnectTask;

        /// <summary>
        /// Each event here subscribes the handler on the connections that exist when it is added,
        /// so a handler added after shutdown reaches none of them.
        /// </summary>
        public event Action<ServerType> onConnected
        {
            add
            {
                var localValue = value;
                allServers(server => { server.onConnected += localValue; });
            }

            remove
            {
                var localValue = value;
                allServers(server => { server.onConnected -= localValue; });
            }
        }

        public event Action<ServerType> onConnectionClose
        {
            add
            {
                var localValue = value;
                allServers(server => { server.onConnectionClose += localValue; });
            }

            remove
            {
                var localValue = value;
                allServers(server => { server.onConnectionClose -= localValue; });
            }
        }

        public event Action<bool, string> connectionStateCallback
        {
            add
            {
                var localValue = value;
                allServers(server => { server.connectionStateCallback += localValue; });
            }

            remove
            {
                var localValue = value;
                allServers(server => { server.connectionStateCallback -= localValue; });
            }
        }

        public event Action<string, Dictionary<string, object>> onBeforeData
        {
            add
            {
                var localValue = value;
                allServers(server => { server.onBeforeData += localValue; });
            }

            remove
            {
                var localValue = value;
                allServers(server => { server.onBeforeData -= localValue; });
            }
        }

        public event Action<string, Dictionary<string, object>> onData
        {
            add
            {
                var localValue = value;
                allServers(server => { server.onData += localValue; });
            }

            remove
            {
                var localValue = value;
                allServers(server => { server.onData -= localValue; });
            }
        }

        public event Action onDispatched
        {
            add
            {
                var localValue = value;
                allServers(server => { server.onDispatched += localValue; });
            }

            remove
            {
                var localValue = value;
                allServers(server => { server.onDispatched -= localValue; });
            }
        }

        public string authToken { get { return _authToken; } }

        SocialApplication _socialAppReply;
        
        public string userId { get; private set; }

        static long _INSTANCE_ID;

        private static long INSTANCE_ID
        {
            get
            {
                if (_INSTANCE_ID == 0)
                {
                    _INSTANCE_ID = new System.Random().Next()*9007199254740992;
                }
                return _INSTANCE_ID;
            }
        }

        public MultiServer(
            IEventDispatcher eventDispatcher,
            ISettings settings,
            ILog log,
            IPlatformStuff platformStuff,
            IScheduler scheduler,
            IServerTime serverTime,
            IUserIdentification userIdentification,
            IHomeThreadHelper homeThread,
            ISmartFactory<IRpcPandaServerContext> rpcPandaServerFactory,
            INotificationCenter notificationCenter,
            IAuthenticationProvider socialAuthentication)
        {
            _eventDispatcher = eventDispatcher;
            _settings = settings;
            _log = log;
            _platformStuff = platformStuff;
            _userIdentification = userIdentification;
            _homeThread = homeThread;
            _scheduler = scheduler;
            _serverTime = serverTime;
            _rpcPandaServerContextFactory = rpcPandaServerFactory;
            _notificationCenter = notificationCenter;
            _socialAuthentication = socialAuthentication;

            List<ServerType> serverList = new List<ServerType>()
            {
                ServerType.Game,
                ServerType.Chat
            };

            for (int i = 0; i < serverList.Count; i++)
            {
                // Only index 0, which is Game, is marked as the main server; isMainServerActive,
                // connect and serverError all depend on this.
                createServer(serverList[i], i == 0);
            };
        }

        public void shutdown()
        {
            _log.Log(LogTag, "Shutdown.");

            // The error handler is detached before each connection is shut down, so errors raised
            // during shutdown never reach serverError and never schedule a reconnect.
            allServers(server =>
            {
                server.onError -= serverError;
                server.shutdown();
            });

            _servers.Clear();
        }

        public void connect()
        {
            allServers(server =>
            {
                // Only the main connection's completion raises the authentication-done event; the
                // Chat connection's completion does nothing.
                server.connect(() =>
                {                    
                    if (server != null && server.isMainServer)
                    {                     
                        _eventDispatcher.executeEvent("XConnection.AuthenticationDone", null);
                    }
                });
            });
        }

        private void allServers(Action<PiratesServer> action)
        {
            // Iterates the live key collection, so an action that adds to or removes from _servers
            // would make the enumeration throw InvalidOperationException.
            foreach (var serverType in _servers.Keys)
            {
                action(_servers[serverType]);
            }
        }

        public void close()
        {
            // A reconnect scheduled before the close would open the server again.
            _scheduler.remove(_reconnectTask);
            allServers((server) =>
            {
                server.close();
            });
        }

        private static string gameCenterAuthToken(object data)
        {
            return null;
        }

        public bool isMainServerActive()
        {
            return isServerActive(ServerType.Game);
        }

        /// <summary>
        /// A type that has no connection gives false instead of throwing.
        /// </summary>
        public bool isServerActive(ServerType type)
        {
            PiratesServer server;
            _servers.TryGetValue(type, out server);
            return server != null && server.active;
        }

        string _authToken = null;

        /// <summary>
        /// The coroutine reports through onError when the RPC fails and through onDone otherwise.
        /// </summary>
        public void socialAuthentication(Action<SocialApplication> onDone, Action<string> onError)
        {
            _homeThread.executeCoroutine(socialAuthenticationCoroutine(onDone, onError));
        }

        public void socialApplication(Action<SocialApplication> onDone, Action<string> onError)
        {
            socialAuthentication(onDone, onError);
        }

        /// <summary>
        /// Milliseconds the sign-in waits for the platform's social provider.
        /// </summary>
        public int connectionTimeout { get; set; }

        /// <summary>
        /// The same path is set on every connection.
        /// </summary>
        public void reconnectPath(string path)
        {
            allServers(server => { server.reconnectPath = path; });
        }

        /// <summary>
        /// Pings the main server when it is connected.
        /// </summary>
        public void requestPing()
        {
            if (isMainServerActive())
                sendMessage(new Data.Server.Game.SMPing());
        }

        /// <summary>
        /// Initialises each connection with the credentials' mac rather than an auth token, then
        /// opens all of them through connect.
        /// </summary>
        public void authenticate(XConnection.CredentialsInfo credentials)
        {
            allServers(server => { server.init(credentials.mac); });
            connect();
        }

        private IEnumerator socialAuthenticationCoroutine(Action<SocialApplication> onDone,
            Action<string> onError)
        {
            var rpcPanda = _rpcPandaServerContextFactory.create() as IRpcPandaServerContext;

            _log.Log(LogTag, "Social authentication...");

            //auth
            var appsFlyer = TheGame.ioc.getClass<IAppsFlyerPirates>();
            var gameController = TheGame.ioc.getClass<IGameController>();

            var environment = "IOS";

            string socialId = null;
            string socialNickname = null;

            string gameCenterToken = null;
            string playServicesToken = null;

            // Stays an empty string unless push availability is known and true; a null
            // availability counts as unavailable.
            var pushToken = string.Empty;

            if (gameController.pushNotificationAvailability != null &&
                gameController.pushNotificationAvailability.Value)
            {
                pushToken = _notificationCenter.remoteNotificationToken;
            }

            string partner = PartnerHelper.partner;
            // When no partner is known yet, the coroutine waits with a limit of 2000 and then
            // reads the partner again, which may still be empty. partnerSended is set only when a
            // partner was obtained.
            if (string.IsNullOrEmpty(partner))
            {
                _log.Log(LogTag, "Wait for partner");
                yield return PartnerHelper.waitForPartner(2000);
            }
            partner = PartnerHelper.partner;
            PartnerHelper.socialAuthenticated = true;
            if (!string.IsNullOrEmpty(partner))
            {
                PartnerHelper.partnerSended = true;
            }

            var appsflyerId = AppsFlyerPirates.getAppsflyerId();
            var deviceModel = _platformStuff.getDeviceModel();

            // This is the environment value that goes into the registration request.
            environment = "Android";

            // Waits up to connectionTimeout for the social provider. Without server authentication
            // data, socialId, socialNickname and the token stay null, and registration still goes
            // ahead.
            yield return _socialAuthentication.waitForAuthentication(connectionTimeout);
            if (_socialAuthentication.serverAuthenticationData != null)
            {
                _log.Log(LogTag, "Authenticating with Play Services...");

                socialId = _socialAuthentication.user.id;
                socialNickname = _socialAuthentication.user.alias;

                // The as cast leaves the token null when the provider's data is not a string.
                playServicesToken = _socialAuthentication.serverAuthenticationData as string;

                InitStatHelper.sendEvent(InitStatHelper.InitStep.run_step_client_ps_auth, "status/pd",
                    "with_play_services");
            }
            else
            {
                _log.Log(LogTag, "Authenticating without Play Services...");

                InitStatHelper.sendEvent(InitStatHelper.InitStep.run_step_client_ps_auth, "status/pd",
                    "without_play_services");
            }

            var offsetSeconds = PhoneUtility.getLocalTimeOffset();
            var offsetString = _settings.localSettings.clientTimeOffset;
            // A stored local setting takes priority. Otherwise the string is the sign followed by
            // the absolute offset: an offset of -10800 gives "-10800", and 0 gives "+0".
            if (string.IsNullOrEmpty(offsetString))
            {
                offsetString = string.Format("{0}{1}", offsetSeconds >= 0 ? "+" : "-", Math.Abs(offsetSeconds));
            }

            yield return rpcPanda.socialAuthentication(new PandaRegistrationContext()
            {
                id = _userIdentification.getUserId(),
                environment = environment,
                socialId = socialId,
                socialNickname = socialNickname,
                gameCenterAuthToken = gameCenterToken,
                playServicesAuthToken = playServicesToken,
                pushToken = pushToken,
                partner = partner,
                appsFlyerId = appsflyerId,
                deviceModel = deviceModel,
                clientUTC0Offset = offsetString,
                version = _settings.localSettings.clientVersion
            });

            // Returns before any state is touched, so an earlier auth token, user id and time
            // offsets are kept.
            if (rpcPanda.isError)
            {
                onError(rpcPanda.error);
                yield break;
            }

            _socialAppReply = rpcPanda.socialApplicationReply;

            _log.LogFormat(LogTag, "user.id = {0}\nAUTH = {1}\ngmtOffset = {2},\nbundlesPart: {3}", _socialAppReply.userId, _socialAppReply.auth, _socialAppReply.gmtOffsetServer, _socialAppReply.bundlePart);
            // Token, user id, time offsets and connection init are all set before onDone, so the
            // callback sees fully initialised state.
            _authToken = _socialAppReply.auth;
            userId = _socialAppReply.userId.ToString();
            _serverTime.updateOffsets(_socialAppReply.gmtOffsetServer, _socialAppReply.gmtOffsetClient);
            allServers(server => { server.init(_authToken); });

            onDone(_socialAppReply);
        }

        public void sendMessage(SMBase message)
        {
            // Routes by message.serverType; a type with no connection throws KeyNotFoundException.
            _servers[message.serverType].sendMessage(message);
        }

        public ICoroutineInstruction sendMessageWait(SMBase message)
        {
            return _servers[message.serverType].sendMessageWait(message); ;
        }

        public void sendMessage(SMBase message, Action<ServerAnswer> answerReceiver, bool filterResponse = false, bool checkSlowConnection = true)
        {
            _servers[message.serverType].sendMessage(message, answerReceiver, filterResponse, checkSlowConnection);
        }

        public void sendMessage(SMBase message, Action<string, Dictionary<string, object>> target, Action<string> onServerError, bool filterResponse = false)
        {
            _servers[message.serverType].sendMessage(message, target, onServerError, filterResponse);
        }

        public void sendImportantMessage(SMBase message, Action onSlow, Action onDone)
        {
            // onSlow fires once SLOW_RESPONSE_TIMEOUT passes without an answer. The answer cancels
            // that task, but when the answer arrives later, onSlow has already run and onDone
            // still runs afterwards. Both callbacks may be null.
            var task = _scheduler.schedule(SLOW_RESPONSE_TIMEOUT, _ => { if (onSlow != null) onSlow(); });

            _servers[message.serverType].sendMessage(message, x =>
            {
                _scheduler.remove(task);
                if (onDone != null) onDone();
            });
        }

        public void sendImportantMessage(SMBase message)
        {
            // Goes through the overload that takes an answer callback, with one that ignores the
            // answer, so the other parameters keep their defaults.
            sendMessage(message, x => { });
        }

        private void createServer(ServerType type, bool isMain)
        {
            // The connection is built through the IoC container, with type and isMain as extra
            // constructor arguments.
            PiratesServer server =  IoCUtility.instantiateWithDependencies<PiratesServer>(TheGame.ioc, new object[] { type, isMain });
            server.onError += serverError;

            _log.LogFormat(LogTag, "created server of type '{0}'", type);

            // Add throws ArgumentException if the same type is created twice.
            _servers.Add(type, server);
        }

        private void serverError(string error, PiratesServer server)
        {
            if(server.isMainServer)
            {
                // For the main server, the error string itself is used as the dispatched event
                // name.
                _eventDispatcher.executeEvent(error);
            }
            else
            {
                // A secondary connection is reconnected only if it is inactive when the error
                // arrives. Each such error schedules another reconnect after ReconnectPauseTime.
                if (!server.active)
                {
                    _reconnectTask = _scheduler.schedule(ReconnectPauseTime, obj =>
                    {
                        if (!server.isMainServer)
                            server.connect(() => { });
                    });
                }
            }
        }

        private class AuthenticationExtra
        {
            public int main;
            public int mobile;
            public string instance;
        }

        private class MessageTask
        {
            public DateTime time;
            public Action<ServerAnswer> callback;
            public SMBase message;
            public bool filterResponse;
        }
    }
}
