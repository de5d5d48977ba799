/*
 * Watches for a calm moment, then makes sure the letterbox is shown before calling the supplied
 * callback. A calm moment means the region screen is ready, no window is open, input is not
 * blocked and the camera is not animating. If there is no letterbox, it starts a 0.5-second
 * letterbox with a camera zoom, and the letterbox's completion re-enters onMomentCame, which then
 * finds it letterboxed and calls back. _preparing holds back the callback while a letterbox
 * started here is still running.
 */
using System;
using Core;
using Game.Cameras;
using GameGUI;

namespace Game.Quest
{
    class ShowTalkWaiter : GameModeWatcherInstance
    {
        private readonly ILog _log;
        private readonly IGUIManager _guiManager;
        private readonly IGameEffects _gameEffects;
        private Action _onDone;
        private bool _preparing;
        
        public ShowTalkWaiter(IGameModeWatcher _gameModeWatcher, ILog _log, IGUIManager _guiManager, IGameEffects _gameEffects) : base(_gameModeWatcher)
        {
            this._log = _log;
            this._guiManager = _guiManager;
            this._gameEffects = _gameEffects;
        }

        public override int order
        {
            get { return 2; }
        }

        public void init(Action onDone)
        {
            _onDone = onDone;
            // Dispose is chained after the caller's callback, so one invocation of _onDone
            // notifies the caller and then disposes the watcher.
            _onDone += Dispose;
            base.init();
        }

        protected override bool needUpdates()
        {
            return true;
        }

        protected override bool momentCame()
        {
            var res = _gameModeWatcher.regionScreenReady() && _guiManager.currentWindow == null && !_gameEffects.inputBlocked && !_gameModeWatcher.cameraAnimated();
            return res;
        }

        protected override void onMomentCame()
        {
            if (!_gameEffects.letterboxed)
                prepare();
            else if (!_preparing)
                _onDone();
        }

        private void prepare()
        {
            _preparing = true;
            _gameEffects.letterboxing(0.5f, true, () =>
            {
                _preparing = false;
                onMomentCame();
            });
            // The camera move runs alongside the letterbox for the same 0.5 seconds. Only the
            // letterbox completion drives the callback.
            PlaneCameraController.instance.animateChangePosition(new Data.Position4D(0, 0, 0, 15), 0.5f, null, TargetScreenPosition.Zoom);
        }
    }
}
