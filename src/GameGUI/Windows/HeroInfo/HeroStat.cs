/*
 * Displays one hero statistic as a text value with two optional bars: a _current slider for the
 * value, and an _additional slider with a difference label that compares it against a proposed
 * next value. Call init first to set the colors and percent mode, because the percent flag decides
 * how every later value is formatted. showChange and showChangeWithDispersion pass the
 * interpolation to the GUI animation service, which feeds intermediate values back into showStat.
 * attachPopup makes the object clickable and opens a tooltip whose text is localized lazily from a
 * string key.
 */
using System;
using Common;
using Data;
using GameGUI.Animations;
using Platform;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.HeroInfo {
    public class HeroStat : MonoBehaviour {

        [SerializeField] private Image _icon;
        [SerializeField] private Text _value;
        [SerializeField] private Text _valueAdditional;
        [SerializeField] private Slider _current;
		[SerializeField] private Slider _additional;

		private bool _isPercent;
		/// <summary>
		/// Last value shown; statDiff measures comparisons against it, so showStat must run before
		/// showCompare.
		/// </summary>
		private float _currentValue;

		private object _data;
		private String _tooltipTitle;
		private String _tooltipDescription;

		private readonly LazyInjection<IGUILoader> _guiLoader = new LazyInjection<IGUILoader>();
		private readonly LazyInjection<ILocalization> _localization = new LazyInjection<ILocalization>();
		private readonly LazyInjection<IGUIAnimation> _guiAnimation = new LazyInjection<IGUIAnimation>();

		public Text value { get { return _value; } }

		private void Awake() {
			if(_current != null)
				_current.minValue = _additional.minValue = 0;
		}

		public void init(Color baseColor, Color additionalColor, Color imageColor, Sprite sprite = null, bool isPercent = false) {
			_value.color = baseColor;
			_valueAdditional.color = additionalColor;
			_icon.color = imageColor;
			if(sprite != null)
				_icon.sprite = sprite;
			_isPercent = isPercent;
		}

        public void showStat(float currentValue, float maximumValue) {
            // Both sliders share the same range, so the compare bar lines up with the current bar.
            _current.maxValue = _additional.maxValue = maximumValue;
            showStat(currentValue);
        }

		public void showStat(float currentValue) {
			_currentValue = currentValue;
			// Percent values are stored as fractions: 0.125 becomes Math.Round(12.5, 1) and is
			// shown as "12.5 %"; other values go through floorFloat.
			_value.text = _isPercent ? string.Format("{0, 1} %", Math.Round(currentValue * 100, 1)) : currentValue.floorFloat().ToString();
            if (_current != null) {
                _current.value = currentValue;
            }
		}  
		
		public void showStatWithDispersion(float currentValue, float maximumValue, float dispersion) {
            showStat(currentValue, maximumValue);
            // A dispersion at or below Epsilon keeps the single value written by showStat;
            // otherwise the text becomes a range, e.g. 100 with 0.1 gives diff 10 and the bounds
            // 90 and 110 before floorFloat.
            if (dispersion > Mathf.Epsilon) {
                float diff = currentValue * dispersion;
                _value.text = string.Format("{0} – {1}", (currentValue - diff).floorFloat(), (_currentValue + diff).floorFloat());
            }
		}

		public void showCompare(float nextValue) {
		    if (_additional != null) {
		        _additional.value = nextValue;
                _additional.gameObject.SetActive(true);
		    }
			_valueAdditional.text = statDiff(nextValue);
			_valueAdditional.gameObject.SetActive(true);
		}

		public void showChange(float before, float after) {
			_guiAnimation.instance.changeNumber(new NumberAdditionSettings {
				target = gameObject,
				from = before,
				to = after,
				onChange = showStat
			});
		}
		
        public void showChangeWithDispersion(float before, float after, float dispersion) {
            _guiAnimation.instance.changeNumber(new NumberAdditionSettings {
                target = gameObject,
                from = before,
                to = after,
                onChange = (value) => {
                    if (dispersion > Mathf.Epsilon) {
                        // Reuses the existing slider maximum, so showStat(current, maximum) must
                        // have set it first.
                        showStatWithDispersion(value, _current.maxValue, dispersion);
                    } else {
                        showStat(value);
                    }
                }
            });
        }

		public void stopAnimation() {
			_guiAnimation.instance.stopAnimationRecursive(gameObject);
		}

		public void hideCompare() {
		    if (_additional != null) {
                _additional.gameObject.SetActive(false);
		    }
			_valueAdditional.gameObject.SetActive(false);
		}

		public void attachPopup(object data) {
			var button = gameObject.getOrAddComponent<ButtonExtended>();
			_data = data;
			// Clearing the texts makes showTooltip localize the new data on the next click.
			_tooltipTitle = _tooltipDescription = null;

			// Removing before adding keeps exactly one handler when attachPopup is called again
			// for new data.
			button.onClickSingle -= showTooltip;
			button.onClickSingle += showTooltip;
		}

		private void showTooltip() {
			if(_tooltipDescription == null) {
				initText(_data);
			}
			var tooltip = _guiLoader.instance.loadPanel<Tooltip>(transform);
			var settings = new Tooltip.Settings {
				title = _tooltipTitle,
				description = _tooltipDescription,
				appendToGO = gameObject
			};
			tooltip.show(settings);
		}

		private void initText(object data) {
			var parameter = (String) data;
            _tooltipTitle = _localization.instance.localizedOrKey("hero/stat", parameter, "name");
            _tooltipDescription = _localization.instance.localizedOrKey("hero/stat", parameter, "description");
        }

		private string statDiff(float next) {
			int diff = _isPercent ? next.floatToPercent() - _currentValue.floatToPercent() : next.floorFloat() - _currentValue.floorFloat();
			// Only increases produce text; an equal or lower next value leaves the label empty.
			return diff > 0 ? string.Format(_isPercent ? "+{0}%" : "+{0}", diff) : string.Empty;
		}
	}
}
