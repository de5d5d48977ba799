/*
 * Runs the client's startup and connection lifecycle. It resolves a server configuration from the
 * lobby, loads game settings and requests the social application credentials. It then checks
 * dictionary files against the server list, prunes stale local files, reloads data and downloads
 * asset bundles in three chained parts before authenticating and refreshing store products. The
 * constructor calls init, which subscribes to dispatcher and application events; connect starts
 * the resource coroutine on the home thread. Fatal errors go through one dialog guarded by
 * _fatalErrorShown, and its button calls restartTheGame, which hands control to the "bootstrap"
 * screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

using Data;
using Server;
using Core;
using Common;
using Data.GameObjects;
using Game.Stat;
using Platform;
using Platform.AssetBundles;
using Platform.Storage;
using Server.Auxiliary;
using GameGUI;
using GameGUI.Other;
using GameGUI.Widgets;
using GameGUI.Screens;
using GameGUI.Animations;
using GameGUI.ScreenManagement;
using GameGUI.Notification;

namespace Game
{
	// Controller for game module.
	public class GameController : IGameController
	{
		public const string EventFinishedLoading = "GameController.FinishedLoading";
		private const string BackgroundDownloadDialogFlag = "localsave/flag_backgroundDownloadDialog";
		/// <summary>
		/// Prefixes, relative to writable storage, that importantFile matches. Matching files are
		/// left out of the local file scan and are never deleted by removeObsoleteFiles.
		/// VersionsFilePath can appear here before its declaration because it is a constant.
		/// </summary>
		static readonly string[] ImportantPaths = new string[]
		{
			"localization",
			"localsave",
			"log",
			VersionsFilePath
		};
		/// <summary>
		/// Relative path of the JSON source record written after a default (non-AB) dictionary
		/// check. In AB mode its absolute form under writablePath is passed to the verifier as a
		/// resource source file.
		/// </summary>
		private const string ResourcesSourceFilePath = "localsave/resourcesSource.txt";

		private const string VersionsFilePath = "files.txt";
		private const string BundlePartPath = "get_bundle_part";
		private const string LogTag = "GameController";
		/// <summary>
		/// Server prefix of the default dictionary. It is the first half of the default filter and
		/// the root that removeObsoleteFiles compares against.
		/// </summary>
		private const string DataPathOnServer = "/s/dict";
		/// <summary>
		/// Combined with either the data server URL or the AB test server URL to give the
		/// dictionary archive the verifier downloads.
		/// </summary>
		private const string DictArchivePathOnServer = "/s/dict.zip";
		private const string ABTestDictName = "dict.zip";
        private readonly LazyInjection<Game.Store.IPurchaseProcessor> _purchaseProcessor = new LazyInjection<Game.Store.IPurchaseProcessor>();
        private readonly LazyInjection<Server.IServerTime> _serverTime = new LazyInjection<Server.IServerTime>();
		/// <summary>
		/// Formatted with socialApplication.abTestPath. For example, "x" gives "/s/ab/out/x/dict".
		/// </summary>
		private const string ABTestPathTemplate = "/s/ab/out/{0}/dict";
		/// <summary>
		/// Seconds of suspension after which restoreConnectionAfterResume forces a hard restart
		/// instead of pinging the server.
		/// </summary>
		private const int TimeoutTime = 120;
		/// <summary>
		/// Assigned to _server.connectionTimeout just before the social application request.
		/// </summary>
		private const int SocialAuthenticationTimeout = 5000;

		private readonly Core.IEventDispatcher _dispatcher;
		private readonly IGameModel _gameModel;
		private readonly ILog _log;
		private readonly IWritableStorage _storage;
		private readonly Server.IServer _server;
		private readonly IPlayerState _playerState;
		private readonly Core.ISettings _settings;
		private readonly Data.Settings.IGameSettings _gameSettings;
		private readonly IScreenManager _screenManager;
		private readonly Data.ILocalization _localization;
		private readonly Platform.IResourceManager _resourceManager;
		private readonly IResourceDownloader _resourceDownloader;
		private readonly GameGUI.IGUIManager _guiManager;
		private readonly IGameEffects _gameEffects;
		private readonly IGUIAnimation _guiAnimation;
		private readonly IHomeThreadHelper _homeThread;
		private readonly IClientWithUI _clientWithUI;
		private readonly IAssetsCatalogue _assetsCatalogue;
		private readonly IWritableStorage _writableStorage;
		private readonly Platform.App.IApplicationBehaviour _applicationBehavior;
		private readonly IPoolObjectsSaver _poolObjectsSaver;
		private readonly IGUILoader _guiLoader;
		private readonly Game.Quest.IQuestController _questController;
		private readonly ISmartFactory<IJsonHttpClient> _jsonHttpClientFactory;
		private readonly ISmartFactory<IBulkDownload> _downloaderFactory;
		private readonly ISmartFactory<IBulkDownloadTaskDownloader> _taskDownloaderFactory;
		private readonly ISmartFactory<IRemoteState> _remoteStateFactory;
		private readonly IAsyncHttpClient _httpClient;
		private readonly Platform.AssetBundles.IBundlesDownloader _bundlesDownloader;
		private readonly IJsonToDictionary _serializer;
		private readonly ISimpleLibrary<GOMissionTemplate> _missionLibrary;
		private readonly IIoC _ioc;
		private readonly IStat _stat;
		/// <summary>
		/// Used only for fader transitions in bundle downloads and checked for null there, while
		/// _gameEffects handles input blocking, bad-connection display and region fades.
		/// </summary>
		private readonly IGameEffects _effects;
		private readonly Game.Notifications.IGameNotifications _gameNotifications;
		private readonly Platform.SocialStuff.IAuthenticationProvider _socialAuthentication;
		private readonly IUserIdentification _userIdentification;
		/// <summary>
		/// Created only when remoteStateEnabled is set in local settings; otherwise it stays null
		/// and shutdown skips it.
		/// </summary>
		private IRemoteState _remoteState;
		/// <summary>
		/// Progress scale used here: 0 to 0.5 for the bulk dictionary download, 0.5 to 0.95 for
		/// bundle loading, and 1 once the game start coroutine runs. Every write is null-checked.
		/// </summary>
		private ISimpleProgressBar _loadingProgressBar;
		/// <summary>
		/// Once true, showSingleFatalErrorDialog ignores further requests. reset and the dictionary
		/// phase clear it.
		/// </summary>
		private bool _fatalErrorShown;
		/// <summary>
		/// True while prepareResourcesCoroutine runs, until the ban check passes or the social
		/// result turns out null. While it is true, a resume with an inactive server does not
		/// restart the game.
		/// </summary>
		private bool _preparingResources;
		/// <summary>
		/// True while a bundles part is being fetched. Splash-screen removal in
		/// onConnectionRestored, downloadBundlesCoroutine and startRegion is skipped while it is
		/// set.
		/// </summary>
		private bool _isResourceDownloaded;
		/// <summary>
		/// Set on suspend and cleared by onConnectionRestored and reset. While it is set,
		/// onConnectionClosed restarts the game instead of showing a dialog.
		/// </summary>
		private bool _isReawakening;
		/// <summary>
		/// Server file list accepted by the resource verifier. It feeds removeObsoleteFiles, the
		/// bundles downloader revision map and the per-bundle progress tracking.
		/// </summary>
		private List<BulkDownloaderTask> _filteredFiles;
		/// <summary>
		/// The "type" value from the lobby config. Once set, it overrides the locally configured
		/// name in serverConfigurationName.
		/// </summary>
		private string _currentServerConfiguration;
		/// <summary>
		/// Starts at construction time, so a resume without a prior suspend measures from when the
		/// controller was built.
		/// </summary>
		private DateTime _timeOnSuspend = DateTime.Now;
		/// <summary>
		/// Bundles of the current part that need a network download; a subset of the keys in
		/// _currentLoadedBundles.
		/// </summary>
		private List<BulkDownloaderTask> _currentDownloadedBundles = new List<BulkDownloaderTask>();
		/// <summary>
		/// Each bundle of the current part mapped to its last reported progress fraction (0 to 1).
		/// The values weight file sizes in bundlesLoadProgress.
		/// </summary>
		private Dictionary<BulkDownloaderTask, float> _currentLoadedBundles = new Dictionary<BulkDownloaderTask, float>();

		/// <summary>
		/// All dependencies are stored before init runs, so event subscriptions and the quest
		/// controller are live as soon as construction returns.
		/// </summary>
		public GameController (
			Core.IEventDispatcher dispatcher,
			ILog log,
			IGameModel gameModel,
			Server.IServer server,
			IPlayerState playerState,
			Core.ISettings settings,
			Data.Settings.IGameSettings gameSettings,
			IWritableStorage storage,
			IScreenManager screenManager,
			Data.ILocalization localization,
			Platform.IResourceManager resourceManager,
			IResourceDownloader resourceDownloader,
			ISmartFactory<IBulkDownload> downloaderFactory,
			Platform.SocialStuff.IAuthenticationProvider socialAuthentication,
			ISmartFactory<IBulkDownloadTaskDownloader> taskDownloaderFactory,
			ISmartFactory<IRemoteState> remoteStateFactory,
			GameGUI.IGUIManager guiManager,
			IGameEffects gameEffects,
			IGUIAnimation guiAnimation,
			IHomeThreadHelper homeThread,
			IUserIdentification userIdentification,
			IClientWithUI clientWithUI,
			IAssetsCatalogue assetsCatalogue,
			Game.Quest.IQuestController questController,
			ISmartFactory<IJsonHttpClient> jsonHttpClientFactory,
            IWritableStorage writableStorage,
			Platform.App.IApplicationBehaviour applicationBehavior,
			IPoolObjectsSaver poolObjectsSaver,
			IGUILoader guiLoader,
			IAsyncHttpClient httpClient,
			Platform.AssetBundles.IBundlesDownloader bundlesDownloader,
			ISimpleLibrary<GOMissionTemplate> missionLibrary,
			IJsonToDictionary serializer,
			IIoC ioc,
			IStat stat,
			IGameEffects effects,
			Game.Notifications.IGameNotifications gameNotifications
        )
		{
			_dispatcher = dispatcher;
			_log = log;
			_storage = storage;
			_gameModel = gameModel;
			_server = server;
			_playerState = playerState;
			_settings = settings;
			_gameSettings = gameSettings;
			_screenManager = screenManager;
			_localization = localization;
			_resourceManager = resourceManager;
			_resourceDownloader = resourceDownloader;
			_taskDownloaderFactory = taskDownloaderFactory;
			_downloaderFactory = downloaderFactory;
			_guiManager = guiManager;
			_gameEffects = gameEffects;
			_guiAnimation = guiAnimation;
			_homeThread = homeThread;
			_clientWithUI = clientWithUI;
			_writableStorage = writableStorage;
			_applicationBehavior = applicationBehavior;
			_poolObjectsSaver = poolObjectsSaver;
			_guiLoader = guiLoader;
			_bundlesDownloader = bundlesDownloader;
			_missionLibrary = missionLibrary;
			_ioc = ioc;
			_stat = stat;
			_effects = effects;
			_gameNotifications = gameNotifications;
			_socialAuthentication = socialAuthentication;
			_userIdentification = userIdentification;
			_remoteStateFactory = remoteStateFactory;
			_assetsCatalogue = assetsCatalogue;
			_jsonHttpClientFactory = jsonHttpClientFactory;
			_questController = questController;
			_httpClient = httpClient;
			_serializer = serializer;

			init();
		}

		/// <summary>
		/// These properties are filled by the social application callback in
		/// prepareResourcesCoroutine. A null result sets them to null, 0, "WW" or false.
		/// </summary>
		public string userId { get; private set; }
		public string version{ get; private set; }
		public int sessionNumber{ get; private set; }
		public string userCountry{ get; private set;}
		public string currentBundlesPart { get; private set; }
		public int paidType { get; private set; }
		public long regDate { get; private set; }
		public long nowDate { get; private set; }
		public bool subscriptionAvailable { get; private set; }

		/// <summary>
		/// Returns null until the player has made a choice (pushInitialize), and the stored choice
		/// after that. The setter reads value.Value, so assigning null throws
		/// InvalidOperationException; only true or false can be set.
		/// </summary>
		public bool? pushNotificationAvailability {
			get {
				if (!_gameSettings.settings.pushInitialize)
					return null;
				return _gameSettings.settings.pushNotifications;
			}
			set {
				_gameSettings.settings.pushInitialize = true;
				_gameSettings.settings.pushNotifications = value.Value;
				// Enabling registers for notifications. Disabling unregisters and also cancels
				// every scheduled local notification.
				if (value.Value)
					_gameNotifications.register();
				else {
					_gameNotifications.unregister();
					_gameNotifications.cancelAllLocalNotifications();
				}
			}
		}

		/// <summary>
		/// Before the lobby config has loaded, the name comes from local settings; afterwards the
		/// lobby's "type" is used.
		/// </summary>
		public string serverConfigurationName {
			get {
				if (string.IsNullOrEmpty(_currentServerConfiguration))
					return _settings.serverConfigurationName;
				else
					return _currentServerConfiguration;
			}
		}

		public bool isProdServer()
		{
			return serverConfigurationName == "production";
		}

		/// <summary>
		/// Matches case-insensitively: "Dev-EU" and "QA" both count, but "qa2" does not, because
		/// the qa test needs an exact match after lowercasing.
		/// </summary>
		public bool isDevServer() {
			var serverType = serverConfigurationName.ToLower();

			return serverType.Contains("dev") || serverType == "qa";
		}

		public bool isAutoServer()
		{
			return serverConfigurationName == "auto-server";
		}

		/// <summary>
		/// The controller shuts down first, removing its listeners before the log and server are
		/// closed underneath them.
		/// </summary>
		void onApplicationQuitHandler()
		{
			_log.Log(LogTag, "Application quit.");
			shutdown();
			_log.shutdown();
			_server.shutdown();

			// helpshift applies all user settings on application quit so we need to call it here
			Helpshift.HelpshiftSdk hsInstance = Helpshift.HelpshiftSdk.getInstance();
			if (hsInstance != null)
				hsInstance.onApplicationQuit();
		}

		/// <summary>
		/// Records when the app was suspended and marks the session as reawakening, so a connection
		/// close during resume triggers a quiet restart.
		/// </summary>
		void onApplicationSuspendHandler()
		{
			_log.Log(LogTag, "onApplicationSuspendHandler");
			_timeOnSuspend = DateTime.Now;
			_log.LogFormat(LogTag, "Suspend time: {0}", _timeOnSuspend.ToLongTimeString());
			_isReawakening = true;
		}

		void onApplicationResumeHandler()
		{
			_log.Log(LogTag, "onApplicationResumeHandler");
			restoreConnectionAfterResume();
		}

		/// <summary>
		/// Resume has three outcomes. Example: suspended for 150.7 s, which is over 120, so a hard
		/// restart is logged with 150. Within the limit, an inactive main server restarts the game
		/// unless resources are still being prepared. Otherwise the controller listens for
		/// ConnectionRestored and, if the server is active, sends a UI-blocking ping. A reply runs
		/// onConnectionRestored and a failure runs onConnectionClosed.
		/// </summary>
		public void restoreConnectionAfterResume()
		{
			var suspendTime = (DateTime.Now - _timeOnSuspend).TotalSeconds;
			if(suspendTime > TimeoutTime)
			{
				_log.LogFormat(LogTag,"Suspend time: {0}s", suspendTime.ToString());
				restartTheGame(true, "after_resume", (int)suspendTime);
				return;
			}
			if (!_server.isMainServerActive() && !_preparingResources)
			{
				restartTheGame(true, "after_resume_server_not_active");
				return;
			}

			_dispatcher.addEventListener("XConnection.ConnectionRestored", onConnectionRestored);
			if (_server.isMainServerActive())
				_clientWithUI.sendWithUIBlock(new Data.Server.Game.SMPing(),
				                              (string name, Dictionary<string, object> data) => { onConnectionRestored(); },
				                              (string h) => { onConnectionClosed(null); },
				                              false);
		}

		/// <summary>
		/// Reuses a splash screen already in the scene and loads a new one only if none exists.
		/// </summary>
		SplashScreen showSplashScreen() {
			var screen = SceneUtils.objectOfType<SplashScreen> ();
			if (screen == null) {
				screen = loadSplashScreen ();
			}
			return screen;
		}

		SplashScreen loadSplashScreen()
		{
			// Instantiates the SplashScreen prefab, found by the type's name in the "GUI" group,
			// under the global canvas.
			return _guiLoader.load(typeof(SplashScreen).Name, "GUI", GUICanvasGlobalContainer.globalCanvas.transform).GetComponent<SplashScreen>();
		}

		/// <summary>
		/// The default parameter lets this serve both as a dispatcher listener and as a direct ping
		/// callback. Removing the listener here stops a later restore event from running it again.
		/// The splash is kept while a bundle download is in progress.
		/// </summary>
		void onConnectionRestored(object x = null)
		{
			_log.Log(LogTag, "onConnectionRestored");
			_isReawakening = false;
			_gameEffects.unblockInput();
			_dispatcher.removeEventListener("XConnection.ConnectionRestored", onConnectionRestored);

			var screen = SceneUtils.objectOfType<SplashScreen> ();
			if (screen != null && !_isResourceDownloaded) {
				GameObject.Destroy(screen.gameObject);
			}
		}

        /// <summary>
        /// Connection-quality changes are not shown while a splash screen is up or a UI-blocking
        /// request is pending. Otherwise the inverted flag reports a bad connection.
        /// </summary>
        void onBadConnectionHandler(bool goodConnection, string sender)
        {
            var screen = SceneUtils.objectOfType<SplashScreen>();
            if (screen != null || _clientWithUI.pendingOperation)
                return;

            _gameEffects.badConnection(!goodConnection, sender);
		}

        /// <summary>
        /// Subscribes to connection, mission and game-start events and to application quit, suspend
        /// and resume, then creates quest state and applies the saved audio settings.
        /// </summary>
        void init()
        {
            _dispatcher.addEventListener("XConnection.AuthenticationFailed", onAuthenticationFailed);
            _dispatcher.addEventListener("XConnection.Error", onServerError);
            _dispatcher.addEventListener("PiratesServer.ConnectionError", onConnectionClosed);
            _dispatcher.addEventListener("PiratesServer.ConnectionClosed", onConnectionClosed);
            _dispatcher.addEventListener("mission_loaded", showDirectMessages);
            _dispatcher.addEventListener("game_start_received", onGameStarted);
            _dispatcher.addEventListener("game_start_error", onGameStartedError);
			_applicationBehavior.onQuit += onApplicationQuitHandler;
			_applicationBehavior.onSuspend += onApplicationSuspendHandler;
			_applicationBehavior.onResume += onApplicationResumeHandler;

			_questController.init(new Game.Quest.QuestActionsFactory());

            // Create remote state if enabled
            if (_settings.localSettings.remoteStateEnabled)
            {
                _remoteState = (IRemoteState)_remoteStateFactory.create();
                _remoteState.connect(_settings.localSettings.remoteStateHost);
            }

			// Removing the handler before adding it keeps one subscription even if init runs again
			// against the same server instance.
			_server.connectionStateCallback -= onBadConnectionHandler;
			_server.connectionStateCallback += onBadConnectionHandler;

			// Volume is either full (1) or muted (0); no intermediate level comes from settings
			// here.
			AudioHelper.changeMusicVolume (_gameSettings.settings.music_enabled ? 1 : 0);
			AudioHelper.changeSFXVolume (_gameSettings.settings.sound_fx_enabled ? 1 : 0);
        }

        /// <summary>
        /// Removes the dispatcher and application handlers listed here, then shuts down the quest
        /// controller, disposes the game model and resource downloader, and stops remote state if
        /// it was created.
        /// </summary>
        public void shutdown()
        {
            _log.Log(LogTag, "Shutdown.");
            _dispatcher.removeEventListener("XConnection.AuthenticationFailed", onAuthenticationFailed);
            _dispatcher.removeEventListener("XConnection.Error", onServerError);
            _dispatcher.removeEventListener("PiratesServer.ConnectionError", onConnectionClosed);
            _dispatcher.removeEventListener("PiratesServer.ConnectionClosed", onConnectionClosed);
            _dispatcher.removeEventListener("game_start_received", onGameStarted);
            _dispatcher.removeEventListener("game_start_error", onGameStartedError);
            _applicationBehavior.onQuit -= onApplicationQuitHandler;
            _applicationBehavior.onSuspend -= onApplicationSuspendHandler;
            _applicationBehavior.onResume -= onApplicationResumeHandler;
			_questController.shutdown();
			_gameModel.Dispose();
			_resourceDownloader.Dispose();
            if (_remoteState != null)
                _remoteState.shutdown();
        }

		/// <summary>
		/// Prepares for a fresh session. Clearing the flags lets a new fatal dialog appear, and
		/// removing the IoC registrations makes those services be built again when next requested.
		/// The quest controller is reinitialised with a new actions factory after its shutdown.
		/// </summary>
		public void reset()
		{
			_isReawakening = false;
			_fatalErrorShown = false;

			_playerState.setInit(false);
			TheGame.ioc.getClass<IUsersLibrary>().clear();
			TheGame.ioc.getClass<INodeModelsCacheManager>().clearCache();
			_ioc.remove<IRecompenseAccruer>();
			_ioc.remove<IGUINotificationAggregator>();
			_ioc.remove<INotificationQueue>();
			ICooldownsUpdateModel cooldown = TheGame.ioc.getClass<ICooldownsUpdateModel>();
			cooldown.restart();
			_gameModel.restart();

			var settings = TheGame.ioc.getClass<Data.Settings.IGameSettings>().settings;
			Platform.SocialStuff.IAuthenticationProvider ap = TheGame.ioc.getClass<Platform.SocialStuff.IAuthenticationProvider>();
			// Re-authenticates with the social provider only when settings say the player should
			// be asked.
			if (settings.googlePlayAskAuth) {
				ap.authenticate (null);
			}

			_questController.shutdown();
			_questController.init(new Game.Quest.QuestActionsFactory());
		}

		public void restartTheGame(bool isHardReconnect, string reasone, int suspendTime = 0)
		{
			// The reconnect statistic is sent before the server connection closes.
			sendReconnect(isHardReconnect, reasone, suspendTime);
			GameGUI.StatsPanel panel = SceneObjects.StatsPanel.instance;
			if (panel != null)
				panel.gameObject.SetActive(false);
			_server.close();
			// setScreen must be the last statement, because it causes current controller to shutdown
			_screenManager.setScreen("bootstrap", string.Empty);
		}

		/// <summary>
		/// Starts the whole startup sequence as a coroutine on the home thread and returns at once.
		/// </summary>
		public void connect()
		{
			_homeThread.executeCoroutine(prepareResourcesCoroutine());
		}

		public void quit()
		{
			Application.Quit();
		}

		public bool isGameOnPause()
		{
			return _guiManager.isGameOnPause();
		}

		/// <summary>
		/// Plain prefix match with StartsWith, so "localsave/a.json" matches, and so does "logs/x"
		/// because it begins with "log".
		/// </summary>
		bool importantFile(string localPath)
		{
			for (int i = 0; i < ImportantPaths.Length; i++)
			{
				if (localPath.StartsWith(ImportantPaths[i])) return true;
			}
			return false;
		}

		/// <summary>
		/// Used by the resource verifier to decide whether a local file is current. A missing file
		/// counts as bad; otherwise the MD5 string from Common.Utils is compared exactly with the
		/// server checksum.
		/// </summary>
		bool goodFile(string filePath, string checksum)
		{
			byte[] file = _storage.readFile(filePath);
			return file != null && checksum == Common.Utils.MD5(file);
		}

		/// <summary>
		/// Returns the part of the lobby host before the position that Common.Utils.lastIndexOf
		/// finds for '.' with argument 2, or an empty string when that position is -1.
		/// </summary>
		static string getServerType(string lobbyUrl)
		{
			Uri url = new Uri(lobbyUrl);
			string host = url.Host;
			int pos = Common.Utils.lastIndexOf(host, '.', 2);
			if (pos == -1) return string.Empty;
			return host.Substring(0, pos);
		}

		/// <summary>
		/// Startup pipeline: lobby config, server settings, social credentials, dictionary
		/// verification, ban check, file cleanup, data reload, then the three bundle parts and
		/// server authentication. Each network failure shows one fatal dialog and stops the
		/// coroutine.
		/// </summary>
		IEnumerator prepareResourcesCoroutine()
		{
			_preparingResources = true;
			// Clears any active path left from a previous session before lobby work begins.
			_server.reconnectPath("");

			// Captured once at the start; if no splash exists yet, the base and GUI bundle parts
			// later run with a fader.
			var splashScreen = SceneUtils.objectOfType<SplashScreen> ();

			// GET config from lobby
			var client = (IJsonHttpClient)_jsonHttpClientFactory.create ();
			var serverSettings = _settings.getServerSettings ();
			Data.Settings.PiratesServerSettings.Configuration currentConfiguration;
			if (serverSettings.servers.TryGetValue (serverConfigurationName, out currentConfiguration))
			{
				// A stored configuration is cloned, so the URL changes made below do not alter the
				// entry kept in server settings.
				currentConfiguration = currentConfiguration.clone ();
			}
			else
				currentConfiguration = _settings.getFirstConfiguration ();
			_settings.serverConfiguration = currentConfiguration;

			string fileListLink = currentConfiguration.dataServerURL + VersionsFilePath;

			var serverId = currentConfiguration.serverId;

			// Two-step lookup: the lobby's config endpoint returns a "config" URL, and that URL is
			// then fetched for the actual configuration.
			yield return client.get (currentConfiguration.lobbyServerURL+"config/" + serverId);

			if (!client.waitDone() || !client.hasGoodResult)
			{
				_log.LogError(LogTag, "connection with lobby server is failed with " + client.errorDetails);
				// Connection errors and other failures differ only in the first message key shown.
				if (client.isConnectionError()) {
					showSingleFatalErrorDialog(new string[] { "error/lobby_connection_error", "message/check_internet"  });
				} else {
					showSingleFatalErrorDialog(new string[] { "error/cant_load_server_config", "message/check_internet" } );
				}
				yield break;
			}

			var configPath = client.getResult ()["config"].ToString ();
			_log.LogErrorFormat (LogTag, "configPath {0}", configPath);

			yield return client.get (configPath);

			if (!client.waitDone() || !client.hasGoodResult)
			{
				_log.LogError(LogTag, "get config is failed with " + client.errorDetails);
				if (client.isConnectionError()) {
					showSingleFatalErrorDialog(new string[] { "error/lobby_connection_error", "message/check_internet"  });
				} else {
					showSingleFatalErrorDialog(new string[] { "error/cant_load_server_config", "message/check_internet"  });
				}

				yield break;
			}

			var config = client.getResult ();
			var conn = (Dictionary<string, object>)config ["connections"];
			_currentServerConfiguration = (string)config ["type"];

			var overridenServer = currentConfiguration.existOverride;
			currentConfiguration.mainServerUrl = overridenServer ? currentConfiguration.mainServerUrl : ((string)conn ["game"])+"/connection";
			currentConfiguration.additionalServersUrl = overridenServer ? currentConfiguration.additionalServersUrl : ((Dictionary<string, object>)conn).Values.OfType<string>().ToArray();
			currentConfiguration.lobbyServerURL = currentConfiguration.lobbyServerURL+"/";
			_settings.serverURL = currentConfiguration.mainServerUrl;
			_settings.additionalServersUrl = currentConfiguration.additionalServersUrl;
			// Settings are loaded before the social request, so their values are available to
			// everything that follows.
			yield return client.get (currentConfiguration.lobbyServerURL+"settings/" + serverId);

			if (!client.waitDone() || !client.hasGoodResult)
			{
				_log.LogError(LogTag, "get settings is failed with " + client.errorDetails);
				showSingleFatalErrorDialog(new string[] { "error/cant_load_server_config", "message/check_internet" });
				yield break;
			}

			var settingJSON = client.getResult ();
			_gameSettings.load(settingJSON);

			// Try to authenticate on Pi2-Cc server
			_server.connectionTimeout = SocialAuthenticationTimeout;

			// Lets the coroutine yield until one of the two social callbacks fires; both callbacks
			// signal it.
			var waitForSocialApplication = new WaitForSignal();

			Server.Rpc.SocialApplication socialApplication = null;

			_server.socialApplication((Server.Rpc.SocialApplication result)=>{

				socialApplication = result;

				userId = result == null ? null : result.userId.ToString();
				version = result == null ? null : result.version;
				sessionNumber = result == null ? 0 : result.sessionNumber;
				// regdate and nowdate may arrive as a numeric string, int or long; any other type
				// yields 0. A non-numeric string makes long.Parse throw FormatException.
				regDate = result == null ? 0 : result.regdate is string ? long.Parse(result.regdate as string) : result.regdate is int ? (int)result.regdate : result.regdate is long ? (long)result.regdate : 0;
				nowDate = result == null ? 0 : result.nowdate is string ? long.Parse(result.nowdate as string) : result.nowdate is int ? (int)result.nowdate : result.nowdate is long ? (long)result.nowdate : 0;
				paidType = result == null ? 0 : (result.paidType);
				userCountry = result == null ? "WW" : result.userCountry;
				subscriptionAvailable = result == null ? false : result.subscriptionAvailable;
				// The lines below read result only when it is not null, so signal is always
				// reached.
				if (result != null)
					InitStatHelper.addAdditionalFields(userId, result.sessionNumber + 1, result.regdate, result.partner, result.login_partner, _settings.localSettings.clientVersion);
				InitStatHelper.sendEvent(InitStatHelper.InitStep.run_step_client_application, "status/pd", "rcpt");

	            if (result != null && result.survival_user)//sending event, because Server.IResourceVerifier create after ping server
                    _dispatcher.executeEvent("custom_thirdparty_events", "expected_loyal");

				waitForSocialApplication.signal ();
			}, (string error) =>{
				InitStatHelper.sendEvent(InitStatHelper.InitStep.run_step_client_application, "status/pd", "fail", "error/s", error);
                // Error "101" shows the maintenance dialog; any other code goes through the
                // authentication-failed dialog.
                if (error == "101")
                    showSingleFatalErrorDialog(new string[] { "error/maintenance" });
                else
				    onAuthenticationFailed (null);
				_log.LogErrorFormat (LogTag, "Social authentication error: {0}", error);
				waitForSocialApplication.signal ();
			});

			// Add local files
			var localFiles = FileUtility.filesTree(_writableStorage, string.Empty)
			                         .ConvertAll((string x) => { return FileUtility.toUnixPath(FileUtility.pathRelativeTo(x, _writableStorage.writablePath)); })
			                         .FindAll((string x) => { return !importantFile(x); });

			//download dictionaries
			_fatalErrorShown = false;

			yield return waitForSocialApplication; //  We need socialApplication to get URL for AB dict

			string abTestPath = socialApplication == null ? null : socialApplication.abTestPath;
			var downloadDataTask = new WaitForSignal ();
			const string defaultDict = DataPathOnServer + "|" + "/dict.{0}.json";

			// Used as a breakable block: every path ends in break, so the body runs exactly once.
			while (true)
			{
				string resourceSource;
				string fileList;
				string filterPath;
				string defaultFile;

				// AB mode takes the archive and file list from the AB test server and filters by
				// "dict.zip|" plus the formatted AB path. Default mode uses the data server and
				// the default dictionary filter.
				if (abTestPath != null)
				{
					resourceSource = FileUtility.combinePaths (serverSettings.abTestServerURL, DictArchivePathOnServer);
					fileList = FileUtility.combinePaths (serverSettings.abTestServerURL, VersionsFilePath);
					filterPath = ABTestDictName + "|" + string.Format (ABTestPathTemplate, abTestPath);
					defaultFile = string.Empty;
				} else {
					resourceSource = FileUtility.combinePaths (currentConfiguration.dataServerURL, DictArchivePathOnServer);
					fileList = fileListLink;
					filterPath = defaultDict;
					defaultFile = "/dict.{0}.json";
				}

				// The file list is fetched as JSON and passed to the verifier as text. An empty
				// response counts as "nothing to check" and breaks out after signalling
				// downloadDataTask.
				var bulkDownloaderTask = new Server.Auxiliary.BulkDownloaderTask (fileList, "XXX");
				var bulkDownloadClient = (IJsonHttpClient)_jsonHttpClientFactory.create ();
				yield return bulkDownloadClient.get (bulkDownloaderTask.url);

				var timeout = (IWaitWithTimeout)bulkDownloadClient;
				// A request that does not finish shows a fatal dialog and leaves the block.
				if (!timeout.waitDone()) {
					if (bulkDownloadClient.isConnectionError ()) {
						showSingleFatalErrorDialog (new string[] { "error/lobby_connection_error", "message/check_internet" });
					} else {
						showSingleFatalErrorDialog (new string[] { "error/cant_load_server_config", "message/check_internet" });
					}
					break;
				} else if(bulkDownloadClient.hasResult == false) {
					InitStatHelper.sendEvent(InitStatHelper.InitStep.run_step_client_check, StatFieldName.files_count, 0);
					InitStatHelper.sendEvent(InitStatHelper.InitStep.run_step_client_check, "status/pd", "dl_finish");
					_filteredFiles = new List<BulkDownloaderTask>();
					downloadDataTask.signal();
					break;
				}

				string[] resourceSources, resourceSourceFilePaths, resourceSourceHttpHeaders;
				Dictionary<string, string> resourceSourcesDefaults;
				// AB mode passes no remote sources, only the local source record, and maps the AB
				// path to the archive name. Default mode passes the archive URL, maps "dict" to
				// "dict.zip|dict" and sends the localization key as Accept-Language.
				if(abTestPath != null) {
					resourceSources = new string[0];
					resourceSourceFilePaths = new string[1]{ FileUtility.combinePaths(_writableStorage.writablePath, ResourcesSourceFilePath) };
					resourceSourcesDefaults = new Dictionary<string, string>{{ abTestPath, ABTestDictName }};
					resourceSourceHttpHeaders = new string[0];
				} else {
					resourceSources = new string[] { resourceSource };
					resourceSourceFilePaths = new string[0];
					resourceSourcesDefaults = new Dictionary<string, string> { { "dict", "dict.zip|dict" } };
					resourceSourceHttpHeaders = new string[] { "Accept-Language: " + _localization.key };
				}

				IResourceVerifier verifier = (IResourceVerifier)TheGame.ioc.create(typeof(IResourceVerifier));
				// onDone stores the accepted file list and releases the wait. onError logs and
				// shows the resource-check-failed dialog.
				verifier.goodFile = goodFile;
				verifier.initByJsonString(bulkDownloadClient.textResult, resourceSources, resourceSourceFilePaths, filterPath, resourceSourcesDefaults, defaultFile, resourceSourceHttpHeaders);
				verifier.onDone = (x) => { _filteredFiles = x; downloadDataTask.signal(); };
				verifier.onError = (x) => { Flogs.SendToFlog(Flogs.Type.Error, "ResourceDownload", new []{ "ResourceDownload", x } ); onResourceCheckFailed(); };
				break;
			}

			// Polls once per frame until the verifier finishes.
			while(!downloadDataTask.completed)
			{
				yield return null;
			}

			yield return waitForSocialApplication;

			// Without a social application there are no credentials to authenticate with, so the
			// coroutine ends after clearing the preparing flag.
			if (socialApplication == null)
			{
				_preparingResources = false;
				yield break;
			}

			// Re-checked every frame. Example: a ban expiring 60 s from now keeps the loop running
			// about 60 s, then startup continues. A permanent ban never leaves the loop, and only
			// the dialog's restart button moves on. The dialog itself appears once because of
			// _fatalErrorShown.
			while(checkBan(socialApplication.banExpireAt, socialApplication.banIsPermanent, socialApplication.userBanReason)){
				yield return null;
			}
			_preparingResources = false;
			// Store source info
			if (abTestPath == null)
			{
				var sourceInfo = new Dictionary<string, object>
				{
					{ "resource_default", defaultDict },
					{ "ts", Common.Utils.unixTimestampUTC() },
	            	{ "language", _localization.key }
				};

				yield return _storage.writeFileAsync(ResourcesSourceFilePath, Encoding.UTF8.GetBytes(_serializer.serialize(sourceInfo)));

				if (_loadingProgressBar != null)
				{
					_loadingProgressBar.secondValue = 0.5f;
				}

				onBulkDownloadProgress(0);
			}
            Game.Stat.InitStatHelper.sendEvent(Game.Stat.InitStatHelper.InitStep.run_step_client_bundles);

			// In default mode both roots are DataPathOnServer; in AB mode files under either the
			// default or the AB path are kept.
			removeObsoleteFiles(DataPathOnServer, abTestPath ?? DataPathOnServer);

			// AB mode wipes writable storage except localsave folders before the data is reloaded.
			if(abTestPath != null)
			{
				cleanDicts();
			}

			// Keys drop the leading slash, so "/bundles/ui" becomes "bundles/ui". ToDictionary
			// throws ArgumentException if two tasks map to the same key.
			_bundlesDownloader.init(_filteredFiles.ToDictionary(x => x.fileName.TrimStart('/'), x => x.fileRevision));
			reloadData();

			// Chain order is base, then the game part (""), then "GUI". Server time, ping,
			// reconnect path and authentication happen after base; the bundle context is applied
			// and products refreshed only after GUI. The base and GUI parts use a fader only when
			// no splash existed at the start.
			downloadBundles("base", () => {
				_isResourceDownloaded = false;
				_serverTime.instance.initServerTimestamp(socialApplication.time);
				InitStatHelper.sendEvent(InitStatHelper.InitStep.run_step_server_time);

				//ServerJSONExchange.init(); // stands nowhere; nothing in the code shows what it set up
				_server.requestPing();
               
                _server.reconnectPath(socialApplication.activePath);
                if (_settings.localSettings.remoteStateEnabled)
                    _remoteState.monitor(socialApplication.userId.ToString(), socialApplication.activePath);
				_server.authenticate(
					new Server.XConnection.CredentialsInfo(
						socialApplication.userId,
						socialApplication.mac,
						socialApplication.noncestr,
						socialApplication.timestamp,
						socialApplication.userType,
						socialApplication.subscriptionAvailable
					)
				);
				// Built now from the social data but assigned to the resource manager only after
				// the GUI part has loaded.
				AssetBundles.BundlesContext bundleContext = new AssetBundles.BundlesContext(socialApplication.modelsInfo, socialApplication.layerNames, socialApplication.encryptKey);
				//ресурсы для игры
				downloadBundles("", () => {
					//ресурсы для GUI
					downloadBundles("GUI", () => {
						_resourceManager.bundleContext = bundleContext;
						updatePurchaseProducts ();
					}, () => { onBulkDownloadFailed("GUI"); }, !splashScreen, true);
				}, () => { onBulkDownloadFailed("game"); }, false, true);
			}, () => { onBulkDownloadFailed("base"); }, !splashScreen);
		}

		/// <summary>
		/// Returns true and shows the ban dialog while the ban is permanent or its expiry is later
		/// than server time. The localized text is formatted with {0} as the localized reason and
		/// {1} as the remaining time, or the permanent-ban text.
		/// </summary>
		bool checkBan(long banExpireAt, bool banIsPermanent, string banReason){
			if (banIsPermanent || _serverTime.instance.nowTimestamp < banExpireAt)
			{
				var errorKey = "dialog/message/description/user_is_banned_detailed";
				var description = _localization.localizedOrKey (errorKey);
				string expirationDate = string.Empty;
				if (banIsPermanent)
				{
					expirationDate = _localization.localizedOrKey("dialog/message/description/ban_time_permanent");
				}
				else
				{
					var timeToEnd = Utils.unixTimeStampToDateTime(banExpireAt) - _serverTime.instance.now;
					expirationDate = TimeFormatter.formatTimeOneWord(timeToEnd);
				}

				var reasonKey = _localization.localizedOrKey(string.Format("dialog/message/description/ban_reason/{0}", banReason)); 
				description = string.Format(description, reasonKey, expirationDate);
				showSingleFatalErrorDialog( new string[] { description }, errorKey );
				return true;
			}
			return false;
		}
		/// <summary>
		/// Keeps tasks whose names start with any of the given folders. Under "/l10n/" only files
		/// whose names contain the current or default locale string survive. Example: with "en"
		/// current and "en" default, "/l10n/en.json" is kept and "/l10n/de.json" is dropped.
		/// </summary>
		static List<BulkDownloaderTask> allowedPathAndCurrentLocale(List<BulkDownloaderTask> filteredFiles, List<string> resourceFoldersNames)
		{
			var currentLocale = TheGame.ioc.getClass<IPlatformStuff>().getCurrentLocale(); 
			var defaultLocale = TheGame.ioc.getClass<IPlatformStuff>().getDefaultLocale();

			var newList  = BulkDownloaderTaskFilter.filter (filteredFiles, (BulkDownloaderTask task)=>{
				var fileName = task.fileName;
				return Common.Utils.startsWith (fileName, resourceFoldersNames) && ( !fileName.StartsWith("/l10n/") || fileName.Contains(currentLocale) || fileName.Contains(defaultLocale) );
			});
			return newList;
		}

		/// <summary>
		/// With no AB path, the list is returned unchanged. Otherwise each file under the AB path
		/// is turned into a local path with the prefix removed, and every non-AB task whose name
		/// contains "/" plus that local path is dropped, so the AB version replaces the default
		/// one.
		/// </summary>
		List<BulkDownloaderTask> filterABTestFiles(List<BulkDownloaderTask> files, string abTestPath)
		{
			if (string.IsNullOrEmpty(abTestPath))
			{
				return files;
			}

			// Include dictionary from different path
			var result = new List<BulkDownloaderTask>(files);
			var transformPath = new Dictionary<string, string> { { abTestPath, string.Empty } };
			var transformedPathFiles = BulkDownloaderTaskFilter.filterStartWith(files, abTestPath);
			for (int i = 0; i < transformedPathFiles.Count; ++i)
			{
				string localFilePath = TaskUtils.transformToLocalPath(transformedPathFiles[i].fileName, transformPath);
				result.RemoveAll((task) => { return (!task.fileName.Contains(abTestPath)) && (task.fileName.Contains("/" + localFilePath)); } );
			}
			return result;
		}


		/// <summary>
		/// Deletes every non-important local file that has no match among the server files under
		/// either root. Server names are made relative to both roots so they compare directly with
		/// local paths. An empty server list deletes every non-important local file.
		/// </summary>
		void removeObsoleteFiles(string dictPath, string abTestPath)
		{
			//старые файлы
			var serverFiles = _filteredFiles.FindAll((BulkDownloaderTask x) => 
			        { 
					return FileUtility.isPathRelativeTo(x.fileName, dictPath) || FileUtility.isPathRelativeTo(x.fileName, abTestPath); 
				}
			).ConvertAll((BulkDownloaderTask x) =>
			{
				return FileUtility.pathRelativeTo(FileUtility.pathRelativeTo (x.fileName, dictPath), abTestPath);
			});

			var localFiles = FileUtility.filesTree(_writableStorage, string.Empty)
				.ConvertAll((string x) => { return FileUtility.toUnixPath(FileUtility.pathRelativeTo(x, _writableStorage.writablePath)); })
					.FindAll((string x) => { return !importantFile(x); });

			List<string> removingFiles = new List<string>();
			int countLocalFiles = localFiles.Count;
			int countServerFiles = serverFiles.Count;
			for (int i = 0; i < countLocalFiles; i++)
			{
				string file = localFiles[i];
				bool needDelete = false;
				// The first half of local files scans the server list forwards and the second half
				// backwards. Only the scan order changes; each file is still checked against the
				// whole list.
				if (i < countLocalFiles / 2)
				{
					for (int j = 0; !needDelete && j < countServerFiles; j++) needDelete |= (string.CompareOrdinal(serverFiles[j], file) == 0);
				}
				else
				{
					for (int j = countServerFiles - 1; !needDelete && j >= 0; j--) needDelete |= (string.CompareOrdinal(serverFiles[j], file) == 0);
				}
				if (!needDelete) removingFiles.Add(file);
			}
			for (int i = 0; i < removingFiles.Count; i++) _writableStorage.removeFile(removingFiles[i]);
		}

		/// <summary>
		/// Runs after the file set changes. The booster screen model is removed so it is rebuilt,
		/// and libraries, the assets catalogue and localization are refreshed before the game model
		/// loads its data from them.
		/// </summary>
		void reloadData()
		{
			_ioc.remove<IBoosterScreenModel>();
			_ioc.forAll<ISimpleLibrary>((ISimpleLibrary library)=>{
				library.update();
			});

			_assetsCatalogue.read();
			_localization.update(false);
			_gameModel.loadGameData();
		}

		/// <summary>
		/// Runs the part download as a home-thread coroutine; the result arrives only through
		/// onDone or onError.
		/// </summary>
		public void downloadBundles(
			string bundlesPart,
			Action onDone,
			Action onError,
			bool showFader = true,
			bool removeSplashScreenAfterDownload = false)
		{			
			_homeThread.executeCoroutine(downloadBundlesCoroutine(
				bundlesPart,
				onDone,
				onError,
				showFader,
				removeSplashScreenAfterDownload));
		}

		/// <summary>
		/// A part with zero bundles skips downloading but still reports statistics and calls
		/// onDone. On error only onError runs, and it may be null. onDone is called without a null
		/// check, so callers must supply it.
		/// </summary>
		IEnumerator downloadBundlesCoroutine(
			string bundlesPart,
			Action onDone,
			Action onError,
			bool showFader,
			bool removeSplashScreenAfterDownload)
		{
			var bundlesCount = _bundlesDownloader.loadBundlesPart(bundlesPart);
			var splashScreen = SceneUtils.objectOfType<SplashScreen>();
			// Visibility before the download decides later whether a splash loaded here should be
			// removed.
			var splashScreenVisibility = splashScreen != null;

			if(bundlesCount != 0)
			{
                _isResourceDownloaded = true;
                if (splashScreen == null)
                {
                    splashScreen = loadSplashScreen();
                }
				_bundlesDownloader.onProgress += bundlesLoadProgress;
				_currentDownloadedBundles.Clear();
				_currentLoadedBundles.Clear();
				var loadedFiles = _bundlesDownloader.filesToLoad;
				var downloadedFiles = _bundlesDownloader.downloadedFiles;
				if (_filteredFiles != null)
				{
					for (int i = 0; i < loadedFiles.Count; i++)
					{
						// Maps the downloader's file names to tasks by substring match and takes
						// the first task that matches.
						var bundle = _filteredFiles.Find((BulkDownloaderTask task) => task.fileName.Contains(loadedFiles[i]));
						if (bundle != null)
							_currentLoadedBundles.AddOrReplace(bundle, 0);
					}
					for (int i = 0; i < downloadedFiles.Count; i++)
					{
						var bundle = _filteredFiles.Find((BulkDownloaderTask task) => task.fileName.Contains(downloadedFiles[i]));
						if (bundle != null)
							_currentDownloadedBundles.Add(bundle);
					}
				}
				if (_effects != null)
				{
					var waitFader = new WaitForSignal();
					// Existing faders are hidden before loading starts, and the coroutine waits
					// until the fade-out completes.
					_effects.hideFaders(onFadeOut: () => { waitFader.signal(); });
					yield return waitFader;
				}
					
				yield return _bundlesDownloader.waitForTasks();

				_bundlesDownloader.onProgress -= bundlesLoadProgress;
				currentBundlesPart = bundlesPart;
				_isResourceDownloaded = false;
			}

			if(_bundlesDownloader.isError)
			{
                Game.Stat.InitStatHelper.sendEvent(Game.Stat.InitStatHelper.InitStep.run_step_client_bundles, "status/pd", "dl_error");
			}
			else
			{
                Game.Stat.InitStatHelper.sendEvent(Game.Stat.InitStatHelper.InitStep.run_step_client_bundles, "part/pd", bundlesPart, "status/pd", "dl_finish");
			}

			if(_bundlesDownloader.isError)
			{
				if(onError != null)
				{
					onError();
				}
			}
			else
			{
				if(splashScreen == null)
				{
					splashScreen = SceneUtils.objectOfType<SplashScreen>();
				}

				if(splashScreen != null)
				{
					// Puts the help button canvas at sorting order 95 once a part finishes.
					splashScreen.helpButtonCanvas.sortingOrder = 95;
				}

				if(showFader)
				{
					yield return faderAppear();
				}

				// A splash that was not visible before this part started, or any splash when the
				// caller asks, is destroyed unless another download is running.
				if(!splashScreenVisibility || removeSplashScreenAfterDownload)
				{
					if(splashScreen == null)
					{
						splashScreen = SceneUtils.objectOfType<SplashScreen>();
					}
                    if (splashScreen != null && !_isResourceDownloaded)
                    {
						splashScreen.Destroy();
					}
				}

				onDone();
			}
		}

		/// <summary>
		/// Updates the splash labels and progress bar from per-bundle fractions weighted by file
		/// size. Example: bundles of 10 and 30 units at 1.0 and 0.5 give 25 of 40, so the bar reads
		/// 0.5 + 0.45 × 0.625 = 0.78125. The sums use the stored fractions; the new value for the
		/// matching bundle is stored afterwards.
		/// </summary>
		void bundlesLoadProgress(string bundlePath, float progress, bool isDownload)
		{
			var splashScreen = SceneUtils.objectOfType<SplashScreen> ();

			var loadingLabels = _settings.loadingLabels;

			progress = Mathf.Clamp01(progress);
			
			var commonProgress = 0f;
			var downloadedProgress = 0f;
			var currentCommonProgress = 0f;
			var currentDownloadedProgress = 0f;
			BulkDownloaderTask currentBundlek = null;

			foreach (var bundle in _currentLoadedBundles)
			{
				var needUpdate = bundle.Key.fileName.ToLower().Contains(bundlePath.ToLower());

				if (needUpdate)
					currentBundlek = bundle.Key;
				
				currentCommonProgress += bundle.Key.fileSize * bundle.Value;
				commonProgress += bundle.Key.fileSize;
				
				var downloadedBundle = _currentDownloadedBundles.Find((BulkDownloaderTask currentBundle) => currentBundle.fileName == bundle.Key.fileName);
				if(downloadedBundle != null)
				{
					currentDownloadedProgress += bundle.Key.fileSize * bundle.Value;
					downloadedProgress += bundle.Key.fileSize;
				}
			}

			if (currentBundlek != null)
			{
				_currentLoadedBundles[currentBundlek] = progress;
			}
				
			if (currentBundlek != null && splashScreen != null)
			{
				// Divides by 1048576 (2^20) to show the downloaded subset in megabytes with one
				// decimal.
				splashScreen.downloadedSize.text = string.Format("{0:N1}/{1:N1} MB", currentDownloadedProgress / 1048576f, downloadedProgress / 1048576f);
			}
			if(_loadingProgressBar != null)
			{
				_loadingProgressBar.secondValue = 0.5f + Mathf.Lerp(0f, 0.45f, currentCommonProgress / commonProgress);
			}

			var progressInfo = _localization.localizedOrKey(isDownload ? "downloading/empty" : "loading/empty"); ;
			
			// The second path segment selects a label suffix, for example "bundles/ui/x" looks up
			// "ui" in loadingLabels.
			var pathParts = bundlePath.Split('/');
			if(pathParts.Length >= 2)
			{
				var label = pathParts[1];
				if(loadingLabels.ContainsKey(label))
				{
					progressInfo = progressInfo + " " + _localization.localizedOrKey(loadingLabels[label]);
				}
			}

			if (splashScreen != null)
			{
				splashScreen.progressBarLabel.text = progressInfo;
				splashScreen.downloadedSize.gameObject.SetActive(isDownload);
			}
		}
		
		/// <summary>
		/// Returns a bulk downloader whose progress already drives the first half of the progress
		/// bar.
		/// </summary>
		IBulkDownload createDownloader()
		{
			var downloader = (IBulkDownload)_downloaderFactory.create();
			downloader.onProgress += onBulkDownloadProgress;
			return downloader;
		}

		/// <summary>
		/// Makes sure a splash exists, then shows the resource download failure dialog.
		/// </summary>
		public void showSplashScreenWithError()
		{
			showSplashScreen();
			onBulkDownloadFailed("Additional download");
		}

		void onBulkDownloadFailed(string error)
		{
			Flogs.SendErrorToFlog("ResourceDownload", new [] { "Error", error} );
			showSingleFatalErrorDialog(new string[] { "error/cant_download_resources", "message/check_internet" } );
		}

		void onResourceCheckFailed()
		{
			Flogs.SendErrorToFlog("ResourceDownload", new[] { "Error", "Resource Check Failed"});  
			showSingleFatalErrorDialog(new string[] { "error/resource_check_failed" });        
		}

		/// <summary>
		/// Maps bulk progress from 0 to 1 onto the bar's first half, and logs a whole percentage,
		/// so 0.376 logs 37 and sets 0.188.
		/// </summary>
		void onBulkDownloadProgress(float progress)
		{
			_log.Log(LogTag, string.Format("Bulk download: {0}", (int)(progress * 100)));
			if (_loadingProgressBar != null)
			{
				_loadingProgressBar.secondValue = progress / 2;
			}
		}

		/// <summary>
		/// Only an XPacket marked fatal opens the dialog, using the packet name as the message key
		/// or "error/connection_error" when the name is null. Anything else is logged as non-fatal.
		/// </summary>
		void onServerError(object parameter)
		{
			var isFatal = false;
			string error = null;

			var packet = parameter as XPacket;
			if (packet != null)
			{
				isFatal = packet.fatal;
				error = packet.name;
			}

			if (isFatal) showSingleFatalErrorDialog(new string[] { error ?? "error/connection_error" } );
			else _log.LogErrorFormat(LogTag, "non fatal server error occured '{0}'", error);
		}

		/// <summary>
		/// Queues a dialog for each "open" direct message, newest first by created_at. Each foreach
		/// iteration captures its own item, so every queued dialog shows its own message.
		/// </summary>
		void showDirectMessages(object dummy = null)
		{
		
			var message = _playerState.state.direct_messages;
			if (message == null) return;

			var orderedMessages = message
				.Where(e => e.Value.status == "open")
				.OrderByDescending(e => e.Value.created_at); ;

			if (orderedMessages.Any())
			{
				foreach (var item in orderedMessages)
					_guiManager.enqueueDialog(() => {
						var f = new DirectMessagePresenter();
						f.show(item.Key,item.Value);
					});
			}
		}

		/// <summary>
		/// Asks the store for product data. Success replays unfinished transactions and creates the
		/// offers waiter; failure is only logged.
		/// </summary>
		private void updatePurchaseProducts()
		{
            var store = TheGame.ioc.getClass<Platform.Store.IStoreBinding>();
			store.updateProducts(
                OnPurcaseProductsUpdated,
                (string error) => {
                    _log.LogError(LogTag, error);
                }
			);
		}

		void OnPurcaseProductsUpdated()
		{
			_purchaseProcessor.instance.triggerUnfinishedTransactions();
			Core.IoCUtility.instantiateWithDependencies<Game.Offers.OffersWaiter>(TheGame.ioc);
		}

        void onAuthenticationFailed(object a)
        {
            showSingleFatalErrorDialog(new string[] { "error/authentication_failed", "message/check_internet" } );
        }

		/// <summary>
		/// While reawakening, a closed connection restarts quietly; otherwise the player gets a
		/// reconnect dialog.
		/// </summary>
		void onConnectionClosed(object a)
		{
			_log.LogFormat(LogTag, "onConnectionClosed with _isReawakening {0}", _isReawakening);
			if (_isReawakening)
			{
				restartTheGame(true, "connection_closed");
			}
			else
				showPhoneReconnectMessage(new string[] { "error/connection_closed", "message/check_internet" } );
		}

		void showPhoneReconnectMessage(string[] errorTexts)
		{
			showSingleFatalErrorDialog(errorTexts);
		}

		/// <summary>
		/// First call wins until the flag is cleared. The button performs a soft restart, reporting
		/// the explicit reason, or else the first message key, or else "unknown".
		/// </summary>
		void showSingleFatalErrorDialog(string[] errorTexts, string reason = null)
		{
			if (_fatalErrorShown) return;
			_fatalErrorShown = true;
            MessageBoxWindow.showError(errorTexts, "message/reconnect_button", () => {
                string reasonStr = "unknown";
                if(!string.IsNullOrEmpty(reason))
                {
                    reasonStr = reason;
                }
                else if(errorTexts.Length > 0)
                {
                    reasonStr = errorTexts[0];
                }
                restartTheGame(false, reasonStr);
            });
		}

		/// <summary>
		/// Always calls onOK at once; onCancel is never invoked.
		/// </summary>
		void backgroundDownloadDialog(Action onOK, Action onCancel)
		{
			onOK();
		}

		/// <summary>
		/// Active subscriptions are rechecked with the server before the game start coroutine runs.
		/// </summary>
		void onGameStarted(object parameter)
		{
			if (_playerState.state.subscriptions != null && _playerState.state.subscriptions.active != null) {
				_server.sendMessage(new Data.Server.Game.SMCheck("subscriptions"));
			}

			_homeThread.executeCoroutine(gameStartCoroutine());

        }

		/// <summary>
		/// The error text itself becomes the dialog's message key; "user_is_banned" also records a
		/// ban statistic.
		/// </summary>
		void onGameStartedError(object parameter)
		{
			var error = parameter.ToString ();
			showSingleFatalErrorDialog(new string[] { error });      
		

			if (error == "user_is_banned") {
				InitStatHelper.sendEvent (InitStatHelper.InitStep.run_step_client_ban);
			}
		}

		IEnumerator gameStartCoroutine()
		{
			// Remote settings start with the inverse of the profile's locked flag and with its
			// search_locked flag.
			_gameSettings.initRemote(!_playerState.profile.locked, _playerState.profile.search_locked);

			var splashScreen = SceneUtils.objectOfType<SplashScreen>();
			//здесь надо писать сообщение, что установка завершена
			if(splashScreen != null)
			{
				splashScreen.progressBarLabel.text = _localization.localizedOrKey("loading/done");
				splashScreen.helpButtonCanvas.sortingOrder = 95;
			}
			if(_loadingProgressBar != null)
			{
				_loadingProgressBar.secondValue = 1f;
			}
			
			//не знаю, зачем это, но делаем так же как и раньше
			var waitTime = DateTime.Now.AddMilliseconds(500);
			// Waits about 500 ms by yielding once per frame until the deadline passes.
			while(waitTime > DateTime.Now)
			{
				yield return null;
			}

			_dispatcher.executeEvent("execute_all_quests");

			var currentMission = _gameModel.remoteLoad("currentMission");

			// A stored current mission is resumed. Otherwise, once the tutorial is finished, the
			// lowest "sc_region" key after default string sort is started; "sc_region_10" sorts
			// before "sc_region_2". During the tutorial, a quest is expected to start a mission.
			if (!string.IsNullOrEmpty(currentMission))
			{
				startRegion(currentMission);
			}
			else if (_gameModel.getGlobalFlag(Game.Quest.GlobalFlags.tutorial_finished))
			{
				_log.LogError(LogTag, "failed to get currentMission on game start but the tutorial is already finished, loading first region");
				var regions = _missionLibrary.keys.FindAll(mission => mission.StartsWith("sc_region")); 
				regions.Sort();
				startRegion(regions[0]);
			}
			else
			{
				_log.Log(LogTag, "no current mission while user is still on tutorial waiting for quest to start one");
			}
		}

		/// <summary>
		/// Switches screens only inside the fade-in callback, so the change happens behind a full
		/// fader. The splash is then removed unless a bundle download is running.
		/// </summary>
		public void startRegion(string regionMissionId)
		{
			_gameEffects.showFader(false, onFadeIn: () =>
			{
				_screenManager.setScreen(regionMissionId, string.Empty);
				
				var splashScreen = SceneUtils.objectOfType<SplashScreen>();
                if (splashScreen != null && !_isResourceDownloaded)
                {
					splashScreen.Destroy();
				}
			});
		}
		
		/// <summary>
		/// Returns null without effects, which a coroutine treats as a one-frame wait; otherwise
		/// the signal fires once the fader has fully appeared.
		/// </summary>
		WaitForSignal faderAppear()
		{
			if(_effects == null)
				return null;
			var wait = new WaitForSignal();
			_effects.showFader(true, onFadeIn: wait.signal);
			return wait;
		}

		/// <summary>
		/// Deletes every top-level file and every subfolder of writable storage except folders
		/// whose names contain "localsave" in any case. Unlike importantFile, localization and log
		/// folders are removed here.
		/// </summary>
		void cleanDicts()
		{
			if (Directory.Exists(_writableStorage.writablePath))
			{
				_log.LogFormat(LogTag, "Clean dict {0}", _writableStorage.writablePath);

				var directoryPath = _writableStorage.writablePath;
				DirectoryInfo di = new DirectoryInfo(directoryPath);
				foreach(FileInfo file in di.GetFiles())
					file.Delete(); 
				foreach(DirectoryInfo directory in di.GetDirectories()){
					if(directory.Name.ToLower().Contains("localsave")){
						continue;
					}
					directory.Delete(true); 
				}
			}
		}

		/// <summary>
		/// Clears Unity's asset bundle cache through Caching.CleanCache.
		/// </summary>
		void cleanBundles()
		{
			_log.Log(LogTag, "Clean cache");
			Caching.CleanCache();
		}

		/// <summary>
		/// The time field is added only when positive, so a start phase sent with 0 omits it.
		/// </summary>
		void sendBundlePhase(bool isStart, string bundlesPack, int time)
		{
			var @event = new StatEvent(StatEventType.bundle_load, new List<EventField>());
			@event.customFields.Add (new EventField ("step", EventFieldType.pd, "bundles_loaded"));
			@event.customFields.Add (new EventField ("phase_step", EventFieldType.pd, isStart ? "start" : "finish"));
			@event.customFields.Add (new EventField ("bundle_pack", EventFieldType.pd16, bundlesPack));
			if (time > 0)
				@event.customFields.Add (new EventField ("time", EventFieldType.ui32, time));
			_stat.sendEvent (@event, StatFieldsName.FieldGroups.additional_fields);
		}

		/// <summary>
		/// Records hard or soft restart as 1 or 0, the reason string and the suspension seconds,
		/// which is 0 except for resume timeouts.
		/// </summary>
		void sendReconnect(bool isHardReconnect, string reasone, int suspendTime)
		{
			var @event = new StatEvent(StatEventType.client_reconnect, new List<EventField>());
			@event.customFields.Add (new EventField ("is_hard_reconnect", EventFieldType.ui8, isHardReconnect ? 1 : 0));
			@event.customFields.Add (new EventField ("reasone", EventFieldType.pd, reasone));
			@event.customFields.Add (new EventField ("suspend_time", EventFieldType.ui64, suspendTime));
			_stat.sendEvent (@event, StatFieldsName.FieldGroups.additional_fields);

		}

	}
}
