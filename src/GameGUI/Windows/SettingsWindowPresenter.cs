using System;
using UnityEngine;
using Core;
using Data;
using Data.Settings;
using Data.Server;
using Platform;
using Platform.SocialStuff;
using Platform.Notifications;
using GameGUI;
using GameGUI.Notification;
using Game;
using Game.Notifications;
using Game.Store;
using Game.Mission;
using Data.GameObjects;
using Game.Auxiliary;

namespace GameGUI.Windows
{
    public class SettingsWindowPresenter
    {
        #region Fields
        const string signInKey   = "sign_in_key";
        const string signOutKey  = "sign_out_key";
        const string LocPathBase = "dialog/settings";

        readonly IGameController                        _gameController;
        readonly IGameSettings                          _gameSettings;
        readonly IGUIManager                            _guiManager;
        readonly IPlayerState                           _playerState;
        readonly IGameNotifications                     _gameNotifications;
        readonly INotificationCenter                    _notificationCenter;

        readonly GameSettingsLocal                      _changingSettings;
        readonly GameSettingsRemote                     _changingRemoteSettings;
        readonly ISettingsWindow                        _view;
        bool                                            prevPushState;
        #endregion

        public SettingsWindowPresenter(
            //gameController
            IGameController gameController,
            //gameSettings
            IGameSettings gameSettings,
            //GUIMananger
            IGUIManager guiManager,
            //playerState
            IPlayerState playerState,
            //GameNotifications
            IGameNotifications gameNotifications,
            //notificationCenter
            INotificationCenter notificationCenter)
        {
            _gameController         = gameController;
            _gameSettings           = gameSettings;
            _guiManager             = guiManager;
            _playerState            = playerState;
            _gameNotifications      = gameNotifications;
            _notificationCenter     = notificationCenter;

            prevPushState = _gameSettings.settings.pushNotifications;
            _changingSettings = new GameSettingsLocal();
            copySettings(_gameSettings.settings, _changingSettings);
            _changingRemoteSettings = _gameSettings.remote;
            _view = _guiManager.loadWindow<SettingsWindow>();
            _view.onApply               += onApplySettings;
            _view.onClosing             += onCloseSettings;

            showToggles();
            _view.show();
        }

        private void showToggles()
        {
            string[] toggles    = new string[] {
                //[HardcodeContent]
                "off", "on"
            };

            // music_enabled
            _view.showToggle(new SettingsToggle.ToogleParameters(
                locKeyTitle: "music_enabled",
                locKeyDescription: "music_enabled/description",
                parameters: toggles,
                current: _changingSettings.music_enabled ? 1 : 0,
                setter: (current) =>
                {
                    _changingSettings.music_enabled = (current == 1);
                    AudioHelper.changeMusicVolume(current == 1 ? 1 : 0);
                }));

            // sound_fx_enabled
            _view.showToggle(new SettingsToggle.ToogleParameters(
                locKeyTitle: "sound_fx_enabled",
                locKeyDescription: "sound_fx_enabled/description",
                parameters: toggles,
                current: _changingSettings.sound_fx_enabled ? 1 : 0,
                setter: (current) =>
                {
                    _changingSettings.sound_fx_enabled = (current == 1);
                    AudioHelper.changeSFXVolume(current == 1 ? 1 : 0);
                }));

            // graphics_quality
            _view.showToggle(new SettingsToggle.ToogleParameters(
                locKeyTitle: "graphics_quality",
                parameters: qualityNamesLowered(),
                current: (int)_changingSettings.graphics_quality,
                setter: (current) => { _changingSettings.graphics_quality = (GameGraphics.Quality)current; }));

            // push_notifications
            _view.showToggle(new SettingsToggle.ToogleParameters(
                locKeyTitle: "push_notifications",
                locKeyDescription: "push_notifications/description",
                parameters: toggles,
                current: _changingSettings.pushNotifications ? 1 : 0,
                setter: (current) => 
                {
                    prevPushState = _changingSettings.pushNotifications;
                    _changingSettings.pushNotifications = (current == 1);
                    if(prevPushState != _changingSettings.pushNotifications && _changingSettings.pushNotifications && _notificationCenter.isNotificationsDisabled())
                    {
                        MessageBoxWindow.showMessage(string.Format("{0}/{1}", LocPathBase, "push_notifications/turn_on_ios"));
                    }
                }));

            // night_push_enabled
            _view.showToggle(new SettingsToggle.ToogleParameters(
                locKeyTitle: "night_push_enabled",
                locKeyDescription: "night_push_enabled/description",
                parameters: toggles,
                current: _changingSettings.nightPushEnabled ? 1 : 0,
                setter: (current) => { _changingSettings.nightPushEnabled = (current == 1); }));

            //logout/login button
            _view.showButton(new SettingsButton.ButtonParameters(
                locKeyTitle: "google_play_games",
                locKeyDescription: "google_play_games/description",
                locKeyIcon: "google_play_icon",
                typeColor: GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated() ? GameGUI.GUIConstant.ButtonWarning : GameGUI.GUIConstant.ButtonAction,
                locTextOnButton: GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated() ? signOutKey : signInKey,
                action:() =>
                {
                    _view.close();
                    IAuthenticationProvider authProvider = TheGame.ioc.getClass<IAuthenticationProvider>(false);
                    if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
                    {
                        authProvider.logout(()=>
                        {
                            #if DEBUG
                            UnityEngine.PlayerPrefs.DeleteAll();
                            #endif
                        });
                    }
                    else
                    {
                        authProvider.authenticate(()=>
                        {
                            #if DEBUG
                            UnityEngine.PlayerPrefs.DeleteAll();
                            #endif
                            TheGame.ioc.getClass<IGameController>(false).restartTheGame(true, "User changed", 0);
                        }); 
                    }
                }));

            // alliance visibility
            _view.showToggle(new SettingsToggle.ToogleParameters(
                locKeyTitle: "profile_visibility",
                locKeyDescription: "profile_visibility/description",
                parameters: new string[] {
                    //[HardcodeContent]
                    "locked", "open"
                },
                current: _changingRemoteSettings.profileVisible ? 1 : 0,
                setter: (current) => { _changingRemoteSettings.profileVisible = (current == 1); }));

            // alliance search visibility
            _view.showToggle(new SettingsToggle.ToogleParameters(
                locKeyTitle: "profile_search_visibility",
                locKeyDescription: "profile_search_visibility/description",
                parameters: new string[] {
                    //[HardcodeContent]
                    "locked", "open"
                },
                current: _changingRemoteSettings.profileSearchLock ? 0 : 1,
                setter: (current) => { _changingRemoteSettings.profileSearchLock = (current == 0); }));
			// blood_active
			_view.showToggle(new SettingsToggle.ToogleParameters(
				locKeyTitle: "blood_active",
				locKeyDescription: "blood_active/description",
				parameters: toggles,
				current: _changingSettings.blood_active ? 1 : 0,
				setter: (current) => { _changingSettings.blood_active = (current == 1); }));
		}

        private string[] qualityNamesLowered()
        {
            string[] qualityNames = System.Enum.GetNames(typeof(GameGraphics.Quality));
            string[] qualityNamesLowered = new string[qualityNames.Length];
            for(int i = 0; i < qualityNames.Length; ++i)
            {
                qualityNamesLowered[i] = qualityNames[i].ToLower();
            }
            return qualityNamesLowered;
        }

        private void onApplySettings()
        {
            bool needReboot = (_changingSettings.graphics_quality != _gameSettings.settings.graphics_quality);

            copySettings(_changingSettings, _gameSettings.settings);
            _gameSettings.remote = _changingRemoteSettings;
            _gameSettings.save();
            _view.close();

            _gameController.pushNotificationAvailability = _changingSettings.pushNotifications;

            if (needReboot)
            {
                _gameController.restartTheGame(false, "save_settings");
            }
        }

        private void onCloseSettings(IGUIView view)
        {
            AudioHelper.changeMusicVolume(_gameSettings.settings.music_enabled ? 1 : 0);
            AudioHelper.changeSFXVolume(_gameSettings.settings.sound_fx_enabled ? 1 : 0);
        }

        private void copySettings(GameSettingsLocal donor, GameSettingsLocal acceptor)
        {
            acceptor.music_enabled = donor.music_enabled;
            acceptor.sound_fx_enabled = donor.sound_fx_enabled;
            acceptor.graphics_quality = donor.graphics_quality;
            acceptor.pushNotifications = donor.pushNotifications;
            acceptor.nightPushEnabled = donor.nightPushEnabled;
			acceptor.blood_active = donor.blood_active;

		}
    }
}
