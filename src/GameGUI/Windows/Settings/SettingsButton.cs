/*
 * A settings row with an icon, a button sprite and an action button. ButtonParameters adds the
 * icon key, sprite, button text key and action to the base title and description. init runs the
 * base setup, casts the parameters, localizes the texts and wires the click to the action.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows
{
	/// <summary>
	/// Settings row with an icon and an action button.
	/// </summary>
	public class SettingsButton : SettingsItem
	{
		public class ButtonParameters : Parameters
		{
			public readonly string locKeyIcon;
			public readonly Sprite typeColor;
			public readonly string locTextOnButton;
			public readonly Action action;

			public ButtonParameters(string locKeyTitle, string locKeyDescription, string locKeyIcon, Sprite typeColor, string locTextOnButton, Action action)
				: base(locKeyTitle, locKeyDescription)
			{
				this.locKeyIcon = locKeyIcon;
				this.typeColor = typeColor;
				this.locTextOnButton = locTextOnButton;
				this.action = action;
			}
		}

		[SerializeField] private Text _icon;
		[SerializeField] private Button _button;
		[SerializeField] private Text _buttonText;

		public override void init(Parameters parameters)
		{
			base.init(parameters);
			// Any other Parameters type fails this cast with InvalidCastException.
			var p = (ButtonParameters)parameters;
			_icon.text = localized(p.locKeyIcon);
			// The sprite is set only when the button has an image.
			if (_button.image != null)
				_button.image.sprite = p.typeColor;
			_buttonText.text = localized(p.locTextOnButton);
			// The action is checked at click time, so a null action makes the button do nothing.
			_button.onClick.AddListener(() => { if (p.action != null) p.action(); });
		}
	}
}
