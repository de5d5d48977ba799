/*
 * Settings dialog that builds its rows at runtime. Awake hides the toggle and button templates and
 * wires the apply button to onApply. Each showToggle or showButton then clones a template under
 * the content transform, activates the clone and hands it its parameters.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows
{
	/// <summary>
	/// Settings window: a list of toggle and button rows and an apply button.
	/// </summary>
	public class SettingsWindow : GUIDialog, ISettingsWindow
	{
		[SerializeField] private Transform _content;
		[SerializeField] private SettingsToggle _togglePrefab;
		[SerializeField] private SettingsButton _buttonPrefab;
		[SerializeField] private Button _applyButton;

		public event Action onApply;

		protected override void Awake()
		{
			base.Awake();
			_togglePrefab.gameObject.SetActive(false);
			_buttonPrefab.gameObject.SetActive(false);
			_applyButton.onClick.AddListener(() => { if (onApply != null) onApply(); });
		}

		public void showToggle(SettingsItem.Parameters parameters)
		{
			addItem(_togglePrefab, parameters);
		}

		public void showButton(SettingsItem.Parameters parameters)
		{
			addItem(_buttonPrefab, parameters);
		}

		private void addItem(SettingsItem prefab, SettingsItem.Parameters parameters)
		{
			var item = Instantiate(prefab, _content);
			// The clone copies the template's hidden state, so it is activated before init fills
			// it.
			item.gameObject.SetActive(true);
			item.init(parameters);
		}
	}
}
