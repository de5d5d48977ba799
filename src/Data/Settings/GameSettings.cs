/*
 * Manages two settings sets: local ones persisted to game_settings.json through the game model,
 * and remote profile flags kept only in memory. Local settings load lazily and are replaced on
 * each save; remote ones are handed out as clones, and assigning one back pushes any changed
 * profile flag to the profile model.
 */
using UnityEngine;
using GameGUI.Windows.Profile;
using Server;
using Game;

namespace Data.Settings
{
    public class GameSettings : IGameSettings
    {
        private const string SAVE_FILE = "game_settings.json";
        private readonly IServer _server;
        private readonly IGameModel _gameModel;
        private GameSettingsLocal _settings;
        private GameSettingsRemote _settingsRemoteSaved;
        private readonly LazyInjection<IProfileModel> _profileModel = new LazyInjection<IProfileModel>();

        public bool created
        {
            // Calls localLoad on every read instead of using the cached _settings.
            get { return _gameModel.localLoad<GameSettingsLocal>(SAVE_FILE) != null; }
        }

        public GameSettings(IServer server, IGameModel gameModel)
        {
            _server = server;
            _gameModel = gameModel;
        }

        public GameSettingsLocal settings
        {
            get
            {
                if (_settings == null)
                {
                    // A missing file yields defaults, which are written only on the next save.
                    _settings = _gameModel.localLoad<GameSettingsLocal>(SAVE_FILE) ?? new GameSettingsLocal();
                }
                return _settings;
            }
            set { save(value); }
        }

        public GameSettingsRemote remote
        {
            get
            {
                // Returns a clone, so edits apply only once the object is assigned back; before
                // any save, defaults are returned.
                if (_settingsRemoteSaved != null)
                    return (_settingsRemoteSaved.Clone() as GameSettingsRemote);
                    
                return new GameSettingsRemote();
            }
            set { save(value); }
        }

        public void initRemote(bool profileVisible, bool profileSearchLock)
        {
            // Edits the stored object directly and bypasses save, so no profile update goes out;
            // it has no effect before the first remote save.
            if (_settingsRemoteSaved != null)
            {
                _settingsRemoteSaved.profileVisible = profileVisible;
                _settingsRemoteSaved.profileSearchLock = profileSearchLock;
            }
        }

        public void load(System.Collections.Generic.Dictionary<string, object> settings)
        {
            remote = Common.MergeObjectUtility.mergeTo(settings, remote);
        }

        public void save()
        {
            save(settings);
        }

        private void save(GameSettingsLocal save)
        {
            _gameModel.localSave(save, SAVE_FILE);
            Debug.Log(save.pushInitialize);
            _settings = save;
        }

        private void save(GameSettingsRemote save)
        {
            if (_settingsRemoteSaved != null)
            {
                // The first save never notifies, because nothing is stored yet; later, visible
                // going from true to false calls setProfileSettings(false, searchLock).
                if (_settingsRemoteSaved.profileVisible != save.profileVisible || _settingsRemoteSaved.profileSearchLock != save.profileSearchLock)
                {
                    _profileModel.instance.setProfileSettings(save.profileVisible, save.profileSearchLock);
                }
            }
            
            _settingsRemoteSaved = save;
        }
    }
}
