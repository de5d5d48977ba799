/*
 * Base for the rows of the settings window. init writes the localized title and shows the
 * description only when a description key is given. localized resolves every key under the shared
 * "dialog/settings" path, so subclasses use it for their own labels too.
 */
using Data;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows
{
	/// <summary>
	/// One row of the settings window: a title and a description under "dialog/settings".
	/// </summary>
	public abstract class SettingsItem : MonoBehaviour
	{
		public const string LocPathBase = "dialog/settings";

		public class Parameters
		{
			public readonly string locKeyTitle;
			public readonly string locKeyDescription;

			public Parameters(string locKeyTitle, string locKeyDescription)
			{
				this.locKeyTitle = locKeyTitle;
				this.locKeyDescription = locKeyDescription;
			}
		}

		[SerializeField] private Text _title;
		[SerializeField] private Text _description;

		protected readonly LazyInjection<ILocalization> _localization = new LazyInjection<ILocalization>();

		public virtual void init(Parameters parameters)
		{
			_title.text = localized(parameters.locKeyTitle);
			// A null or empty description key hides the description object instead of leaving
			// blank text, and the text is written only when a key exists.
			_description.gameObject.SetActive(!string.IsNullOrEmpty(parameters.locKeyDescription));
			if (!string.IsNullOrEmpty(parameters.locKeyDescription))
				_description.text = localized(parameters.locKeyDescription);
		}

		protected string localized(string key)
		{
			return _localization.instance.localizedOrKey(LocPathBase, key);
		}
	}
}
