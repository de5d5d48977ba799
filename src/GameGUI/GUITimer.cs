/*
 * Drives countdown and count-up labels on Unity Text or TextMeshPro fields from server time. A
 * GUITimerSettings comes from a factory method and may get a format and completion callback
 * through apply. It is then handed to GUITimer.createUpdateTimer, which keys it by its text field
 * and schedules a repeating task that rewrites the label. A tick drops its timer when the field is
 * gone or of another type, or when a finite timer passes its stop time, and then runs onComplete.
 */
using System;
using System.Collections.Generic;
using Common;
using Server;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI
{
    public class GUITimerSettings
    {
        public enum TimerType {
            Increment,
            Decrement
        };

        public DateTime start = DateTime.MinValue;
        public DateTime stop;
        /// <summary>
        /// When true the stop time is ignored; timeFromStartInfinite leaves stop at
        /// default(DateTime), which every real now exceeds, so only this flag keeps such a timer
        /// running.
        /// </summary>
        public bool infinite = false;
        /// <summary>
        /// Typed as object so one settings class serves both Text and TextMeshProUGUI; it is also
        /// the dictionary key in GUITimer.
        /// </summary>
        public object textField;
        public TimerType timerType;
        public ITimerTask task;

        public delegate string TimeSpanFormatFunc(TimeSpan span);
        public TimeSpanFormatFunc format;
        public Action onComplete;

        private GUITimerSettings(object textField)
        {
            this.textField = textField;
        }

        public static GUITimerSettings fromStop(object textField, long UTCTimeStampStop)
        {
            GUITimerSettings result = new GUITimerSettings(textField);
            result.timeFromStop(UTCTimeStampStop);
            return result;
        }
        public static GUITimerSettings fromDuration(object textField, long secondsToStop)
        {
            GUITimerSettings result = new GUITimerSettings(textField);
            result.timeFromDuration(secondsToStop);
            return result;
        }
        public static GUITimerSettings fromIncrementDuration(object textField, DateTime start, long secondsToStop)
        {
            GUITimerSettings result = new GUITimerSettings(textField);
            result.timeFromIncrementDuration(secondsToStop, start);
            return result;
        }
        public static GUITimerSettings timeFromStartInfinite(object textField, DateTime start)
        {
            GUITimerSettings result = new GUITimerSettings(textField);
            result.timeFromStartInfinite(start);
            return result;
        }

        private void timeFromStop(long UTCTimeStampStop)
        {
            stop = Utils.unixTimeStampToDateTime(UTCTimeStampStop);
            timerType = TimerType.Decrement;
        }
        /// <summary>
        /// Stop is server now plus the duration, e.g. 90 seconds from 12:00:00 gives 12:01:30; the
        /// local clock is not read.
        /// </summary>
        private void timeFromDuration(long secondsToStop)
        {
            IServerTime serverTime = TheGame.ioc.getClass<IServerTime>();
            stop = serverTime.now;
            stop = stop.AddSeconds(secondsToStop);
            timerType = TimerType.Decrement;
        }
        /// <summary>
        /// Counts up from start until start plus the duration, e.g. start 10:00:00 with 60 seconds
        /// stops at 10:01:00.
        /// </summary>
        private void timeFromIncrementDuration(long secondsToStop, DateTime start)
        {
            stop = start;
            stop = stop.AddSeconds(secondsToStop);
            this.start = start;
            timerType = TimerType.Increment;
        }
        private void timeFromStartInfinite(DateTime start)
        {
            this.start = start;
            infinite = true;
            timerType = TimerType.Increment;
        }
    }

    public static class GUITimerSettingsExtension
    {
        /// <summary>
        /// Overwrites both fields, so calling with no arguments clears a format or callback set
        /// earlier; applyThisInjection does the same.
        /// </summary>
        public static GUITimerSettings apply(this GUITimerSettings settings, 
            GUITimerSettings.TimeSpanFormatFunc format = null, Action onComplete = null)
        {
            settings.format = format;
            settings.onComplete = onComplete;
            return settings;
        }
        public static GUITimerSettings applyThisInjection(this GUITimerSettings settings,
            GUITimerSettings.TimeSpanFormatFunc format = null, Action onComplete = null)
        {
            settings.format = format;
            settings.onComplete = onComplete;
            return settings;
        }
    }

    public class GUITimer : IGUITimer
    {
        private readonly IServerTime _serverTime;
        private readonly ITimer _timer;

        private Dictionary<object, GUITimerSettings> _timers = new Dictionary<object, GUITimerSettings>();

        public GUITimer(IServerTime serverTime, ITimer timer)
        {
            _serverTime = serverTime;
            _timer = timer;
        }

        /// <summary>
        /// Any timer already on this field is removed first, so a field has at most one entry and
        /// Dictionary.Add cannot throw on a repeated key.
        /// </summary>
        public void createUpdateTimer(GUITimerSettings settings)
        {
            tryRemoveTimerObj(settings.textField);

            ITimerTask task;
            // With timers present, the new task is created from the first entry's task rather than
            // from the 1000 value used when the dictionary is empty.
            if (_timers.Count > 0) {
                ITimerTask firstTask = _timers.first().Value.task;
                task = _timer.create(firstTask, true, updateTextField);
                task.parameter = settings;
            } else {
                task = _timer.create(1000, true, updateTextField);
                task.parameter = settings;
            }
            settings.task = task;
            _timers.Add(settings.textField, settings);
            // Runs one update at once so the label shows a value before the first tick; if stop
            // has already passed, this completes and removes the timer immediately.
            updateTextField(task);
        }

        public void tryRemoveTimer(Text textField)
        {
            tryRemoveTimerObj(textField);
        }

        public void tryRemoveTimer(TMPro.TextMeshProUGUI textField)
        {
            tryRemoveTimerObj(textField);
        }
        
        private void tryRemoveTimerObj(object textField)
        {
            if (!_timers.ContainsKey(textField))
                return;
            
            _timers[textField].onComplete = null;
            _timer.remove(_timers[textField].task);
            _timers.Remove(textField);
        }

        /// <summary>
        /// Tries Text, then TextMeshProUGUI; if neither accepts the field, the entry and its task
        /// are removed.
        /// </summary>
        private void updateTextField(ITimerTask timerTask)
        {
            GUITimerSettings settings = (GUITimerSettings)timerTask.parameter;
            if (updateTextFieldAs<Text>(settings, updateText))
                return;

            if (updateTextFieldAs<TMPro.TextMeshProUGUI>(settings, updateText))
                return;

            tryRemoveTimerObj(settings.textField);
        }

        private bool updateTextFieldAs<T>(GUITimerSettings settings, Action<T, string> updateAction)
            where T:MonoBehaviour
        {
            // The as cast yields null for the other label type, which makes this return false so
            // the caller tries the next type.
            T textField = settings.textField as T;

            if (textField == null || textField.gameObject == null) {
                return false;
            }

            var now = _serverTime.now;

            var stop = settings.stop;
            var start = settings.start;
            // Completion needs now strictly after stop: at now == stop a decrement timer still
            // shows a zero span.
            if (now > stop && !settings.infinite) {
                // Captured before removal because tryRemoveTimerObj nulls settings.onComplete.
                Action onComplete = settings.onComplete;

                // Removed before the callback runs; if the callback recreates a timer for the same
                // label, that new timer stays.
                tryRemoveTimerObj(settings.textField);
                if (onComplete != null)
                    onComplete();
                return true;
            }

            GUITimerSettings.TimeSpanFormatFunc format = settings.format;

            string text;
            // Decrement shows stop minus now, increment now minus start; e.g. start 10:00:00 and
            // now 10:01:30 give 1 min 30 s, formatted by format, or by
            // TimeFormatter.formatTimeMedium when none is set.
            if (settings.timerType == GUITimerSettings.TimerType.Decrement) {
                var timeSpan = stop - now;
                text = format == null ? TimeFormatter.formatTimeMedium(timeSpan) : format(timeSpan);
            } else {
                var timeSpan = (now - start);
                text = format == null ? TimeFormatter.formatTimeMedium(timeSpan) : format(timeSpan);
            }
            updateAction(textField, text);
            return true;
        }

        private void updateText(Text textField, string text)
        {
            textField.text = text;
        }
        private void updateText(TMPro.TextMeshProUGUI textField, string text)
        {
            textField.text = text;
        }
    }
}
