/*
 * Drives the player profile window. The constructor wires model and view events and requests the
 * profile by user id, and the model's callback fills the header, buttons, clan items and per-tab
 * stat panels, then opens the General tab. The loaded profile is kept in _showingProfile, which
 * most later handlers read without a null check, so they expect show to have run with a real
 * profile. Pie charts are built lazily per tab and cached in _charts. While the window is open,
 * clan war events toggle the clan controls and the leave-clan warning's OK button. Those listeners
 * are removed when the earlier window or this view closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core;
using Data;
using Data.GameObjects;
using Data.GameObjects.Chat;
using Data.GameObjects.Clan;
using static Data.GameObjects.ProfilePvE;
using static Data.GameObjects.ProfilePvP;
using Game;
using Game.Chat;
using Game.MapObjects.Library;
using GameGUI.Chat;
using GameGUI.Windows.Chat;
using Platform;
using Common;
using Game.Quest;

namespace GameGUI.Windows.Profile
{
	public class ProfilePresenter
	{
        /// <summary>
        /// Reached through instance only by the private chat handlers below.
        /// </summary>
        private LazyInjection<IChatModel> _chatModel = new LazyInjection<IChatModel>();

		private readonly IGUIManager _guiManager;
		private readonly IPlatformStuff _platform;
		private readonly IPlayerState _playerState;
		private readonly ISimpleLibrary<RegionTemplate> _regionLibrary;
        readonly IProfileModel _profileModel;
        readonly IProfileView _profileView;
        readonly Clan.IClanModel _clanModel;
        private readonly IEventDispatcher _eventDispatcher;

		/// <summary>
		/// Null until the model answers, or when it answers with null; updateShow replaces it after
		/// a private chat is unblocked.
		/// </summary>
		ProfileDetailed _showingProfile;
		/// <summary>
		/// Kept after the warning closes, so later war events can still set lockedOkBtn on it.
		/// </summary>
		MessageBoxWindow _deleteWarning;

		/// <summary>
		/// Chart cache keyed by Tab, with its capacity set to the number of Tab values. Entries are
		/// never removed, so a tab's pie keeps the data of the profile loaded when that tab was
		/// first shown.
		/// </summary>
		Hashtable _charts = new Hashtable(Enum.GetValues(typeof(Tab)).Length);

		public ProfilePresenter(IProfileModel profileModel, IGUIManager guiManager, IPlatformStuff platform, IPlayerState playerState, ISimpleLibrary<RegionTemplate> regionLibrary, long userId,
		                        Clan.IClanModel clanModel, IEventDispatcher eventDispatcher)
		{
			_guiManager = guiManager;
			_platform = platform;
			_playerState = playerState;
            _profileModel = profileModel;
            _regionLibrary = regionLibrary;
            _clanModel = clanModel;
            _eventDispatcher = eventDispatcher;

			// Mirrors name and avatar changes made by the local player; unsubscribed in Dispose.
			_profileModel.onProfileUpdated += updatePlayerProfile;

			// This is the window that was current before the profile window loads; when it closes,
			// the clan war listeners are dropped.
			var window = guiManager.currentWindow;
			if(window != null)
			{
				window.onClosed += shutDown;
			}

            _profileView = guiManager.loadWindow<ProfileWindow>();
			_profileView.onTabChanged += show;
            _profileView.onOpenPortraits += showPortraitsSelection;
			_profileView.onClanLeave += tryLeaveClan;
			// Closing the view unsubscribes from the model and removes the war listeners.
			_profileView.onClosed += _ => Dispose();
		    _profileView.onInviteToClan += inviteToClan;
		    _profileView.onLookAtShip += onLookAtShip;
		    _profileView.onOpenPrivateChat += onOpenPrivateChat;
		    _profileView.onUnblockPrivateChat += onUnblockPrivateChat;

            // Asynchronous; show(ProfileDetailed) runs as the callback and does all of the
            // population.
            _profileModel.get(userId, show);
		}

		/// <summary>
		/// False while nothing is loaded, so own-profile options stay off until show runs.
		/// </summary>
		bool isMe { get { return _showingProfile != null && _showingProfile.id == _playerState.playerId; } }

		private void shutDown(IGUIView a)
		{
			_eventDispatcher.removeEventListener("clan_war_prepare", revisibleInWar);
			_eventDispatcher.removeEventListener("clan_war_end", revisibleOutWar);
		}

		void Dispose()
		{
            _profileModel.onProfileUpdated -= updatePlayerProfile;
			shutDown(null);

			Data.ProfanityFilter.Dispose();
		}

		void show(ProfileDetailed profile)
		{
			// Registered on every load, including the unavailable case below; shutDown removes
			// them.
			_eventDispatcher.addEventListener("clan_war_prepare", revisibleInWar);
			_eventDispatcher.addEventListener("clan_war_end", revisibleOutWar);

            _showingProfile = profile;
            // A missing profile, or a locked profile belonging to someone else, closes the window
            // and shows an error. Owners still see their own locked profile.
            if (profile == null || (profile.locked && !isMe))
            {
                _profileView.close(false, withAnimation: true);
				MessageBoxWindow.showError("dialog/message/description/game_profile_unavailable");
                return;
            }

            _profileView.level = _showingProfile.level;
            _profileView.profileName = _showingProfile.name;
            _profileView.profileAvatarImage = _profileModel.avatarIdToImageId(_showingProfile.avatar);
			_profileView.playerScore = profile.rating.ToString();
            // Overall value plus one value per region, taken from the PvE main progress data.
            _profileView.setMainProgress(
                profile.pve.main_progress.value,
                profile.pve.main_progress.regions.ConvertAll(region => region.value));
            _profileView.editButton = isMe;
			// Hidden without tech_tree data. Shown disabled on the player's own profile while the
			// tech_tree_lock global flag is set. Otherwise it is available.
			var techTreeIconState = ButtonState.Avalible;
	        if (_showingProfile.tech_tree == null)
	        {
				techTreeIconState = ButtonState.Invisible;
	        }
			else if (isMe && _playerState != null && _playerState.state != null && _playerState.state.getGlobalFlag(GlobalFlags.tech_tree_lock))
			{
				techTreeIconState = ButtonState.Unavalible;
			}
			_profileView.setOpenShipButtonState(techTreeIconState);
            updatePrivateMessageButtonState();


			revisibleClanItems();

			// The clan header is filled only for a non-empty clan name; profile.clan itself is
			// dereferenced here, so it must be non-null.
			if(!string.IsNullOrEmpty(profile.clan.name))
			{
				_profileView.setClanData(profile.clan.name, profile.clan.avatar, profile.clan.region, ClanGOHelper.isClanInWar, profile.clan.league);
			}

			if(profile.clan_info == null)
			{
				_profileView.disableTabButton(Tab.Clan);
			}

			// Disabled when there is no data, or on one's own profile while defenders_screen_lock
			// is set; the panels below are skipped only in the first case.
			if(profile.defenders == null || (isMe && _playerState != null && _playerState.state != null && _playerState.state.getGlobalFlag(GlobalFlags.defenders_screen_lock)))
			{
				_profileView.disableTabButton(Tab.Defenders_Ship);
			}

			var heroes = _showingProfile.general.heroes;
            var activity = _showingProfile.general.activity;
            var pvp = _showingProfile.pvp;
            var defenders = _showingProfile.defenders;
			{
				var panel = _profileView.createStatsPanel(Tab.General);
				_profileView.addStat(panel, "heroes_collected").update(heroes.collected.value, heroes.collected.total);
				_profileView.addStat(panel, "heroes_power").update(heroes.power.floorFloat());
				var p = _profileView.createStatsPanel(Tab.General);
				_profileView.addStat(p, "achievements").update(activity.achievements.value, activity.achievements.total);
				_profileView.addStat(p, "hero_task_completed").update(activity.hero_task_completed);
			}

			{
				var panel = _profileView.createStatsPanel(Tab.PvP);
				_profileView.addStat(panel, "ownership_time").update(pvp.pvp_building.total_owned_time.formatTimeShort(true));
				_profileView.addStat(panel, "holding").update(pvp.pvp_building.holding.value, pvp.pvp_building.holding.total);
				var p = _profileView.createStatsPanel(Tab.PvP);
				_profileView.addStat(p, "tour_attacks").update(pvp.tour.successful_attacks);
				_profileView.addStat(p, "tour_defends").update(pvp.tour.successful_defends);
			}

			// Defenders panels exist only with data, matching the tab disabled above.
			if(defenders != null)
			{
				var panel = _profileView.createStatsPanel(Tab.Defenders_Ship);
				_profileView.addStat(panel, "clan_wars_defenses_total").update(defenders.battles.all);
				_profileView.addStat(panel, "defenders_defends_succesesful").update(defenders.battles.victory);
				var p = _profileView.createStatsPanel(Tab.Defenders_Ship);
				_profileView.addStat(p, "defenders_power", "DefendersStat").update(defenders.defenders.weight);
			}

            _profileView.setBunStatus(_showingProfile.status == ProfileStatus.banned, _showingProfile.ban);

			_profileView.show();
			// Builds and caches the General chart through getChart.
			show(Tab.General);
		}

        /// <summary>
        /// Used after unblocking a private chat. It swaps in the reloaded profile but refreshes
        /// only the private message button, so other view fields and cached charts keep the earlier
        /// data.
        /// </summary>
        void updateShow(ProfileDetailed profile)
		{
			_showingProfile = profile;
			updatePrivateMessageButtonState();
		}

		void show(Tab tab)
		{
			_profileView.showTab(tab);
			_profileView.showChart(getChart(tab));
		}

		/// <summary>
		/// Returns the cached list for the tab or builds one slice per statistic from
		/// _showingProfile. Clan and Defenders_Ship read clan_info and defenders, which show may
		/// have left null.
		/// </summary>
		List<Chart> getChart(Tab tab)
		{
			if(_charts.ContainsKey(tab))
			{
				return _charts[tab] as List<Chart>;
			}
			var chart = new List<Chart>();
			switch(tab)
			{
				case Tab.General:
					chart.Add(_showingProfile.general.pie.pve.toChart(GUIConstant.ColorAction, "general_pve"));
					chart.Add(_showingProfile.general.pie.tour.toChart(GUIConstant.ColorAttention, "general_tour"));
					chart.Add(_showingProfile.general.pie.pvp_building.toChart(GUIConstant.ColorInfo, "general_pvpbuilding"));
					chart.Add(_showingProfile.general.pie.pvp_ship.toChart(GUIConstant.ColorWarning, "general_pvpship"));
					break;
				case Tab.PvE:
					chart.Add(_showingProfile.pve.pie.encounters.toChart(GUIConstant.ColorInfo, "pve_encounters"));
					chart.Add(_showingProfile.pve.pie.special.toChart(GUIConstant.ColorAction, "pve_special"));
					break;
				case Tab.PvP:
					chart.Add(_showingProfile.pvp.pie.pvp_building.toChart(GUIConstant.ColorInfo, "pvp_pvpbuilding"));
					chart.Add(_showingProfile.pvp.pie.tour.toChart(GUIConstant.ColorAction, "pvp_tour"));
					chart.Add(_showingProfile.pvp.pie.pvp_ship.toChart(GUIConstant.ColorWarning, "pvp_pvpship"));
					chart.Add(_showingProfile.pvp.pie.clan_wars.toChart(GUIConstant.ColorActionExtra, "pvp_clan_wars"));
					break;
				case Tab.Clan:
					chart.Add(_showingProfile.clan_info.pie.@event.toChart(GUIConstant.ColorInfo, "clan_event"));
					chart.Add(_showingProfile.clan_info.pie.boss.toChart(GUIConstant.ColorBoss, "clan_boss"));
					chart.Add(_showingProfile.clan_info.pie.war.toChart(GUIConstant.ColorActionExtra, "clan_wars"));
					break;
				case Tab.Defenders_Ship:
					chart.Add(_showingProfile.defenders.pie.tour.toChart(GUIConstant.DefendersTournamentInfo, "defenders_tour"));
					chart.Add(_showingProfile.defenders.pie.ship.toChart(GUIConstant.DefendersShipsInfo, "defenders_ship"));
					chart.Add(_showingProfile.defenders.pie.clan_wars.toChart(GUIConstant.DefendersClanInfo, "defenders_clan_wars"));
					break;
				default:
					// Any Tab value not handled above throws here instead of returning an empty
					// chart.
					throw new ArgumentOutOfRangeException();
			}
			// When every slice is zero, the list is replaced by a single dummy slice of value 1 in
			// ColorPaltry. For example, General with four zero slices becomes one placeholder
			// slice.
			if(!chart.has(c => c.value != 0))
			{
				chart.Clear();
				chart.Add(new Chart(GUIConstant.ColorPaltry, 1, string.Empty, new Chart.ChartDetail[] { }) { dummy = true });
			}
			_charts.Add(tab, chart);
			return chart;
		}

		/// <summary>
		/// Runs once when the warning starts closing, whether or not it was confirmed. It
		/// unsubscribes itself and turns the chart and input back on.
		/// </summary>
		void deleteWarning_onClosing(IGUIView a)
		{
			_deleteWarning.onClosing -= deleteWarning_onClosing;
			changePieVisible();
		}
		void changePieVisible()
		{
			_profileView.blockInput = false;
			_profileView.chartActive = true;
		}

        private void showPortraitsSelection()
        {
            // Clicks are ignored while another dialog is active, here and in the other view
            // handlers.
            if (!_profileView.checkActiveDialog()) return;

            var avatarWindow = _guiManager.loadWindow<ProfileAvatarWindow>();
            // Apply chains the saves: nickname first, then avatar only after the nickname is saved
            // or left unchanged, then close. A rejected or failed nickname stops the chain and
            // leaves the window open.
            avatarWindow.onApply += () => checkUpdateNickname(avatarWindow,
                () => checkUpdateAvatar(avatarWindow, avatarWindow.close));
            var selAvatars = _profileModel.avatars;
            avatarWindow.show(selAvatars);
            avatarWindow.profileName = _showingProfile.name;
            avatarWindow.profileAvatarImage = _profileModel.avatarIdToImageId(_showingProfile.avatar);
        }

		private void checkUpdateNickname(IProfileEditView avatarWindow, Action onDone)
		{
			var nicknameWindowValue = avatarWindow.profileName;
            // Empty, whitespace-only or unchanged names count as not edited and skip the server
            // call.
            var editedByUser = !(string.IsNullOrEmpty(nicknameWindowValue) ||
                nicknameWindowValue.Trim().Length <= 0 ||
                _showingProfile.name == nicknameWindowValue);
            // Profanity is checked with the platform's current locale; on failure the window stays
            // open for another try.
            if (editedByUser && !ProfanityFilter.Instance(_platform.getCurrentLocale()).IsFine(nicknameWindowValue))
            {
                MessageBoxWindow.showError("dialog/message/description/bad_words_found");
                return;
            }

			if(editedByUser == false)
			{
				onDone();
				return;
			}
			_profileModel.setNickname(nicknameWindowValue,
				onDone,
				error =>
				{
					// A disconnected error shows nothing; any other error code becomes the suffix
					// of a localized description key.
					if(error != "disconnected")
					{
						MessageBoxWindow.showError("dialog/message/description/" + error);
					}
				});
		}

        private void checkUpdateAvatar(IProfileEditView avatarWindow, Action onDone)
        {
            var editedByUser = avatarWindow.profileAvatarImage;
            // An empty or unchanged avatar id skips the server call and goes straight to onDone.
            if (string.IsNullOrEmpty(editedByUser) || _showingProfile.avatar == editedByUser)
            {
                onDone();
                return;
            }

            _profileModel.setAvatar(editedByUser, onDone, error =>
            {
                if (error != "disconnected")
                {
                    MessageBoxWindow.showError("dialog/message/description/" + error);
                }
            });
        }

        void updatePlayerProfile()
        {
            // Applies only when the local player's own profile is shown. Name and avatar are
            // copied from player state into both the cached profile and the view.
            if (_showingProfile == null || _showingProfile.id != _playerState.playerId) return;

            var playerName = _playerState.profile.name;
            _showingProfile.name = _profileView.profileName = playerName;
            var avatarImageFileName = _playerState.profile.avatar;
            _showingProfile.avatar = avatarImageFileName;
            _profileView.profileAvatarImage = _profileModel.avatarIdToImageId(avatarImageFileName);
			_profileView.playerScore = _showingProfile.rating.ToString();
        }

	    void onOpenPrivateChat()
	    {
            if (!_profileView.checkActiveDialog()) return;
            _profileView.close(false, withAnimation: true);
            // The profile, donators and chat windows are all closed before a new chat presenter
            // opens the private room for this user.
            _guiManager.getAllWindows<DonatorsWindow>().ForEach(w => w.close(false, withAnimation: true));
            _guiManager.getAllWindows<ChatWindow>().ForEach(w => w.close(false, withAnimation: true));
            var chatPresenter = IoCHelper.instantiate<ChatPresenter>();
            chatPresenter.showPrivateRoom(_showingProfile.id.ToString());
	    }

		void onUnblockPrivateChat()
		{
			// The id is cast to int for the chat model. The profile is then reloaded so updateShow
			// can recompute the button.
			_chatModel.instance.unbanUserById((int)_showingProfile.id);
			_profileModel.get(_showingProfile.id, updateShow);
		}

	    void onLookAtShip()
	    {
            if (!_profileView.checkActiveDialog()) return;
			// Cards are null when defenders or its inner defenders data is missing; otherwise the
			// team is passed along with the tech tree.
			var cards = _showingProfile.defenders == null || _showingProfile.defenders.defenders == null ? null : _showingProfile.defenders.defenders.team;
            _guiManager.openScreen<TechTreeScreen>(_showingProfile.tech_tree.ident, screen => screen.setShipInfo(_showingProfile.tech_tree, cards, !isMe));
	    }

	    /// <summary>
	    /// Stays Invisible on one's own profile or without chat data. Otherwise the first match
	    /// wins. If chat is available, the button is Available. If there is a friend lock or an
	    /// in_your_blacklist reason, it is Blocked; because &amp;&amp; binds tighter than ||, the
	    /// blacklist reason applies even without room info. If the other side's ban reason is
	    /// you_on_blacklist, it is Unavailable and shows that ban's reason and expiry. If the room
	    /// count limit is hit but a room exists, it is Available. Anything else is Unavailable.
	    /// </summary>
	    void updatePrivateMessageButtonState()
        {
		    var data = _showingProfile.private_chat;
            var state = ButtonState.Invisible;
            var isFriend = _chatModel.instance.getRoomInfoByUserID((int) _showingProfile.id);
            var blockReason = data == null ? string.Empty : data.reason;
            long? expiredAt = data == null ? null : (long?) data.expired_at;
            if (!isMe && data != null)
            {
                if (data.available)
                    state = ButtonState.Avalible;
                else if (isFriend != null && isFriend.isFriendLock || data.reason == "in_your_blacklist")
                    state = ButtonState.Blocked;
                else if (isFriend != null && isFriend.banInfo != null &&  isFriend.banInfo.reason == "you_on_blacklist")
	            {
		            state = ButtonState.Unavalible;
		            blockReason = isFriend.banInfo.reason;
		            expiredAt = isFriend.banInfo.expired_at;
	            }
			    else if (ProfileModel.isChatBlockReasonRoomCountLimit(data.reason) && isFriend != null)
                    state = ButtonState.Avalible;
                else
                    state = ButtonState.Unavalible;
            }


            _profileView.setPrivateChatButtonState(state, blockReason, expiredAt);
        }

        private void tryLeaveClan()
        {
            if (!_profileView.checkActiveDialog()) return;

			// The chart is hidden while the warning is up; deleteWarning_onClosing shows it again.
			_deleteWarning = SimpleWarningWindow.show(SimpleWarningWindow.ResourceType.DeleteClanLead);

			_profileView.chartActive = false;
		    _deleteWarning.onOk += onLeaveClanConfim;
			_deleteWarning.onClosing += deleteWarning_onClosing;
        }

	    void onLeaveClanConfim()
	    {
			// Leaves using the local player's profile id, not the shown profile's id.
			_clanModel.leaveClan(_playerState.profile.id.ToString());
			_profileView.leaveButton = false;
			_profileView.revisibleClanItems(false);
	    }

	    /// <summary>
	    /// When a war starts, leaving is locked in the view and on any open confirmation.
	    /// </summary>
	    void revisibleInWar(object obj)
	    {
			revisibleClanItems();
		    _profileView.refreshLeaveBtn(true);
		    if (_deleteWarning != null)
			    _deleteWarning.lockedOkBtn = true;
	    }

	    /// <summary>
	    /// When a war ends, the same controls are unlocked.
	    /// </summary>
	    void revisibleOutWar(object obj)
	    {
			revisibleClanItems();
		    _profileView.refreshLeaveBtn(false);
		    if (_deleteWarning != null)
			    _deleteWarning.lockedOkBtn = false;
	    }

	    /// <summary>
	    /// Does nothing before a profile is loaded. On one's own profile, clan items show when
	    /// player state holds a clan with an id, and the invite state stays none. For others, clan
	    /// items show when the profile has a clan name, and the invite reason is asked of the clan
	    /// model only if the player has invite rights.
	    /// </summary>
	    void revisibleClanItems()
	    {
			if (_showingProfile != null)
			{
				InviteReason state = InviteReason.none;
				//свои
				if(_showingProfile.id.ToString() == _playerState.id)
				{
					_profileView.revisibleClanItems(_playerState.state.clan != null && _playerState.state.clan.id != null);
				}
				else
				{
					_profileView.revisibleClanItems(_showingProfile.clan != null && !string.IsNullOrEmpty(_showingProfile.clan.name));
					{
						state = ClanGOHelper.PlayerRights.canInviteToClan ? _clanModel.getInviteReason(_showingProfile.id.ToString()) : InviteReason.none;
					}
				}
				_profileView.setInviteClan(state);
			}
	    }

	    void inviteToClan()
	    {
		    // Invites the shown player by id; the view's invite state is not refreshed here.
		    _clanModel.inviteUser(_showingProfile.id.ToString());
	    }
	}
}
