/*
 * A tooltip is built from Settings: the static show loads the panel under an anchor, and the
 * instance show closes the previously shown tooltip through the static _current. It then fills the
 * title and description, starts an optional GUITimer, moves to the target object and schedules
 * close. The description comes either from the settings or from a localized key derived from the
 * type, state and data. OnDestroy removes the timer and clears _current so the static never points
 * at a destroyed tooltip.
 */
using System;
using Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameGUI
{
    /// <summary>
    /// A text panel shown beside a GUI element: a title and a description from the settings, or
    /// the localized "tooltip/..." text of its state, with an optional timer. One shows at a time;
    /// a tap or a few seconds close it.
    /// </summary>
    public class Tooltip : GUIView, IPointerClickHandler
    {
        private const string LogTag = "Tooltip";
        private const float ShowSeconds = 4f;

        /// <summary>
        /// Member names appear in localization keys, so renaming one changes the key it reads.
        /// </summary>
        public enum Type
        {
            simple,
            hero_requirement,
            avatar_requirements,
            reward_stat,
            LootboxReward,
            RewardPanelTop
        }

        public class Settings
        {
            public Type type = Type.simple;
            /// <summary>
            /// For non-simple types, a string or enum adds a key suffix; anything else becomes the
            /// only format argument.
            /// </summary>
            public object data;
            public GameObject appendToGO;
            public string state;
            public string subState;
            /// <summary>
            /// Arguments for the localized text's placeholders; replaced by data for non-simple
            /// types whose data is not a string or enum.
            /// </summary>
            public object[] injections;
            public string title;
            public string description;
            public bool possibleMultiLanguagesDescription;
            /// <summary>
            /// Timer: seconds left, or the end time stamp, or counting up from startDuration.
            /// </summary>
            public int duration;
            public long? timeEnd;
            public long durationIncrement;
            public DateTime startDuration;
            public string preTimerInjection;
            public GUITimerSettings.TimeSpanFormatFunc timerFormat;

            public Settings()
            {
            }

            public Settings(GameObject appendToGO, string state = null, string subState = null, params object[] injections)
            {
                this.appendToGO = appendToGO;
                this.state = state;
                this.subState = subState;
                this.injections = injections;
            }

            public Settings(Type type, object data, GameObject appendToGO)
            {
                this.type = type;
                this.data = data;
                this.appendToGO = appendToGO;
            }
        }

        [SerializeField] private Text _title;
        [SerializeField] private Text _description;
        [SerializeField] private Text _timer;

        /// <summary>
        /// The tooltip currently shown; a show on another instance closes it first.
        /// </summary>
        private static Tooltip _current;
        private readonly LazyInjection<ILocalization> _localization = new LazyInjection<ILocalization>();
        private readonly LazyInjection<IGUITimer> _guiTimer = new LazyInjection<IGUITimer>();

        public string titleText { get; private set; }
        public string descriptionText { get; private set; }

        public static Tooltip show(string state, Component anchor)
        {
            // The anchor is both the panel's parent and the object the panel is placed at.
            return show(new Settings(anchor != null ? anchor.gameObject : null, state), anchor);
        }

        public static Tooltip show(Settings settings, Component anchor)
        {
            var tooltip = TheGame.ioc.getClass<IGUILoader>().loadPanel<Tooltip>(anchor != null ? anchor.transform : null);
            // When loadPanel yields null, nothing shows and null is returned.
            if (tooltip != null) tooltip.show(settings);
            return tooltip;
        }

        public void show(Settings settings)
        {
            if (_current != null && _current != this) _current.close();
            _current = this;

            titleText = settings.title;
            // An explicit description skips the localization lookup and the injections.
            descriptionText = settings.description ?? describe(settings);
            if (_title != null) _title.text = titleText ?? string.Empty;
            if (_description != null) _description.text = descriptionText;
            startTimer(settings);

            if (settings.appendToGO != null) transform.position = settings.appendToGO.transform.position;
            show();
            // Cancelling first restarts the countdown when a tooltip that is already shown is
            // shown again; Invoke finds close by name, so the string must match the method.
            CancelInvoke("close");
            Invoke("close", ShowSeconds);
        }

        private string describe(Settings settings)
        {
            string key;
            object[] injections = settings.injections;
            if (settings.type == Type.simple)
                key = string.IsNullOrEmpty(settings.subState) ? "tooltip/" + settings.state : "tooltip/" + settings.state + "/" + settings.subState;
            else if (settings.data is string || settings.data is Enum)
                key = "tooltip/" + settings.type + "/" + settings.data;
            else
            {
                key = "tooltip/" + settings.type;
                // Any other data replaces the injections as the single format argument.
                injections = new[] { settings.data };
            }
            var text = _localization.instance.localizedOrKey(key);
            if (injections == null || injections.Length == 0) return text;
            // A template whose placeholders do not fit the arguments falls back to the unformatted
            // text instead of throwing.
            try
            {
                return string.Format(text, injections);
            }
            catch (FormatException)
            {
                return text;
            }
        }

        private void startTimer(Settings settings)
        {
            if (_timer == null) return;
            GUITimerSettings timer = null;
            // Priority is an end time stamp, then a positive duration, then a count-up; a null
            // timeEnd compares as false.
            if (settings.timeEnd > 0) timer = GUITimerSettings.fromStop(_timer, settings.timeEnd.Value);
            else if (settings.duration > 0) timer = GUITimerSettings.fromDuration(_timer, settings.duration);
            else if (settings.durationIncrement > 0) timer = GUITimerSettings.timeFromStartInfinite(_timer, settings.startDuration);
            // The label is hidden when no timer source is set.
            _timer.gameObject.SetActive(timer != null);
            if (timer == null) return;
            var format = settings.timerFormat;
            var prefix = settings.preTimerInjection;
            if (prefix != null)
                timer.format = span => prefix + " " + (format != null ? format(span) : Common.TimeFormatter.formatTimeShortTimer(span));
            else if (format != null)
                timer.format = format;
            _guiTimer.instance.createUpdateTimer(timer);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            close();
        }

        protected override void OnDestroy()
        {
            // Checks safeInstance before removing the timer from the service.
            if (_timer != null && _guiTimer.safeInstance != null) _guiTimer.safeInstance.tryRemoveTimer(_timer);
            // Clears the static only while it still points here, so destroying an older tooltip
            // keeps the current one.
            if (_current == this) _current = null;
            base.OnDestroy();
        }
    }
}
