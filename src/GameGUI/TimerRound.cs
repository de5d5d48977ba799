/*
 * Shows a countdown as text plus a fill image. An injected GUI timer calls back with the remaining
 * time, and the latest value is kept for the optional tooltip that a click on the fill opens. hide
 * removes the timer tied to the text and deactivates the object.
 */
using System;
using Common;
using Game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

namespace GameGUI {
	public class TimerRound : MonoBehaviour {
		[SerializeField]
		private Text _text;

		[SerializeField]
		private Image _fill;

		[SerializeField]
		private Image _back;

		[SerializeField]
		private GameObject _tooltipObject;

		[SerializeField]
		private string _tooltipState;

		[SerializeField]
		private bool _tooltipPossibleMultiLanguagesDescription;

		[SerializeField]
		private bool _timerRevert;

		[SerializeField]
		private float _timerMax = 1f;

		[SerializeField]
		private float _timerMin;

		private TimeSpan _value;

		private readonly LazyInjection<IGUITimer>	_guiTimer	= new LazyInjection<IGUITimer>();

		public Action<PointerEventData> OnPointerClick;
		public Action onPreShowTooltip;

		public string preTimerInjection {
			get;
			set;
		}

		private void Start() {
			// The tooltip listener is added only when a tooltip state is configured. It is added
			// first, so it runs before the OnPointerClick listener on each click.
			if (!string.IsNullOrEmpty(_tooltipState)) {
				_fill.GetComponent<Button>().onClick.AddListener(() => {
					if(onPreShowTooltip != null) {
						onPreShowTooltip();
					}
					var settings = new Tooltip.Settings(_tooltipObject == null ? _fill.gameObject : 
						_tooltipObject, _tooltipState);
					if(!string.IsNullOrEmpty(preTimerInjection)) {
						settings.preTimerInjection = preTimerInjection;
					}
					// The tooltip duration is the whole seconds of the last reported remaining
					// time, with the fraction dropped.
					settings.duration = (int)_value.TotalSeconds;
					settings.possibleMultiLanguagesDescription = _tooltipPossibleMultiLanguagesDescription;
					var tooltip = TheGame.ioc.getClass<IGUILoader>().loadPanel<Tooltip>(_tooltipObject == null ? _fill.transform :
						_tooltipObject.transform);
					tooltip.show(settings);
				});
			}
			_fill.GetComponent<Button>().onClick.AddListener(() => {
				if(OnPointerClick != null) {
					OnPointerClick(null);
				}
			});
		}

		public void showTooltip() {
			// Invoking the button's click event also fires OnPointerClick.
			_fill.GetComponent<Button>().onClick.Invoke();
		}

		public void showBack(Color color) {
			_back.color = color;
			_back.gameObject.SetActive(true);
		}

		public void showDuration(int duration) {
			_text.text = TimeFormatter.formatTimeShort(duration);
			// A reversed timer shows the minimum fill at rest; otherwise it shows the maximum.
			_fill.fillAmount = _timerRevert ? _timerMin : _timerMax;

			gameObject.SetActive(true);
		}

		public void showRemaining(long remaining, long duration, Action<TimeSpan> onUpdate = null) {
			var settings = GUITimerSettings.fromDuration(_text, remaining);
			settings.apply(value => {
				_value = value;
				// The fill is remaining seconds over duration, clamped to the min and max. For
				// example, 30 of 120 gives 0.25, or 0.75 when reversed.
				var normalized = Mathf.Clamp((float)value.TotalSeconds / duration, _timerMin, _timerMax);
				_fill.fillAmount = _timerRevert ? 1f - normalized : normalized;
				if(onUpdate != null) {
					onUpdate(value);
				}
				return TimeFormatter.formatTimeShort(value, true);
			});

			_guiTimer.instance.createUpdateTimer(settings);

			gameObject.SetActive(true);
		}

		public void showEnding(long ends, long duration) {
			var settings = GUITimerSettings.fromStop(_text, ends);
			settings.apply(value => {
				_value = value;
				var normalized = Mathf.Clamp((float)value.TotalSeconds / duration, _timerMin, _timerMax);
				_fill.fillAmount = _timerRevert ? 1f - normalized : normalized;

				return TimeFormatter.formatTimeShortRoundDown(value);
			});

			_guiTimer.instance.createUpdateTimer(settings);

			gameObject.SetActive(true);
		}

		public void showEndingDays(long ends, int durationDays) {
			var settings = GUITimerSettings.fromStop(_text, ends);
			settings.apply(value => {
				_value = value;
				// Counts whole days rounded up; for example, 2.3 days left out of 7 gives 3/7,
				// about 0.43.
				var days = Mathf.CeilToInt((float)value.TotalDays);
				var normalized = Mathf.Clamp(days / (float)durationDays, _timerMin, _timerMax);
				_fill.fillAmount = _timerRevert ? 1f - normalized : normalized;
				
				return TimeFormatter.formatTimeShort(value, true);
			});

			_guiTimer.instance.createUpdateTimer(settings);

			gameObject.SetActive(true);
		}

		public void hide() {
			_guiTimer.instance.tryRemoveTimer(_text);

			gameObject.SetActive(false);
		}
	}
}
