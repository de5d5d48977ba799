/*
 * MonoBehaviour whose Start records identification data, then resets game subsystems and opens the
 * server connection. It resolves every service from TheGame.ioc and writes the value MD5.Encrypt
 * gives for the user id to local storage. It also sends a one-time "Start" report guarded by a
 * flag file. If no local settings exist, it logs a notice and stops before any reset or connect.
 * Otherwise it resets quality, the mode watcher, region interaction, the home-thread helper, the
 * GUI, the game controller and input/UI blocks, then restores normal time scale, mutes sounds and
 * connects.
 */
using UnityEngine;
using Core;
using Game;
using Game.Stat;
using GameGUI;
using GameGUI.Animations;
using GameGUI.ScreenManagement;
using Platform;
using UnityEngine.UI;
using Platform.DebugStuff;
using UnityEngine.SceneManagement;
using Game.Quest;
using Platform.AssetBundles;
using Game.Mission;

public class Bootstrap : MonoBehaviour
{
    private const string LogTag = "Bootstrap";

    public Text serverConfiguration;
    public Text userId;

    private ISettings _settings;
    private IGameController _gameController;

    // Use this for initialization
    private void Start()
    {
        IUserIdentification userIdentification = TheGame.ioc.getClass<IUserIdentification>();
        IWritableStorage storage = TheGame.ioc.getClass<IWritableStorage>();
        
        storage.writeText("localsave/user_id", MD5.Encrypt(userIdentification.getUserId()));
        
        // The flag file's existence, not its contents, marks that the start report was already
        // sent, so the report goes out once per local storage.
        bool flag = storage.fileExists("localsave/flag_StartFlogsSended");
        if (!flag) {
            Flogs.SendErrorToFlog("Start", new string[] { });
            storage.writeText("localsave/flag_StartFlogsSended", string.Empty); 
        }
        
        InitStatHelper.sceneOpenedSended = false;
        AnimatorSync.reset();

        _settings = TheGame.ioc.getClass<ISettings>();
        var log = TheGame.ioc.getClass<ILog>();

        if (_settings.localSettings == null)
        {
            log.Log(LogTag, "FIRST START! Please go to Window/Local Settings Editor and type a nick name.");
            return;
        }

        var guiManager = TheGame.ioc.getClass<IGUIManager>();
        var threadHelper = TheGame.ioc.getClass<IHomeThreadHelper>();
        _gameController = TheGame.ioc.getClass<IGameController>();
        var questController = TheGame.ioc.getClass<Game.Quest.IQuestController>();

        TheGame.ioc.getClass<GameGraphics.IQualityManager>().initManager();
        TheGame.ioc.getClass<IGameModeWatcher>().reset();
        TheGame.ioc.getClass<IRegionObjectsInteractor>().stopInteraction();

        threadHelper.clean();

        guiManager.reset();
        _gameController.reset();
        clearAllBlocks();

        PermanentGameObjects.refreshGlobalGameobjects();

        Time.timeScale = 1.0f;

        AudioHelper.fireAudioEvent("MuteSounds", AudioHelper.AudioEventType.General);

        // Connecting comes last, so it starts only after all the state above has been reset.
        _gameController.connect();
    }

    private void clearAllBlocks()
    {
        var gameEffects = TheGame.ioc.getClass<IGameEffects>();
        gameEffects.unblockInputFromAll();
        gameEffects.badConnection(false, "bootstrap");

        var uiBlocker = TheGame.ioc.getClass<Server.Auxiliary.IClientWithUI>();
        uiBlocker.endUIBlock();
    }
}
