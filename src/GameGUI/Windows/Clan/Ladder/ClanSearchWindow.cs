/*
 * Extended search dialog for the ladder. It shows clan filters (flag, member count, rating,
 * can-join) or player filters (power, rating, without-clan) according to the tab it was opened
 * for. setDefaultValue fills the controls from the current SearchParameters. Pressing apply builds
 * a fresh SearchParameters from the controls and raises onSearchParametersChange, which the
 * presenter uses to close the dialog and restart the search.
 */
using GameGUI.Widgets;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.Clan.Ladder
{
	public class ClanSearchWindow: GUIDialog
	{
		private const string LogTag = "ClanSearch";

		private readonly Dictionary<string, int[]> members = new Dictionary<string, int[]> {
			{ "all", new int[] { -1, -1 } },
			{ "range_1", new int[] { 1, 5 } },
			{ "range_2", new int[] { 5, 10 } },
			{ "range_3", new int[] { 10, 15 } },
			{ "range_4", new int[] { 15, 20 } },
		};

		[SerializeField]
		private InputField _clanNameInput;

		[SerializeField]
		private Image _flagRoot;

		[SerializeField]
		private Image _selectedFlag;

		[SerializeField]
		private ClanFlagList clanFlags;

		[SerializeField]
		private InputField _memberInput;

		[SerializeField]
		private InputField _ratingInput;

		[SerializeField]
		private InputField _powerInput;

		[SerializeField]
		private InputField _userRatingInput;

		[SerializeField]
		private TabPanel _canJoinToggle;

		[SerializeField]
		private TabPanel _onlyWhithoutClanToggle;

		[SerializeField]
		private Button searchApplyButton;

		[SerializeField]
		private GameObject _clansContent;

		[SerializeField]
		private GameObject _usersContent;

		private LazyInjection<IClanHelper> _clanHelper = new LazyInjection<IClanHelper>();
		private readonly LazyInjection<Data.ILocalization> _localization = new LazyInjection<Data.ILocalization>();
		public event Action<SearchParameters> onSearchParametersChange;

		protected override void Start()
		{
			base.Start();

			searchApplyButton.onClick.AddListener(searchParametersChanged);
		}

		public void init(ClanLadderPresenter.Tabs searchTab)
		{
			_flagRoot.gameObject.SetActive(searchTab == ClanLadderPresenter.Tabs.Clans);
			_clansContent.SetActive(searchTab == ClanLadderPresenter.Tabs.Clans);
			_usersContent.SetActive(searchTab == ClanLadderPresenter.Tabs.Players);
		}

		public void setFlags(List<string> flags)
		{
			clanFlags.updateFlagList(flags);
			clanFlags.onFlagSelected += flagSelected;
		}

		/// <summary>
		/// A null numeric filter is shown as "0". Toggles are initialised before their current
		/// index is set, so the index refers to the off/on options.
		/// </summary>
		public void setDefaultValue(SearchParameters searchParams)
		{
			clanFlags.selectFlag(searchParams.country);
			flagSelected(searchParams.country);

			_memberInput.text = searchParams.members_from.HasValue ? searchParams.members_from.Value.ToString() : "0";
			_ratingInput.text = searchParams.points_from.HasValue ? searchParams.points_from.Value.ToString() : "0";
			_powerInput.text = searchParams.power_from.HasValue ? searchParams.power_from.Value.ToString() : "0";
			_userRatingInput.text = searchParams.raiting_from.HasValue ? searchParams.raiting_from.Value.ToString() : "0";
			_clanNameInput.text = searchParams.name;

			initToggled();
			_canJoinToggle.current = searchParams.available;
			_onlyWhithoutClanToggle.current = searchParams.without_clan_only;
		}

		private void flagSelected(string flagId)
		{
			_selectedFlag.sprite = _clanHelper.instance.getFlagSprite(flagId);
		}

		/// <summary>
		/// Both toggles get the same two options, localised off then on, so index 0 means off and
		/// index 1 means on.
		/// </summary>
		private void initToggled()
		{
			var toggleList = new List<string>() { _localization.instance.localizedOrKey("dialog/settings/toggle/off"), _localization.instance.localizedOrKey("dialog/settings/toggle/on") };
			_canJoinToggle.init(toggleList.ToArray());
			_onlyWhithoutClanToggle.init(toggleList.ToArray());
		}

		/// <summary>
		/// int.TryParse leaves 0 on failure, so empty or non-numeric text such as "abc" becomes a
		/// filter of 0. All four numeric filters are therefore always set.
		/// </summary>
		private void searchParametersChanged()
		{
			var searchParam = new SearchParameters();
			var parsedValue = 0;

			int.TryParse(_memberInput.text, out parsedValue);
			searchParam.members_from = parsedValue;

			int.TryParse(_ratingInput.text, out parsedValue);
			searchParam.points_from = parsedValue;

			int.TryParse(_powerInput.text, out parsedValue);
			searchParam.power_from = parsedValue;

			int.TryParse(_userRatingInput.text, out parsedValue);
			searchParam.raiting_from = parsedValue;

			// Country and name stay null when nothing is selected or typed. The presenter then
			// saves no region, and the name search is left unset.
			if (!string.IsNullOrEmpty(clanFlags.selectedFlag))
				searchParam.country = clanFlags.selectedFlag;

			if (!string.IsNullOrEmpty(_clanNameInput.text))
				searchParam.name = _clanNameInput.text;

			searchParam.available = _canJoinToggle.current;
			searchParam.without_clan_only = _onlyWhithoutClanToggle.current;
			onSearchParametersChange?.Invoke(searchParam);
		}
	}
}
