/*
 * Settings dialog: an apply event and toggle or button items built from parameters.
 */
using System;
namespace GameGUI.Windows
{
	public interface ISettingsWindow : IGUIDialog, IGUIView
	{
		event Action onApply;
		void showToggle(SettingsItem.Parameters parameters);
		void showButton(SettingsItem.Parameters parameters);
	}
}
