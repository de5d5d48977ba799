/*
 * A dialog that presents one clan quest: localized title and description, clan and personal
 * rewards, stage progress, a cooldown timer, and a ranked member list on a second tab. A
 * controller pushes data through the public setters and listens to onClaim. Awake wires up the
 * buttons, the member-row binder, the tabs and the league badge. setData must run before
 * setProgress and before the member list binds, because both read the goal title it stores.
 * playerId should also be set before rows bind.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Common;
using Core;
using Data;
using GameGUI.ListView;
using GameGUI.Windows.Clan;
using Game;
using Game.Auxiliary;
using Data.GameObjects.Clan;
using Data.GameObjects.League;

namespace GameGUI.Windows
{
    public class ClanQuestWindow : GUIDialog
    {
        [SerializeField] TextMeshProUGUI _title = null;
        [SerializeField] Text _description = null;
        [SerializeField] RewardPanel _reward = null;
        [SerializeField] RewardPanel _shareReward = null;
        [SerializeField] Image _claimButtonImg = null;
        [SerializeField] Button _claimButton = null;
        [SerializeField] Image _continueButtonImg = null;
        [SerializeField] Button _continueButton = null;
        [SerializeField] Transform _progressContainer = null;
        [SerializeField] Text _stage = null;
        [SerializeField] Text _progressText = null;
        [SerializeField] Text _playerProgressText = null;
        [SerializeField] ClanQuestProgressPart _progressPart = null;
        [SerializeField] Text _timerText = null;
        [SerializeField] ItemsListView _members = null;
		[SerializeField] Image _questImage = null;
		[SerializeField] GameObject _rewardsContainer = null;
		[SerializeField] GameObject _firstStageContainer = null;
		[SerializeField] GameObject _descriptionContainer = null;
		[SerializeField] GameObject _membersContainer = null;

		[SerializeField] Image _backImage = null;
		[SerializeField] Vector3 _normalImagePosition = Vector3.zero;
		[SerializeField] Vector3 _endImagePosition = Vector3.zero;
        [SerializeField] RectTransform _titleBackRect = null;
        [SerializeField] Image _titleBack = null;

        [SerializeField] GameObject _leagueLogoGO;
        [SerializeField] TextMeshProUGUI _leagueNum;
        [SerializeField] Image _leagueLogo;

        LazyInjection<IGUITimer> _guiTimer = new LazyInjection<IGUITimer>();
		LazyInjection<Platform.IResourceManager> _resourceManager = new LazyInjection<Platform.IResourceManager>();
        LazyInjection<ILocalization> _localization = new LazyInjection<ILocalization>();


		/// <summary>
		/// Write-only; the value is copied into each member row when the list binds it.
		/// </summary>
		public string playerId { set { _playerId = value; } }

		TabPanel<Tabs> _tabPabel;
		/// <summary>
		/// Localization key of the goal unit, used as the suffix in progress texts and member point
		/// labels.
		/// </summary>
		string _goalTitle;
		string _playerId;

		public enum Tabs
		{
			Description,
			Top
		}

        public event Action onClaim;
        public event Action onToTarget;

		public void setData(string name, string description, string goalTitle)
		{
            _title.text = _localization.instance.localizedOrKey(name);
            _description.text = _localization.instance.localizedOrKey(description);
			_goalTitle = goalTitle;
            if (_titleBackRect != null && _title != null)
                GUIUtils.updateTitleSize(_titleBackRect, _title);
		}

		/// <summary>
		/// Shows the rewards block when there is a clan reward or the event has finished, and
		/// otherwise shows the first-stage placeholder. On completion both panels are told to
		/// display clan points even at zero, so a finished event with no reward still shows its
		/// clan-point entry.
		/// </summary>
		public void setRewards(int reward, int playerReward, bool eventComplete)
		{
			if(reward > 0 || eventComplete){
                _rewardsContainer.gameObject.SetActive(true);
                _firstStageContainer.gameObject.SetActive(false);
                if (eventComplete)
                {
                    _reward.showZero = true;
                    _reward.showZeroForType = Recompense.clan_points;
                    _shareReward.showZero = true;
                    _shareReward.showZeroForType = Recompense.clan_points;
                }
				_reward.setRewards(new RecompenseHelper(){ clan_points = reward });
				// The personal share is drawn with the action color on each item's extra text.
				_shareReward.setRewards(new RecompenseHelper(){ clan_points = playerReward }, null, (item) => { item.additionalTextColor = GUIConstant.ColorAction; }, true);

			}
			else{
				_rewardsContainer.gameObject.SetActive(false);
				_firstStageContainer.gameObject.SetActive(true);
			}
			
		}

		public void updateButtons(bool claimButton, bool continueButton)
		{
			_claimButton.gameObject.SetActive(claimButton);
			_continueButton.gameObject.SetActive(continueButton);
		}

		public void updateImagePosition(bool isNormal)
		{
			_questImage.rectTransform.anchoredPosition = isNormal ? _normalImagePosition : _endImagePosition;
		}

        /// <summary>
        /// Each line fills a localized template. With goal title key "x" and max 50, the count line
        /// receives current and "50" followed by the localized "x"; the stage line receives only
        /// the stage number.
        /// </summary>
        public void setProgress(int current, int max, int playerProgress, int stage)
        {
            _stage.text = string.Format(_localization.instance.localizedOrKey("dialog/event/stage"), stage);
            _progressText.text = string.Format(_localization.instance.localizedOrKey("dialog/event/count"), current, string.Format("{0} {1}", max, _localization.instance.localizedOrKey(_goalTitle)));
			_playerProgressText.text = string.Format(_localization.instance.localizedOrKey("dialog/event/contribution"), string.Format("{0} {1}", playerProgress, _localization.instance.localizedOrKey(_goalTitle)));
        }

		/// <summary>
		/// Clones the template progress part and activates the copy; the caller owns the returned
		/// copy.
		/// </summary>
		public ClanQuestProgressPart dupeProgressPart()
		{
			ClanQuestProgressPart part = GUIUtils.dupe(_progressPart);
			part.gameObject.SetActive(true);
			return part;
		}

        /// <summary>
        /// A positive value starts a countdown that rewrites _timerText with the localized progress
        /// template. Zero or negative removes any running timer on that text and hides it.
        /// </summary>
        public void setTimer(long cooldownStop)
        {
            if (cooldownStop > 0L)
            {
                _timerText.gameObject.SetActive(true);
                _guiTimer.instance.createUpdateTimer(GUITimerSettings.fromDuration(_timerText, cooldownStop).apply(time => string.Format(TheGame.ioc.getClass<ILocalization>().localizedOrKey("dialog/pvp_building/progress"),TimeFormatter.formatTimeLong(time))));
            }
            else
            {
                _guiTimer.instance.tryRemoveTimer(_timerText);
                _timerText.gameObject.SetActive(false);
            }
        }

		public void setMembersModel(ItemsListViewModel<EventMemberInfo> eventMembers)
		{
			_members.viewModel = eventMembers;
		}

		public void setQuestImage(string questName)
		{
			_questImage.sprite = GUIUtils.getBundledSprite(_resourceManager.instance, "ClanQuest", questName);
		}

		public void setBackColor(Color backColor)
		{
			_backImage.color = backColor;
            if(_titleBack != null)
                GUIUtils.updateTitleColor(_titleBack, backColor);
		}

		protected override void Awake()
		{
			base.Awake();
			// The claim button switches to the locked sprite before raising onClaim, and does
			// nothing if no one has subscribed.
			_claimButton.onClick.AddListener(() =>
			{
                if (onClaim != null)
                {

					_claimButtonImg.sprite = GUIConstant.ButtonLocked;
					onClaim();
				}
			});
			// The continue button also raises onClaim, with the same locking and subscriber check.
			_continueButton.onClick.AddListener(() =>
			{
                if (onClaim != null)
				{

					_continueButtonImg.sprite = GUIConstant.ButtonLocked;
					onClaim();
				}
			});

			// Binds each list row: data is cast to EventMemberInfo, playerId is passed in before
			// SetData, and _goalTitle supplies the points unit.
			_members.onSetData = (data, obj) =>
			{
				EventMemberInfo user = data as EventMemberInfo;
				EventMemberItem item = obj.GetComponent<EventMemberItem>();
				item.playerId = _playerId;
				item.SetData(user.member);
				item.setEventData(user.position, user.points, user.reward, _goalTitle);
				item.gameObject.SetActive(true);
			};

			// The Description tab shows only the description container, and any other tab shows
			// only the members container. The dialog opens on Description.
			_tabPabel = TabPanel.createAfterDivider(gameObject).init<Tabs>();
			_tabPabel.onSelected += (tab) =>
			{
				_descriptionContainer.gameObject.SetActive(tab == Tabs.Description);
				_membersContainer.gameObject.SetActive(!(tab == Tabs.Description));

			};
			_tabPabel.currentTab = Tabs.Description;

            setLeagueInfo();
		}

        /// <summary>
        /// Hides the badge when the player has no league. The displayed number is ind plus one, so
        /// ind 0 shows "1". The logo color is parsed from a hex string.
        /// </summary>
        private void setLeagueInfo()
        {
            LeagueRibbonInfo myLeague = ClanGOHelper.getMyLeagueInfo();
            if (myLeague == null)
            {
                _leagueLogoGO.SetActive(false);
                return;
            }
            _leagueNum.text = (myLeague.ind + 1).ToString();
            _leagueLogo.color = GUIUtils.hexToColor(myLeague.color);
        }

	}

}
