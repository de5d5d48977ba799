/*
 * Settings row that cycles through a fixed list of localization keys. init hooks the previous and
 * next buttons to step, which wraps the index, redraws the value and reports the new index through
 * the optional setter.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows
{
	/// <summary>
	/// Settings row that steps through a list of values with previous and next buttons.
	/// </summary>
	public class SettingsToggle : SettingsItem
	{
		public class ToogleParameters : Parameters
		{
			public readonly string[] parameters;
			public readonly Action<int> setter;
			public int current;

			public ToogleParameters(string locKeyTitle, string[] parameters, int current, Action<int> setter, string locKeyDescription = null)
				: base(locKeyTitle, locKeyDescription)
			{
				this.parameters = parameters;
				this.current = current;
				this.setter = setter;
			}
		}

		[SerializeField] private Text _value;
		[SerializeField] private Button _previousButton;
		[SerializeField] private Button _nextButton;

		private ToogleParameters _parameters;

		public override void init(Parameters parameters)
		{
			base.init(parameters);
			// init must receive a ToogleParameters; any other Parameters makes this cast throw.
			_parameters = (ToogleParameters)parameters;
			_previousButton.onClick.AddListener(() => step(-1));
			_nextButton.onClick.AddListener(() => step(1));
			updateValue();
		}

		private void step(int delta)
		{
			int count = _parameters.parameters.Length;
			// C# % keeps the sign of the dividend, so count is added before the second modulo to
			// keep the index non-negative. With 3 values, 0 stepped by -1 gives (-1 % 3 + 3) % 3 =
			// 2, and 2 stepped by +1 gives 0.
			_parameters.current = ((_parameters.current + delta) % count + count) % count;
			updateValue();
			if (_parameters.setter != null)
				_parameters.setter(_parameters.current);
		}

		private void updateValue()
		{
			_value.text = localized(_parameters.parameters[_parameters.current]);
		}
	}
}
