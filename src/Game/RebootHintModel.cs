/*
 * Shows players a countdown hint before a server reboot. RebootHintModel follows the
 * "service_options" part of the player state and computes the seconds left until reboot_at. When a
 * reboot lies ahead, it starts one RebootHintWaiter and raises onRebootTimeUpdated. The waiter
 * reacts whenever the current GUI screen changes and loads a single RebootHint widget. On battle
 * screens it shows the hint at the top each time; elsewhere it shows it centred until the model's
 * shared timesShown counter reaches three. Once the reboot time has passed, it destroys the
 * widget.
 */
using System;
using System.Collections.Generic;
using Common;
using Core;
using Data.GameObjects;
using Platform;
using UnityEngine;

namespace Game
{
    public class RebootHintModelServiceInitializer : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            // Every request for IRebootHintModel resolves to this class.
            ioc.register<IRebootHintModel, RebootHintModel>();
        }
    }

    public class RebootHintModel : ServerModel, IRebootHintModel
    {
        private readonly IPlayerState _playerState;
        private readonly Server.IServerTime _serverTime;
        /// <summary>
        /// Replaced only when it is null or already disposed, so repeated notices reuse one live
        /// waiter instead of stacking several.
        /// </summary>
        private RebootHintWaiter _waiter;

        public RebootHintModel(ILog log, Server.IServer server, IPlayerState _playerState, Server.IServerTime _serverTime) : base(log, server)
        {
            this._playerState = _playerState;
            this._serverTime = _serverTime;
            // Track later changes first, then run the handler once on the current raw state, so a
            // reboot that is already scheduled at construction also gets a waiter.
            stateChangeTrack("service_options", serviceOptionsChanged);
            serviceOptionsChanged(null, ObjectUtils.firstByPath<Dictionary<string, object>>(_playerState.stateRaw, "service_options"));
        }

        public long secondsTillReboot
        {
            get { return getSecondsTillReboot(); }
        }

        public event Action onRebootTimeUpdated;

        /// <summary>
        /// Lives on the model rather than on the waiter, so the three-show limit for centred hints
        /// still holds when a disposed waiter is replaced by a new one.
        /// </summary>
        public int timesShown { get; set; }

        public override void Dispose()
        {
            // Removes the same key/handler pair the constructor registered, so no callbacks reach
            // a disposed model.
            stateChangeTrackCancel("service_options", serviceOptionsChanged);
            base.Dispose();
        }

        /// <summary>
        /// The message only gates the call by containing "reboot_at"; the time itself is read from
        /// the typed player state. A reboot that is already due (zero or negative seconds) starts
        /// nothing and raises no event.
        /// </summary>
        private void serviceOptionsChanged(string command, Dictionary<string, object> message)
        {
            if (ObjectUtils.firstByPath(message, "reboot_at") == null)
            {
                return;
            }

            if (secondsTillReboot <= 0)
            {
                return;
            }

            if (_waiter == null || _waiter.disposed)
            {
                _waiter = IoCUtility.instantiateWithDependencies<RebootHintWaiter>(TheGame.ioc);
                // Subscribing happens inside init, so a newly created waiter is already listening
                // when the event below fires.
                _waiter.init(this);
            }

            onRebootTimeUpdated();
        }

        /// <summary>
        /// Gives the seconds from now until reboot_at, e.g. reboot_at 1000 and server time 940 give
        /// 60. Returns -1 when there are no service options, which callers treat the same as no
        /// upcoming reboot.
        /// </summary>
        private long getSecondsTillReboot()
        {
            ServiceOptions so = _playerState.state.service_options;
            if (so == null)
            {
                return -1;
            }
            return (so.reboot_at - _serverTime.nowTimestamp);
        }
    }

    internal class RebootHintWaiter : GameModeWatcherInstance
    {
        private const int ShowTimes = 3;

        public RebootHintWaiter(IGameModeWatcher _gameModeWatcher, GameGUI.IGUIManager _guiManager, GameGUI.IGUILoader _guiLoader) : base(_gameModeWatcher)
        {
            this._guiManager = _guiManager;
            this._guiLoader = _guiLoader;
        }

        public override int order
        {
            get { return -1; }
        }

        /// <summary>
        /// Hooks the base class's parameterless init to every reboot-time update, then calls it
        /// once straight away for the current time.
        /// </summary>
        public void init(IRebootHintModel rebootHintModel)
        {

            _rebootHintModel = rebootHintModel;
            _rebootHintModel.onRebootTimeUpdated += init;
            init();
        }

        public override void Dispose()
        {
            _rebootHintModel.onRebootTimeUpdated -= init;
            base.Dispose();
        }

        /// <summary>
        /// When the reboot time is no longer ahead, the loaded hint widget is destroyed at the same
        /// moment the watcher reports that it needs no more updates.
        /// </summary>
        protected override bool needUpdates()
        {
            var needUp = _rebootHintModel.secondsTillReboot > 0;
            if (!needUp && _rebootHint != null)
            {
                _rebootHint.disableDestroy();
            }
            return needUp;
        }

        /// <summary>
        /// Remembers the screen on every call and fires only for a new non-null screen. For
        /// example, going from screen A to screen B fires once, and later calls while B stays
        /// current do not.
        /// </summary>
        protected override bool momentCame()
        {
            var oldScreen = _lastRebootDisplayedScreen;
            _lastRebootDisplayedScreen = _guiManager.currentScreen;
            return _lastRebootDisplayedScreen != null && oldScreen != _guiManager.currentScreen;
        }

        protected override void onMomentCame()
        {
            // The widget is created lazily, once per waiter, under the global topping container so
            // it sits above other screens.
            if (_rebootHint == null)
            {
                _rebootHint = _guiLoader.loadWidget<GameGUI.RebootHint>(SceneObjects.SceneObjectInstance<GameGUI.GUICanvasGlobalContainer>.instance._toppingContainer.transform);
            }

            if (_guiManager.currentScreen is GameGUI.BattleScreen)
            {
                _rebootHint.show(GameGUI.RebootHint.Position.Top, _rebootHintModel.secondsTillReboot);
            }
            else if (_rebootHintModel.timesShown < ShowTimes)
            {
                _rebootHint.show(GameGUI.RebootHint.Position.Center, _rebootHintModel.secondsTillReboot);
                _rebootHintModel.timesShown++;
            }
            else
            {
                _rebootHint.hide();
            }
        }

        #region dependencies

        private readonly GameGUI.IGUIManager _guiManager;
        private readonly GameGUI.IGUILoader _guiLoader;
        private IRebootHintModel _rebootHintModel;
        private GameGUI.RebootHint _rebootHint;
        private GameGUI.IGUIScreen _lastRebootDisplayedScreen;

        #endregion
    }
}
