/*
 * Manages one game-server connection of a given ServerType. It first asks a lobby over HTTP for
 * the front server's host, ports and id, then opens an XConnection, authenticates with the stored
 * token and matches server replies to the requests that caused them. Each request gets an
 * increasing cmd_id and is stored in a router keyed either by that id or by the message name.
 * processServerData looks up the pending task, fans events out to onBeforeData and onData on the
 * home thread, then calls the request's callback. init must supply the token before connect, and
 * connect must run before any callback-style sendMessage, since it creates the router.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common;
using Core;
using Data.Server;
using Data.Settings;

namespace Server
{
	public class PiratesServer
	{
		#region Messages

		/// <summary>
		/// Extra fields sent with authentication: main is 1 only for the main server, mobile is
		/// always 1, and instance carries the process-wide INSTANCE_ID.
		/// </summary>
		private class AuthenticationExtra
		{
			public int main;
			// ReSharper disable once InconsistentNaming
			public int mobile;
			public string instance;
		}

		/// <summary>
		/// A pending request: the wrapped callback that receives the answer, the sent message, its
		/// send time and whether only events named like the message count as its answer.
		/// </summary>
		private class MessageTask
		{
			public DateTime time;
			public Action<ServerAnswer> callback;
			public SMBase message;
			public bool filterResponse;
		}

		#endregion

		private const string LogTag = "PiratesServer";

		private const string ServerMessageParseError = "Bad answer from server!";
		public const string ServerErrorDisconnected = "disconnected";

		private const String Signature = "SIGNATURE_PLACEHOLDER";

		/// <summary>
		/// Milliseconds a request may wait before it is reported as slow; both the callback form of
		/// sendMessage and sendImportantMessage use it.
		/// </summary>
		private const int SLOW_RESPONSE_TIMEOUT = 2000;
		private const int GameCenterAuthenticationTimeout = 5000;

		public event Action<bool, string> connectionStateCallback;

		private static long _INSTANCE_ID;
		/// <summary>
		/// Lazily picks a random id in [0, 2^53) once per process, shared by every PiratesServer;
		/// the bound keeps the product within the integers a double holds exactly. Zero counts as
		/// unset, so a draw of zero is redrawn on the next read.
		/// </summary>
		private static long INSTANCE_ID
		{
			get
			{
				if (_INSTANCE_ID == 0) {
					_INSTANCE_ID = (Int64)((new Random()).NextDouble() * (1L << 53));
				}
				return _INSTANCE_ID;
			}
		}

		/// <summary>
		/// The lobby path the server's address is asked under; empty gives mcore/server/backend.
		/// </summary>
		public string reconnectPath;
		public readonly ServerType type;
		public readonly string SubTag;
		public readonly bool isMainServer;
				
		private readonly ISettings _settings;

		private readonly IAsyncHttpClient _httpClient;
		private readonly ILog _log;
		private readonly Game.IUserIdentification _userIdentification;
		private readonly IJsonToDictionary _jsonToDictionary;
		private readonly IHomeThreadHelper _homeThread;
		private readonly IScheduler _scheduler;
		private readonly IServerTime _serverTime;

		private FrontServerParameters _connectionParameters;
		private readonly XConnection _connection;
		private string _authToken;

		/// <summary>
		/// Pending requests, keyed by int cmd_id for ordinary messages or by message name for those
		/// with answerByName; object keys let both kinds share one dictionary. Recreated on each
		/// connect.
		/// </summary>
		private Dictionary<object, MessageTask> _eventsRouter;
		/// <summary>
		/// Next cmd_id to assign; starts at 1 because processServerData treats a cmd_id of 0 as
		/// answering no request.
		/// </summary>
		private int _clientMessageCounter = 1;
		/// <summary>
		/// Set by onXConnectionReconnect so the next transport connect restores the session instead
		/// of authenticating again.
		/// </summary>
		private bool _reconnecting;

		public event Action<string, Dictionary<string, object>> onBeforeData;
		public event Action<string, Dictionary<string, object>> onData;
		public event Action onDispatched;

		public event Action<string, PiratesServer> onError;

		public event Action<ServerType> onConnectionClose;
		public event Action<ServerType> onConnected;

		public bool active
		{
			get { return _connection != null && _connection.active; }
		}

		public PiratesServer(IEventDispatcher eventDispatcher,
		                     ISettings settings,
		                     IAsyncHttpClient httpClient,
		                     ILog log,
		                     ITimer timer,
		                     IScheduler scheduler,
		                     IJsonToDictionary jsonToDictionary,
		                     ISmartFactory<INetworkClient> networkClientFactory,
		                     Game.IUserIdentification userIdentification,
		                     Data.IArchiver archiver,
		                     IHomeThreadHelper homeThread,
		                     IServerTime serverTime,
		                     ServerType type,
		                     bool isMain)
		{
			_settings = settings;
			_httpClient = httpClient;
			_log = log;
			_userIdentification = userIdentification;
			_jsonToDictionary = jsonToDictionary;
			_homeThread = homeThread;
			_scheduler = scheduler;
			_serverTime = serverTime;
			isMainServer = isMain;

			this.type = type;
			SubTag = string.Format("[{0}]", type);

			_connection = new XConnection(networkClientFactory, log, eventDispatcher, timer, scheduler, jsonToDictionary, archiver);
			_connection.onConnected += onXConnectionDone;
			_connection.onConnectionClosed += onXConnectionClosed;
			_connection.onReconnect += onXConnectionReconnect;
			_connection.onData += onXConnectionData;
			_connection.onError += onXConnectionError;
		}

		public void init(string authToken)
		{
			_authToken = authToken;
		}

		public void shutdown()
		{
			_log.Log(LogTag, SubTag + " Shutdown.");
			_connection.onConnected -= onXConnectionDone;
			_connection.onConnectionClosed -= onXConnectionClosed;
			_connection.onReconnect -= onXConnectionReconnect;
			_connection.onData -= onXConnectionData;
			_connection.onError -= onXConnectionError;
			_connection.closeSync();
		}

		/// <summary>
		/// Starts a fresh router and restarts numbering at 1, then runs connectCoroutine on the
		/// home thread and calls onDone when it finishes.
		/// </summary>
		public void connect(Action onDone)
		{
			_eventsRouter = new Dictionary<object, MessageTask>();
			_clientMessageCounter = 1;

			_homeThread.executeCoroutine(connectCoroutine(), onDone);
		}

		private IEnumerator connectCoroutine()
		{
			// Asks the lobby only while no parameters are cached, so later calls to connect reuse
			// the first host and ports; lobbyAnswer fills _connectionParameters while this yields.
			if (_connectionParameters == null) {
				_log.Log(LogTag, SubTag + " Requesting for server address...");

				Game.Stat.InitStatHelper.sendEvent(Game.Stat.InitStatHelper.InitStep.run_step_client_xinfo,
				                                   "status/pd", "rqst");

				var lobbyRequest = makeConnectToLobbyRequest();
				yield return _httpClient.sendAsync(lobbyRequest);
			}

			// Both a failed lobby reply and a token never given to init end here with the same
			// AuthenticationFailed error.
			if (_connectionParameters == null || string.IsNullOrEmpty(_authToken)) {
				Game.Stat.InitStatHelper.sendEvent(Game.Stat.InitStatHelper.InitStep.run_step_client_xinfo,
				                                   "status/pd", "fail",
				                                   "error/s", "WEB: not authorized!");

				_log.LogError(LogTag, SubTag + " WEB: not authorized!");
				if (onError != null) {
					onError("XConnection.AuthenticationFailed", this);
				}
				yield break;
			}
				

			_log.Log(LogTag, SubTag + " WEB: authenticated.");

			var host = _connectionParameters.host;
			var ports = _connectionParameters.port;
			var connectSuccess = false;
			// Tries the ports in the lobby's order and stops at the first one the connection
			// accepts.
			for (var a = 0; a < ports.Count; a++) {
				if (_connection.connect(host, ports[a], type)) {
					connectSuccess = true;
					break;
				}
			}

			if (!connectSuccess && onError != null) {
				onError("PiratesServer.ConnectionError", this);
			}

			// Waits frame by frame until the connection reports ready.
			while (!_connection.ready) {
				yield return null;
			}

			yield break;
		}


		public void close()
		{
			_connection.closeSync();
		}


		/// <summary>
		/// Fire-and-forget send: it consumes a cmd_id but registers no task, so any reply carrying
		/// that id finds nothing in the router.
		/// </summary>
		public void sendMessage(SMBase message)
		{
			message.cmd_id = _clientMessageCounter++;
			_connection.sendMessage(message);
		}

		/// <summary>
		/// Wraps a request as a coroutine instruction that completes on any answer, error answers
		/// included.
		/// </summary>
		public ICoroutineInstruction sendMessageWait(SMBase message)
		{
			var task = new WaitForSignal();

			sendMessage(message, x => {
				task.signal();
			});

			return task;
		}

		/// <summary>
		/// Registers a task and sends. A scheduled check fires after SLOW_RESPONSE_TIMEOUT; if it
		/// runs, connectionStateCallback gets false, and when the answer later arrives it gets
		/// true, so listeners see both the slowdown and the recovery. The answer callback cancels
		/// the check in either case.
		/// </summary>
		public void sendMessage(SMBase message, Action<ServerAnswer> answerReceiver, bool filterResponse = false, bool checkSlowConnection = true)
		{
			var goodConnection = true;

			ISchedulerTask task = null;
			if (checkSlowConnection) {
				task = _scheduler.schedule(SLOW_RESPONSE_TIMEOUT, _ => {
					_log.LogFormat(LogTag, SubTag + " Slow command: {0}", message.name);
					goodConnection = false;
					if (connectionStateCallback != null) {
						connectionStateCallback(false, message.name);
					}
				});
			}

			Action<ServerAnswer> callback = answer => {
				if (task != null) {
					_scheduler.remove(task);
				}

				if (!goodConnection && connectionStateCallback != null) {
					connectionStateCallback(true, message.name);
				}

				answerReceiver(answer);
			};

			var mess = new MessageTask
			           {
							message = message,
							callback = callback,
							time = DateTime.Now,
							filterResponse = filterResponse
					   };

			// A name-keyed task is answered by an event with that command; Dictionary.Add throws
			// if a task with the same key is already pending, so two name-keyed messages with one
			// name cannot be in flight together.
			if (message.answerByName) {
				_eventsRouter.Add(message.name, mess);
			} else {
				// The key is read before the increment below, so it equals the cmd_id the message
				// carries: with the counter at 5, the task is stored under 5, the message goes out
				// with cmd_id 5 and the counter becomes 6.
				_eventsRouter.Add(_clientMessageCounter, mess);
			}

			message.cmd_id = _clientMessageCounter++;

			_connection.sendMessage(message, false);
		}

		/// <summary>
		/// Specifies that only packet with specified parameters will be accepted
		/// </summary>
		/// <param name="message"></param>
		/// <param name="target">Recipient.</param>
		/// <param name="onServerError">Callback error.</param>
		/// <param name="filterResponse">If set to <c>true</c> filter response.</param>
		public void sendMessage(SMBase message, Action<string, Dictionary<string, object>> target, Action<string> onServerError,
		                        bool filterResponse = false)
		{
			// Fails at once with ServerErrorDisconnected instead of queuing when the connection is
			// not ready.
			if (!_connection.ready) {
				onServerError(ServerErrorDisconnected);
				return;
			}

			sendMessage(message, answer => {
				if (answer.error) {
					onServerError(answer.errorType);
					return;
				}

				// Each event must be a dictionary with a name and a user; the first one that is
				// not stops the loop with a parse error, after earlier events have already reached
				// target.
				foreach (var obj in answer.eventList) {
					var eventObj = obj as Dictionary<string, object>;
					if (eventObj == null) {
						_log.LogError(LogTag, SubTag + " Bad answer from server!");
						onServerError(ServerMessageParseError);
						return;
					}

					string eventName;
					if (!ObjectUtils.tryGetValue(eventObj, "name", out eventName)) {
						_log.LogError(LogTag, SubTag + " Bad answer from server!");
						onServerError(ServerMessageParseError);
						return;
					}

					var user = ServerMessageUtility.getUserFromEvent(eventObj);
					if (user == null) {
						_log.LogError(LogTag, SubTag + " Bad answer from server!");
						onServerError(ServerMessageParseError);
						return;
					}

					// With filterResponse only events named like the request reach target;
					// otherwise every event does.
					if (!filterResponse || (filterResponse && eventName == message.name)) {
						target(eventName, user);
					}
				}
			}, filterResponse);
		}

		/// <summary>
		/// onSlow runs if no answer arrives within SLOW_RESPONSE_TIMEOUT; onDone runs on any
		/// answer, error or not, and cancels that timer.
		/// </summary>
		public void sendImportantMessage(SMBase message, Action onSlow, Action onDone)
		{
			var task = _scheduler.schedule(SLOW_RESPONSE_TIMEOUT, _ => {
				if (onSlow != null) {
					onSlow();
				}
			});

			sendMessage(message, x => {
				_scheduler.remove(task);
				if (onDone != null) {
					onDone();
				}
			});
		}

		public void sendImportantMessage(SMBase message)
		{
			sendMessage(message, x => {});
		}

		/// <summary>
		/// Handles every incoming packet, whether it arrived as data or as an error.
		/// </summary>
		private void processServerData(Dictionary<string, object> serverData)
		{
			object tmpTime;
			// Only the main server updates the shared server time, so secondary connections cannot
			// move it.
			if (isMainServer && serverData.TryGetValue("srv_time", out tmpTime)) {
				_serverTime.updateKnownServerTime((int)tmpTime);
			}

			MessageTask task = null;
			object cmdIdObj;
			object taskKey = null;
			// A cmd_id that is absent or 0 means the packet answers no request by id.
			if (serverData.TryGetValue("cmd_id", out cmdIdObj) && (int)cmdIdObj != 0) {
				taskKey = (int)cmdIdObj;
				_eventsRouter.TryGetValue(taskKey, out task);
			}

			object eventsObj;
			// A packet without events is an error answer: the matching task, if any, gets error
			// true with the packet's type string and is removed.
			if (!serverData.TryGetValue("events", out eventsObj)) {
				if (task != null) {
					string errorType = null;
					ObjectUtils.tryGetValue(serverData, "type", out errorType);
					task.callback(new ServerAnswer(null, true, errorType));
					_eventsRouter.Remove(taskKey);
				}
				return;
			}


			var eventsList = (List<object>)eventsObj;

			// onBeforeData handlers are queued for all events before any onData handler, so the
			// whole first pass runs ahead of the second; ping events skip both.
			if (onBeforeData != null) {
				for (var a = 0; a < eventsList.Count; a++) {
					var message = eventsList[a] as Dictionary<string, object>;
					var command = ServerMessageUtility.getCommandFromEvent(message);
					if (command != "ping") {
						_homeThread.execute(_ => onBeforeData(command, message));
					}
				}
			}

			if (onData != null) {
				for (var a = 0; a < eventsList.Count; a++) {
					var message = eventsList[a] as Dictionary<string, object>;
					var command = ServerMessageUtility.getCommandFromEvent(message);
					if (command != "ping") {
						_homeThread.execute(_ => onData(command, message));
					}
				}
			}

			// A task found by cmd_id gets the whole event list; otherwise each non-ping event's
			// command is tried as a name key, and a match is removed so it answers only once.
			if (task != null) {
				_homeThread.execute(_ => task.callback(new ServerAnswer(eventsList, false, null)));
				_eventsRouter.Remove(taskKey);
			} else {
				for (var a = 0; a < eventsList.Count; a++) {
					var message = eventsList[a] as Dictionary<string, object>;
					var command = ServerMessageUtility.getCommandFromEvent(message);
					if (command == "ping") {
						continue;
					}

					if (_eventsRouter.TryGetValue(command, out var routed)) {
						_homeThread.execute(_ => routed.callback(new ServerAnswer(eventsList, false, null)));
						_eventsRouter.Remove(command);
					}
				}
			}

			// Queued after all handlers above, so listeners run once every event of this packet
			// has been handed out.
			if (onDispatched != null) {
				_homeThread.execute(_ => onDispatched());
			}
		}

		/// <summary>
		/// Builds a GET of the form lobby/path/type?uid=user id, with path defaulting to
		/// mcore/server/backend; for type Main and user 42 that is
		/// lobby/mcore/server/backend/Main?uid=42.
		/// </summary>
		private AsyncHttpRequest makeConnectToLobbyRequest()
		{
			var uid = _userIdentification.getUserId();
			var getRequest = string.Format("{0}/{3}/{2}?uid={1}", _settings.serverConfiguration.lobbyServer,
			                               uid, type, string.IsNullOrEmpty(reconnectPath) ? "mcore/server/backend" : reconnectPath);
			var request = new AsyncHttpRequest(AsyncHttpRequest.Method.GET, getRequest) {
				callback = lobbyAnswer
			};

			_log.Log(LogTag, SubTag + " Connecting to lobby: " + getRequest);

			return request;
		}

		/// <summary>
		/// Fills _connectionParameters from the lobby's JSON; a non-200 code or a body that fails
		/// to parse leaves it null and raises AuthenticationFailed.
		/// </summary>
		private void lobbyAnswer(AsyncHttpRequest request, int code, string body)
		{
			if (code != 200) {
				_log.LogErrorFormat(LogTag, "'{0}' lobby answer code != 200", SubTag);
				if (onError != null) {
					onError("XConnection.AuthenticationFailed", this);
				}
				return;
			}

			_log.LogFormat(LogTag, "'{1}' lobby answer: '{0}'", body, SubTag);
			try {
				_connectionParameters = _jsonToDictionary
					.parse(body)
					.mergeTo(new FrontServerParameters());
			} catch (Exception) {
				_connectionParameters = null;
			}
			if (_connectionParameters == null) {
				_log.LogError(LogTag, SubTag + " Can't parse response from lobby server!");
				if (onError != null) {
					onError("XConnection.AuthenticationFailed", this);
				}
				return;
			}

			_log.Log(LogTag, SubTag + " Lobby " + _connectionParameters.host);
		}

		private void authenticateClient()
		{
			Game.Stat.InitStatHelper.sendEvent(Game.Stat.InitStatHelper.InitStep.run_step_client_xinfo,
			                                   "id/s", _connectionParameters.id,
			                                   "status", "rcpt");

			_log.Log(LogTag, SubTag + string.Format(" Authenticating... Instance id: {0}", _connectionParameters.id));

			var auth = new AuthenticationExtra();
			auth.instance = INSTANCE_ID.ToString();
			auth.mobile = 1;
			auth.main = isMainServer ? 1 : 0;

			_connection.authenticate(_connectionParameters.id, _authToken, auth);
		}

		/// <summary>
		/// Runs after each transport connect: a reconnect restores the existing session, a first
		/// connect authenticates; onConnected fires in both cases.
		/// </summary>
		private void onXConnectionDone()
		{
			if (_reconnecting) {
				_log.Log(LogTag, SubTag + " Restoring connection...");
				_connection.restore();
			} else {
				authenticateClient();
			}

			if (onConnected != null) {
				onConnected(type);
			}

			_reconnecting = false;
		}

		/// <summary>
		/// Copies the router before clearing it so callbacks that send new requests add to the
		/// emptied router rather than change the dictionary being iterated; each old request gets a
		/// "disconnected" error answer.
		/// </summary>
		private void onXConnectionClosed()
		{
			var repeatRouter = new Dictionary<object, MessageTask>(_eventsRouter);
			_eventsRouter.Clear();

			foreach (var message in repeatRouter) {
				ServerAnswer answer = new ServerAnswer(null, true, ServerErrorDisconnected);
				message.Value.callback(answer);
			}

			if (onError != null) {
				onError("PiratesServer.ConnectionClosed", this);
			}

			if (onConnectionClose != null) {
				onConnectionClose(type);
			}

			_reconnecting = false;
		}

		private void onXConnectionReconnect()
		{
			_log.Log(LogTag, SubTag + " Reconnecting...");
			_reconnecting = true;
		}

		private void onXConnectionData(Dictionary<string, object> data)
		{
			processServerData(data);
		}

		/// <summary>
		/// Error packets go through the same path as data, so one with a cmd_id and no events
		/// becomes an error answer for that request.
		/// </summary>
		private void onXConnectionError(Dictionary<string, object> error)
		{
			processServerData(error);
		}
	}
}
