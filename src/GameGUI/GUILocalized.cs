/*
 * Fills Unity Text and TextMeshPro components with localized strings. Serialized entries tie a
 * target object to one or more state-keyed path values, and a separate list serves tab buttons.
 * Awake subscribes update to the localization service's change event and runs it once; OnDestroy
 * unsubscribes. update fills only entries with a single unparametrized path; the rest wait for
 * callers to pass a state and format arguments. Lookup finds the entry by target, picks the path
 * by lowercased state, formats it, maps "#empty" to a blank and otherwise asks the service,
 * showing the key on failure.
 */
using System;
using System.Collections.Generic;
using Data;
using GameGUI.UniversalText;
using TMPro;
using UnityEngine;
using UnityEngine.UI;



namespace GameGUI
{

public class GUILocalized : MonoBehaviour
{
	private const string LogTag = "GUILocalized";

	/// <summary>
	/// A path value that blanks the text without any lookup.
	/// </summary>
	private const string Empty = "#empty";

	private readonly LazyInjection<ILog> _log = new LazyInjection<ILog>();
	private readonly LazyInjection<ILocalization> _localization = new LazyInjection<ILocalization>();

	[SerializeField]
	private List<Localizable> _localizedItems;

	[SerializeField]
	private List<Localizable> _localizedTabs;

	private void Awake()
	{
		// Subscribing before the first pass means later locale reloads rerun update too.
		_localization.instance.onUpdated += update;
		update();
	}

	private void OnDestroy()
	{
		_localization.instance.onUpdated -= update;
	}

	private void update()
	{
		if (_localizedItems == null || _localizedItems.Count == 0)
		{
			return;
		}

		foreach (var item in _localizedItems)
		{
			// Each pass follows a (re)load of the locale data, so earlier translations may be stale.
			item.translated = false;
			if(item.localizationPaths == null || item.localizationPaths.Count == 0)
			{
				_log.instance.LogErrorFormat(LogTag, "game object '{0}' has no localization paths!", gameObject.name);
				continue;
			}

			// Entries with several states or a "{0}" placeholder need caller input and are skipped
			// here.
			if(item.localizationPaths.Count > 1 || item.translated || item.localizationPaths[0].parametrized)
			{
				continue;
			}

			var path = item.localizationPaths[0];
			if (string.IsNullOrEmpty(path.value))
			{
				_log.instance.LogErrorFormat(LogTag, "missing localization path on '{0}'", item.target.name);
				continue;
			}

			// Prefers the legacy Text component and falls back to TextMeshPro; if neither exists,
			// innerTranslate logs an error.
			Component text = item.target.GetComponent<Text>();
			if (text == null)
			{
				text = item.target.GetComponent<TextMeshProUGUI>();

			}

			// A null state selects a path whose state is empty, so a single path that has a state
			// fails here and is logged.
			innerTranslate(null, text);
		}
	}

	public bool translated(GameObject targetGO)
	{
		// False both when no entry exists and when its last lookup failed.
		Localizable localizable = _localizedItems.Find(localizable1 => localizable1.target == targetGO);
		return localizable != null && localizable.translated;
	}

	public void translate(TabButton target)
	{
		string loweredName = target.name.ToLower();
		// Only the first path's state is compared, so it must be stored lowercase: a tab named
		// "Ships" matches state "ships".
		var item = _localizedTabs.Find(item1 => item1.localizationPaths[0].state == loweredName);
		if (item != null)
		{
			// Goes straight to the service, bypassing the "#empty" sentinel and the translated
			// flag.
			target.text.text = localized(item.localizationPaths[0].value);
		}
		else
		{
			_log.instance.LogErrorFormat(LogTag, "missing localization for '{0}' tab", target.name);
		}
	}

	#region translations

	public TextMeshProUGUI translate(TextMeshProUGUI target, params object[] pathInjections)
	{
		innerTranslate(null, target, pathInjections);
		return target;
	}

	public Text translate(Text target, params object[] pathInjections)
	{
		innerTranslate(null, target, pathInjections);
		return target;
	}

	public TextMeshProUGUI translate(object state, TextMeshProUGUI target, params object[] pathInjections)
	{
		// The state object is turned into text, for example an enum value's name, then lowercased
		// during lookup.
		innerTranslate(state.ToString(), target, pathInjections);
		return target;
	}

	public Text translate(object state, Text target, params object[] pathInjections)
	{
		innerTranslate(state.ToString(), target, pathInjections);
		return target;
	}

	public string localized(string localizationPath)
	{
		return _localization.instance.localizedOrKey(localizationPath);
	}

	public string localized(Component target, params object[] pathInjections)
	{
		return localized(null, target.gameObject, pathInjections);
	}

	public string localized(object state, Component target, params object[] pathInjections)
	{
		return localized(state.ToString(), target.gameObject, pathInjections);
	}

	private void innerTranslate(string state, Component target, params object[] pathInjections)
	{
		if (target == null)
		{
			_log.instance.LogError(LogTag, "trying to localize non-existant game object");
			return;
		}

		string result = localized(state, target.gameObject, pathInjections);

		// A failed lookup passes null on to the component.
		target.text(result);
	}

	private string localized(string state, GameObject targetGO, params object[] pathInjections)
	{
		var item = _localizedItems.Find(localizable => localizable.target == targetGO);
		if (item == null)
		{
			_log.instance.LogErrorFormat(LogTag, "missing localization info for game object '{0}' on game object '{1}'. Are you asking the right GUILocalized? Have you linked the right game object with text components?", targetGO.name,
				name);
			return null;
		}

		var paths = item.localizationPaths;
		if (paths == null || paths.Count == 0)
		{
			_log.instance.LogErrorFormat(LogTag, "missing localization paths for '{0}' on game object '{1}'", item.target.name, name);
			return null;
		}

		// Stored states must be lowercase: state "Locked" matches a path with state "locked".
		var stateLowered = string.IsNullOrEmpty(state) ? string.Empty : state.ToLower();

		// With no state, the first path whose own state is null or empty wins.
		var path = string.IsNullOrEmpty(stateLowered) ? paths.Find(p => string.IsNullOrEmpty(p.state)) : paths.Find(p => p.state == stateLowered);
		if (path == null)
		{
			_log.instance.LogErrorFormat(LogTag, "localization path for state '{0}' for '{1}' on game object '{2}' not found", stateLowered , targetGO.name, name);
			return null;
		}

		// Value "level_{0}" with argument 3 becomes key "level_3"; a value without placeholders is
		// unchanged by an empty argument list.
		var localizationPath = pathInjections == null ? path.value : string.Format(path.value, pathInjections);

		// The sentinel is compared after formatting and counts as a successful translation.
		if(string.CompareOrdinal(localizationPath, Empty)==0)
		{
			item.translated = true;
			return string.Empty;
		}

		string translated;
		// The flag records only this latest lookup; on failure the key itself is shown.
		item.translated = _localization.instance.tryLocalize(localizationPath, out translated);
		return item.translated ? translated : localizationPath;
	}

	#endregion

	#region classes

	[Serializable]
	public class Localizable
	{
		public GameObject target;

		public List<MultiLocalizablePaths> localizationPaths;

		/// <summary>
		/// Runtime-only status, cleared at the start of each update pass.
		/// </summary>
		[NonSerialized]
		public bool translated;
	}

	[Serializable]
	public class MultiLocalizablePaths
	{
		public string state;
		public string value;

		public bool parametrized
		{
			// Only the literal "{0}" marks a value as parametrized; a value using just "{1}" does
			// not.
			get { return value.Contains("{0}"); }
		}
	}

	#endregion
}
}
