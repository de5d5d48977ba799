/*
 * A passive profile view. A presenter pushes values in through write-only properties and setter
 * methods, and hears about button clicks and tab changes through events. In Awake, each Tab value
 * gets its own clone of the tab content template. The presenter then fills those clones with stats
 * panels and Stat rows through createStatsPanel and addStat. showTab makes one container visible
 * at a time. Disabled tabs are kept in a set that the tab panel consults before it allows a
 * selection. The clan, invite, private chat, ship and ban blocks are each shown or hidden by their
 * own setter.
 */
using System;
using System.Collections.Generic;
using Common;
using Data.GameObjects;
using Data.GameObjects.Clan;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.Profile
{
	/// <summary>
	/// Profile window: header, tabs with their stats panels, the pie chart and the clan block.
	/// </summary>
	public class ProfileWindow : GUIDialog, IProfileView
	{
		private const string LocPathBase = "dialog/profile";

		[SerializeField] private Text _level;
		[SerializeField] private Text _profileName;
		[SerializeField] private Image _avatar;
		[SerializeField] private Text _playerScore;
		[SerializeField] private Button _editButton;
		[SerializeField] private Button _leaveButton;
		[SerializeField] private Button _lookAtShipButton;
		[SerializeField] private Button _privateChatButton;
		[SerializeField] private Button _unblockPrivateChatButton;
		[SerializeField] private Text _privateChatReason;
		[SerializeField] private Button _inviteButton;
		[SerializeField] private Text _inviteReason;
		[SerializeField] private GameObject _inputBlocker;
		[SerializeField] private TabPanel _tabPanel;
		[SerializeField] private Transform _tabContent;
		[SerializeField] private Transform _statsPanelPrefab;
		[SerializeField] private Stat _statPrefab;
		[SerializeField] private Stat[] _statTemplates;
		[SerializeField] private ProfileChart _chart;
		[SerializeField] private Image _mainProgress;
		[SerializeField] private Text _mainProgressText;
		[SerializeField] private Image[] _regionProgress;
		[SerializeField] private GameObject _clanBlock;
		[SerializeField] private Text _clanName;
		[SerializeField] private Image _clanAvatar;
		[SerializeField] private Text _clanCountry;
		[SerializeField] private GameObject _clanInWar;
		[SerializeField] private Text _clanLeague;
		[SerializeField] private GameObject _banBlock;
		[SerializeField] private Text _banReason;

		private readonly LazyInjection<Data.ILocalization> _localization = new LazyInjection<Data.ILocalization>();
		private readonly LazyInjection<Server.IServerTime> _serverTime = new LazyInjection<Server.IServerTime>();
		private readonly Dictionary<Tab, Transform> _tabContents = new Dictionary<Tab, Transform>();
		private readonly HashSet<Tab> _disabledTabs = new HashSet<Tab>();
		/// <summary>
		/// Array position is the tab index in the tab panel. disableTabButton uses (int)tab as that
		/// index, which matches only while the enum values run 0, 1, 2 and so on in declaration
		/// order.
		/// </summary>
		private readonly Tab[] _tabs = Utils.getEnumValues<Tab>();

		public event Action<Tab> onTabChanged;
		public event Action onOpenPortraits;
		public event Action onClanLeave;
		public event Action onInviteToClan;
		public event Action onLookAtShip;
		public event Action onOpenPrivateChat;
		public event Action onUnblockPrivateChat;

		public int level { set { _level.text = value.ToString(); } }
		public string profileName { set { _profileName.text = value; } }
		/// <summary>
		/// The value is a Resources path. The same loading is used for the clan avatar.
		/// </summary>
		public string profileAvatarImage { set { _avatar.sprite = Resources.Load<Sprite>(value); } }
		public bool editButton { set { _editButton.gameObject.SetActive(value); } }
		public bool leaveButton { set { _leaveButton.gameObject.SetActive(value); } }
		public bool lookAtShipButton { set { _lookAtShipButton.gameObject.SetActive(value); } }
		public bool privateChatButton { set { _privateChatButton.gameObject.SetActive(value); } }
		public bool chartActive { set { _chart.gameObject.SetActive(value); } }
		public bool blockInput { set { _inputBlocker.SetActive(value); } }
		public string playerScore { set { _playerScore.text = value; } }

		protected override void Awake()
		{
			base.Awake();
			_statsPanelPrefab.gameObject.SetActive(false);
			// One stats container a tab, copied from the template.
			foreach (var tab in _tabs)
			{
				// Each clone sits beside the template under the same parent and is named after its
				// tab, so every Tab value has a container before the presenter asks for one.
				var content = Instantiate(_tabContent, _tabContent.parent);
				content.name = tab.ToString();
				_tabContents[tab] = content;
			}
			// The template is hidden only after cloning, so the clones keep its active state until
			// showTab picks one.
			_tabContent.gameObject.SetActive(false);
			_statPrefab.gameObject.SetActive(false);
			_editButton.onClick.AddListener(() => onOpenPortraits?.Invoke());
			_leaveButton.onClick.AddListener(() => onClanLeave?.Invoke());
			_inviteButton.onClick.AddListener(() => onInviteToClan?.Invoke());
			_lookAtShipButton.onClick.AddListener(() => onLookAtShip?.Invoke());
			_privateChatButton.onClick.AddListener(() => onOpenPrivateChat?.Invoke());
			_unblockPrivateChatButton.onClick.AddListener(() => onUnblockPrivateChat?.Invoke());
			// Each label key is "dialog/profile/tab/" plus the tab name in lower case. The second
			// argument lets the panel refuse any tab listed in _disabledTabs.
			_tabPanel.init(Array.ConvertAll(_tabs, tab => _localization.instance.localizedOrKey(LocPathBase + "/tab/" + tab.ToString().ToLower())), index => !_disabledTabs.Contains(_tabs[index]));
			_tabPanel.onSelected += index => onTabChanged?.Invoke(_tabs[index]);
		}

		public void showTab(Tab tab)
		{
			foreach (var pair in _tabContents)
				pair.Value.gameObject.SetActive(pair.Key == tab);
		}

		public void showChart(List<Chart> parts)
		{
			_chart.show(parts);
		}

		public void setMainProgress(float mainProgressNormalized, List<float> regions)
		{
			_mainProgress.fillAmount = mainProgressNormalized;
			// The fill and the text come from the same value. For example, 0.456 fills 45.6% of
			// the bar and shows "46%".
			_mainProgressText.text = Mathf.RoundToInt(mainProgressNormalized * 100) + "%";
			for (int i = 0; i < _regionProgress.Length; i++)
				_regionProgress[i].fillAmount = i < regions.Count ? regions[i] : 0;
		}

		public void setClanData(string clanName, string clanAvatar, string clanCountry, bool clanInWar, string league)
		{
			_clanBlock.SetActive(true);
			_clanName.text = clanName;
			_clanAvatar.sprite = Resources.Load<Sprite>(clanAvatar);
			_clanCountry.text = clanCountry;
			_clanInWar.SetActive(clanInWar);
			_clanLeague.text = league;
		}

		public void setInviteClan(InviteReason inivteReason)
		{
			// With none the button is hidden, and with canInvite it can be clicked. Any other
			// reason shows the button disabled, with text from "dialog/profile/invite/" plus the
			// reason's name.
			_inviteButton.gameObject.SetActive(inivteReason != InviteReason.none);
			_inviteButton.interactable = inivteReason == InviteReason.canInvite;
			_inviteReason.text = inivteReason == InviteReason.canInvite || inivteReason == InviteReason.none
				? string.Empty : _localization.instance.localizedOrKey(LocPathBase + "/invite/" + inivteReason);
		}

		public void revisibleClanItems(bool personInClan)
		{
			_clanBlock.SetActive(personInClan);
		}

		public void disableTabButton(Tab tab)
		{
			_disabledTabs.Add(tab);
			// The tab goes into the set so the panel's check rejects it, and its button is
			// disabled as well.
			_tabPanel.tabButton((int)tab).isEnabled = false;
		}

		public void refreshLeaveBtn(bool inWar)
		{
			_leaveButton.interactable = !inWar;
		}

		public Transform createStatsPanel(Tab tab)
		{
			// Panels go into the tab's own container, so they show and hide with that tab.
			var panel = Instantiate(_statsPanelPrefab, _tabContents[tab]);
			panel.gameObject.SetActive(true);
			return panel;
		}

		public Stat addStat(Transform parent, string stat)
		{
			return addStat(parent, stat, null);
		}

		public Stat addStat(Transform parent, string stat, string statTemplateName)
		{
			// The template is matched by object name. A null name or no match falls back to
			// _statPrefab.
			var template = Array.Find(_statTemplates, t => t.name == statTemplateName) ?? _statPrefab;
			var item = Instantiate(template, parent);
			item.gameObject.SetActive(true);
			item.statName = stat;
			return item;
		}

		public void setPrivateChatButtonState(ButtonState state, string unavalibleReason, long? timerInjection)
		{
			_privateChatButton.gameObject.SetActive(state != ButtonState.Invisible);
			// Only Avalible can be clicked. Blocked also shows the unblock button.
			_privateChatButton.interactable = state == ButtonState.Avalible;
			_unblockPrivateChatButton.gameObject.SetActive(state == ButtonState.Blocked);
			// An empty reason clears the text. With a timer, "{0}" in the localized text is
			// replaced by the time left until that timestamp. For example, a value 90 seconds past
			// the server's now shows the short form of 90 seconds.
			_privateChatReason.text = string.IsNullOrEmpty(unavalibleReason) ? string.Empty
				: timerInjection.HasValue
					? _localization.instance.localizedOrKey(unavalibleReason).Replace("{0}", TimeSpan.FromSeconds(timerInjection.Value - _serverTime.instance.nowTimestamp).formatTimeShort())
					: _localization.instance.localizedOrKey(unavalibleReason);
		}

		public void setOpenShipButtonState(ButtonState state)
		{
			_lookAtShipButton.gameObject.SetActive(state != ButtonState.Invisible);
			_lookAtShipButton.interactable = state == ButtonState.Avalible;
		}

		public void setBunStatus(bool bunned, BanProfileInfo banInfo)
		{
			_banBlock.SetActive(bunned);
			// The reason text changes only when the player is banned and info is given. Otherwise
			// the block is just hidden.
			if (bunned && banInfo != null)
				_banReason.text = banInfo.reason;
		}
	}
}
