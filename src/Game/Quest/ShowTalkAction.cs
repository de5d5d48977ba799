using Data;
using GameGUI;

namespace Game.Quest
{
    [ActionData("show_talk", "UI/Talk", "")]
    public class ShowTalkActionData : BaseActionData
    {
        [ActionField("Hero id:", 0, 75)]
        public string heroId;
        [ActionField("Text locale id:", 1, 75)]
        public string textLocale;
        [ActionField("Animation:", 2, 75)]
        public string animation;
        /// <summary>
        /// The player speaks on the left, the others on the right.
        /// </summary>
        [ActionField("Is player:", 3, 75)]
        public bool isPlayer;
        [ActionField("Is neutral:", 4, 75)]
        public bool isNeutral;

        public override QuestActionType actionType
        {
            get { return QuestActionType.client; }
        }
    }

    /// <summary>
    /// Shows one line of talk at a quiet moment (ShowTalkWaiter) and ends when the talk closes.
    /// One talk is on screen at a time: a new one shuts the last down.
    /// </summary>
    [Action("show_talk")]
    public class ShowTalkAction : BaseAction<ShowTalkActionData>
    {
        private static ShowTalkAction _current;

        private readonly IGameModeWatcher _gameModeWatcher;
        private readonly IGUIManager _guiManager;
        private readonly IGameEffects _gameEffects;
        private readonly ILocalization _localization;
        private ShowTalkWaiter _waiter;
        private Talk _talk;

        public ShowTalkAction(ILog log, IGameModeWatcher gameModeWatcher, IGUIManager guiManager, IGameEffects gameEffects, ILocalization localization)
            : base(log)
        {
            _gameModeWatcher = gameModeWatcher;
            _guiManager = guiManager;
            _gameEffects = gameEffects;
            _localization = localization;
        }

        public override void Execute(object actionData)
        {
            base.Execute(actionData);
            if (_current != null)
            {
                _current.hardShutdown();
            }
            _current = this;
            _waiter = new ShowTalkWaiter(_gameModeWatcher, _log, _guiManager, _gameEffects);
            _waiter.init(show);
        }

        private void show()
        {
            _talk = _guiManager.loadWindow<Talk>();
            _talk.onClosing += onTalkClosing;
            _talk.show(data.isPlayer, data.isNeutral, data.animation, data.heroId, _localization.localizedOrKey(data.textLocale));
        }

        private void onTalkClosing(IGUIDialog dialog)
        {
            _talk = null;
            actionEnd();
        }

        protected override void shutdownActions()
        {
            base.shutdownActions();
            if (_waiter != null)
            {
                _waiter.Dispose();
            }
            if (_talk != null)
            {
                _talk.onClosing -= onTalkClosing;
                _talk.close(true, false);
            }
            if (_current == this)
            {
                _current = null;
            }
        }

        /// <summary>
        /// Shuts the talk on screen down, so none outlives the quest controller.
        /// </summary>
        public static void staticReset()
        {
            if (_current != null)
            {
                _current.hardShutdown();
            }
        }
    }
}
