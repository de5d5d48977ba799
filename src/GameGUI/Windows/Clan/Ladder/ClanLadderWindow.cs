/*
 * Ladder window with a clan tab and a player tab, a name search field, a flag display and an
 * extended-search button. User actions are raised as events for the presenter, and the presenter
 * drives the window back through its setters and setTab. A name search is committed on Enter or
 * when the on-screen keyboard finishes. If the keyboard is abandoned by leaving the field, the
 * text reverts to the last committed search.
 */
using GameGUI.Widgets;
using GameGUI.Windows.Chat;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.Clan.Ladder
{
	public class ClanLadderWindow : GUIDialog
	{
		private const string LogTag = "ClanLadder";

		[SerializeField]
		private CustomInputField _clanNameInput;

		[SerializeField]
		private GameObject _flagRoot;

		[SerializeField]
		private Image _selectedFlag;

		[SerializeField]
		private Button advancedSearchButton;

		[SerializeField]
		private GameObject emptyLabel;

		[SerializeField]
		private ClanLadderView _clanView;
		public ClanLadderView clanView { get { return _clanView; } }

		[SerializeField]
		private PlayerLadderView _playersView;
		public PlayerLadderView playersView { get { return _playersView; } }


		[SerializeField]
		private TabPanel _tabPabelPrefab;
		private TabPanel<ClanLadderPresenter.Tabs> _tabPabel;

		/// <summary>
		/// Until Start has created the tab panel this reports Clans, which matches the tab Start
		/// then selects.
		/// </summary>
		public ClanLadderPresenter.Tabs currentTab { get  { return _tabPabel == null ? ClanLadderPresenter.Tabs.Clans : _tabPabel.currentTab; } }

		private TouchScreenKeyboard keyboard;
		private string _searchNameInputLastText;

		private readonly LazyInjection<IClanHelper> _clanHelper = new LazyInjection<IClanHelper>();
		private readonly LazyInjection<Data.ILocalization> _localization = new LazyInjection<Data.ILocalization>();

		public event Action<ClanLadderPresenter.Tabs> onExtendedSearch;
		public event Action<string> onNameSearchChanged;
		public event Action<ClanLadderPresenter.Tabs> onTabChangedEvent;

		protected override void Start()
		{
			base.Start();

			advancedSearchButton.onClick.AddListener(changeSearchContent);
			_clanNameInput.onValueChanged.AddListener(getKeyboard);

			_tabPabel = _tabPabelPrefab.init<ClanLadderPresenter.Tabs>(null);
			_tabPabel.onSelected += onTabChanged;
			_tabPabel.currentTab = ClanLadderPresenter.Tabs.Clans;
		}

		/// <summary>
		/// The keyboard reference is taken on every edit. Done and not canceled while the field is
		/// focused commits the search. Still open when the field has lost focus restores the last
		/// committed text. Either way the reference is dropped so the case is handled once.
		/// </summary>
		public void Update()
		{
			if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
				confirmChangeNameSearch();

			if (keyboard != null && keyboard.done == true && keyboard.wasCanceled == false && _clanNameInput.isFocused)
			{
				confirmChangeNameSearch();
				keyboard = null;
			}

			if (keyboard != null && keyboard.done == false && keyboard.wasCanceled == false && _clanNameInput.isFocused == false)
			{
				_clanNameInput.text = _searchNameInputLastText;
				keyboard = null;
			}
		}

		public void setEmptyLabel(bool isEmpty)
		{
			emptyLabel.SetActive(isEmpty);
		}

		public void changeSelectedFlag(string flagId)
		{
			_selectedFlag.sprite = _clanHelper.instance.getFlagSprite(flagId);
		}

		public void setSearchClanName(string clanName)
		{
			_clanNameInput.text = clanName;
		}

		public void changeLoading(bool isActive)
		{
			loadingActive = isActive;
		}

		/// <summary>
		/// The flag display belongs only to the clan tab, so it is hidden along with the clan list
		/// on the player tab.
		/// </summary>
		public void setTab(ClanLadderPresenter.Tabs tab)
		{
			_flagRoot.gameObject.SetActive(tab == ClanLadderPresenter.Tabs.Clans);
			_clanView.gameObject.SetActive(tab == ClanLadderPresenter.Tabs.Clans);
			_playersView.gameObject.SetActive(tab == ClanLadderPresenter.Tabs.Players);
		}

		private void confirmChangeNameSearch()
		{
			_searchNameInputLastText = _clanNameInput.text;
			onNameSearchChanged?.Invoke(_searchNameInputLastText);
		}

		/// <summary>
		/// Pushes the field's current text as a name search before opening extended search, so the
		/// search window starts from that name.
		/// </summary>
		private void changeSearchContent()
		{
			onNameSearchChanged(_clanNameInput.text);
			onExtendedSearch?.Invoke(_tabPabel.currentTab);
		}

		private void getKeyboard(string text)
		{
			keyboard = _clanNameInput.getkeyBoard();
		}

		private void onTabChanged(ClanLadderPresenter.Tabs tab)
		{
			onTabChangedEvent?.Invoke(tab);
		}
	}
}
