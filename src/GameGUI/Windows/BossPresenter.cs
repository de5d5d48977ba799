/*
 * Drives one boss view for a single clan event id, either a list row or a full BossWindow. `init`
 * wires the view's buttons, adds close handling when a BossWindow is present, sets a three-entry
 * enemy list and calls `update`. `update` builds a fresh ClanEventWrapper from the id and maps its
 * state to buttons, progress, rewards, timers and colours. It then re-subscribes to
 * `onClanEventsUpdate`: `waitForActivate` in an available window, `update` otherwise. The button
 * handlers activate the event, claim the reward, start or hand off a battle, travel to the boss,
 * or open a ranked member statistics window. `onClosing` drops both subscriptions.
 */
using System.Collections.Generic;
using System.Linq;
using Core;
using Data;
using Data.GameObjects;
using Data.GameObjects.Clan;
using Game;
using Game.Auxiliary;
using Game.Battle;
using Game.Clan.Event;
using Game.Mission;
using GameGUI.ListView;
using GameGUI.Notification;
using GameGUI.Windows.Clan;
using Server;
using System;
using UnityEngine;

namespace GameGUI.Windows
{
	public class BossPresenter : IGUIMediatorState
	{
		private readonly LazyInjection<IGUINotificationAggregator> notificationAggregator = new LazyInjection<IGUINotificationAggregator>();
        private readonly IEventDispatcher _eventDispatcher;
        private readonly ISceneObjects _sceneObjects;
        private readonly ILocalization _localization;
        private readonly IGUIManager _guiManager;
        private readonly IClanModel _clanModel;
        private readonly IClanEventsModel _clanEventsModel;
        private readonly IServerTime _serverTime;
        private readonly IPlayerState _playerState;

		/// <summary>
		/// Every handler rebuilds a ClanEventWrapper from this id, so each one reads the event's
		/// current state instead of a copy taken at `init`.
		/// </summary>
		private string _event_id;
        private IBossView _view;

        /// <summary>
        /// Set only by `onAttack`. `onClosing` reads it to decide between raising `onNext` and
        /// dispatching the zoom-stop event.
        /// </summary>
        private bool _isAttacking;
        /// <summary>
        /// Latched the first time `waitForActivate` sees the activated state, so later event
        /// updates are ignored.
        /// </summary>
        private bool _isActivateReceived;
        /// <summary>
        /// Comes from the caller, or is replaced in `onAttack` for row views. `waitForActivate`
        /// calls it without a null check, and it runs only for window views.
        /// </summary>
        private GUIBossMediator _bossMediator;

        public BossPresenter(IEventDispatcher eventDispatcher, ISceneObjects sceneObjects, ILocalization localization, IGUIManager guiManager,
                              IClanModel clanModel, IClanEventsModel clanEventsModel, IServerTime serverTime, IPlayerState playerState)
        {
            _eventDispatcher = eventDispatcher;
            _sceneObjects = sceneObjects;
            _localization = localization;
            _guiManager = guiManager;
            _clanModel = clanModel;
            _clanEventsModel = clanEventsModel;
            _serverTime = serverTime;
            _playerState = playerState;
        }

		/// <summary>
		/// Raised on close after an attack was chosen from a window. A subscriber can use it to
		/// continue into the battle.
		/// </summary>
		public event System.Action onNext;

        public void init(IBossView bossView, string bossId, GOHero[] enemies, GUIBossMediator bossMediator)
        {
			_event_id = bossId;
            _view = bossView;
            _bossMediator = bossMediator;
            _view.onAttack += onAttack;
            _view.onActivate += onActivate;
            _view.onClaim += onClaim;
            _view.onStat += openStat;
            // Only list rows have a show button.
            if (_view is BossViewItem)
                (_view as BossViewItem).onShowClick += onShow;
            
            
            // The close handlers and the name suffix apply only when the view sits on a
            // BossWindow.
            BossWindow window = _view.monoBehaviour.GetComponent<BossWindow>();
            if (window != null)
            {
                window.onClosed += onClosing;
                window.GetComponent<Transform>().name += string.Format(" ({0})", BattleType.Boss);

                ClanEventWrapper clanEvent = new ClanEventWrapper(_event_id);
                window.onClosed += (_) =>
					notificationAggregator.instance.removeNotification(NotificationType.ClanBossStart, clanEvent.ident);
            }

            // Always three entries: unknown packs 1 and 2, then the first given enemy or an
            // unknown hero. For example, null enemies give [pack 1, pack 2, unknown hero].
            var enemy = new List<Data.GameObjects.GOHero>(){new GOHeroUnknownPack(1), new GOHeroUnknownPack(2)};

            if(enemies != null && enemies.Length > 0)
                enemy.Add(enemies[0]);
            else
                enemy.Add(new GOHeroUnknown());

            _view.setEnemies(enemy.ToArray());
            update();
        }

		private void openStat()
		{
			var statWindow = _guiManager.loadWindow<BossStatWindow>();

			var membersModel = new ItemsListViewModel<EventMemberInfo>();

			ClanEventWrapper clanEvent = new ClanEventWrapper(_event_id);

			statWindow.playerId = _playerState.id;
			// The timer duration is the remaining event time, or 0 when there is no event data or
			// the event is in cooldown. With 0, `BossStatWindow.setData` hides the timer.
			statWindow.setData(clanEvent.template.ident, ((clanEvent.eventData == null) || (clanEvent.eventData != null && clanEvent.eventData.status == ClanEventStatus.cooldown)) ? 0 : clanEvent.getRemainDuration());

			List<EventMemberInfo> members = new List<EventMemberInfo>();
			List<GOClanMember> currentMembers = _clanModel.getClanMembers(_playerState.state.clan.members);

			// fill empty members data
			var clanEventMembers = (clanEvent.eventData != null && clanEvent.eventData.data != null) ? new Dictionary<string, ClanEventUserData>(clanEvent.eventData.data) : new Dictionary<string, ClanEventUserData>();
			for (int i = 0; i < currentMembers.Count; i++)
				if (!clanEventMembers.ContainsKey(currentMembers[i].user.userId))
					clanEventMembers.Add(currentMembers[i].user.userId, new ClanEventUserData(){ count = 0, diff = 0 });

			foreach (KeyValuePair<string, ClanEventUserData> member in clanEventMembers)
			{
				GOClanMember clanMember = currentMembers.Find((GOClanMember currentMember) => currentMember.user.userId == member.Key);
				// Users with zero points who have left the clan are dropped. Former members who
				// have points stay and are shown with an empty GOClanMember.
				if (member.Value.diff == 0 && clanMember == null)
					continue;
				EventMemberInfo temp = new EventMemberInfo();
				temp.points = member.Value.diff;
				// An activated event shows the next additional reward. A finished event that
				// reached its stage goal shows the earned additional reward. Every other case
				// shows 0.
				temp.reward = (clanEvent.state == ClanEventWrapper.ClanEventState.activated) ? clanEvent.getNextAdditionalReward(member.Key) : (clanEvent.state == ClanEventWrapper.ClanEventState.finished && clanEvent.eventData.value >= clanEvent.getStageGoal()) ? clanEvent.getAdditionalReward(member.Key) : 0;
				temp.member = clanMember ?? new GOClanMember();
				members.Add(temp);
			}

			// Sorts by points, highest first. Ties are ordered by name when both entries have a
			// user, and entries without a user go last. For example, points 50, 50, 10 with names
			// B and A give A, B, then the 10.
			members.Sort( (m1, m2) => {
				int comp = m2.points.CompareTo(m1.points);
				if(comp != 0)
					return comp;
				else if(m1.member.user != null && m2.member.user != null)
					return m1.member.user.userInfo.name.CompareTo(m2.member.user.userInfo.name);
				else if(m1.member.user == null && m2.member.user == null)
					return 0;
				else if(m1.member.user == null)
					return 1;
				else
					return -1;
			});

			// Positions start at 1 and follow the sorted order.
			for (int i = 0; i < members.Count; i++)
			{
				members[i].position = i + 1;
			}

			membersModel.replace(members);
			membersModel.refresh(true);

			statWindow.setMembersModel(membersModel);

			statWindow.show();

		}

        private void onAttack()
        {
            _isAttacking = true;
            // In a window, attacking only closes it, and `onClosing` then raises `onNext`. From a
            // row, it closes the current window and starts the battle through a new mediator with
            // the preview window turned off.
            BossWindow window = _view.monoBehaviour.GetComponent<BossWindow>();
            if (window != null)
            {
                window.close();
            }
            else
            {
                IGUIManager gui_manager = TheGame.ioc.getClass<IGUIManager>();
                if (gui_manager.currentWindow != null)
                {
                    gui_manager.currentWindow.close(true, true);
                }

                _bossMediator = IoCHelper.instantiate<GUIBossMediator>();
                _bossMediator.initBattle(_event_id, new BattleFlowParameters(){ isPreviewWindowAvailable = false });
            }
        }

        private void onActivate()
        {
			_clanEventsModel.activateEvent(_event_id);
        }

        private void onClaim()
        {
			ClanEventWrapper clanEvent = new ClanEventWrapper(_event_id);
			_clanEventsModel.claimEventReward(clanEvent.ident);
        }
		
        /// <summary>
        /// Closes the current window first, then travels to the boss location set in the event
        /// template.
        /// </summary>
        private void onShow()
        {
            IGUIManager guiManager = TheGame.ioc.getClass<IGUIManager>();
            
            if (guiManager.currentWindow != null)
            {
                guiManager.currentWindow.close(true, true);
            }
            ClanEventWrapper clanEvent = new ClanEventWrapper(_event_id);
            IRegionTransporter regionTransporter = TheGame.ioc.getClass<IRegionTransporter>();
            regionTransporter.transportToBoss(_event_id, clanEvent.template.client.location);
        }
			
        /// <summary>
        /// Both subscriptions are removed so that a closed window stops refreshing its view on
        /// event updates.
        /// </summary>
        private void onClosing(IGUIView a)
        {
            if (_isAttacking && onNext != null)
                onNext();
            else
                _eventDispatcher.executeEventImmediately("interact_with_zoomed_stop", null);

            _clanEventsModel.onClanEventsUpdate -= update;
			_clanEventsModel.onClanEventsUpdate -= waitForActivate;
        }

		/// <summary>
		/// Subscribed only while a window shows an available boss. On the first update that reports
		/// activated, it unsubscribes itself and lets the mediator update before refreshing this
		/// view.
		/// </summary>
		private void waitForActivate()
		{
			BossWindow window = _view.monoBehaviour.GetComponent<BossWindow>();
			
			if (_isActivateReceived || window == null)
				return;
			ClanEventWrapper boss = new ClanEventWrapper(_event_id);
			if (boss.state == ClanEventWrapper.ClanEventState.activated) 
			{
				_isActivateReceived = true;
				_clanEventsModel.onClanEventsUpdate -= waitForActivate;
				_bossMediator.updateMediator(() => update());
			}
		}

		void update()
		{
			// Returns when the view's component is missing or its object was destroyed, because
			// Unity's `==` treats a destroyed object as null.
			if (_view.monoBehaviour == null)
				return;
			BossWindow window = _view.monoBehaviour.GetComponent<BossWindow>();
			ClanEventWrapper clanEvent = new ClanEventWrapper(_event_id);
			ClanEventWrapper.ClanEventState bossState = clanEvent.state;
			bool viewProgress = false;
			// The four flags are: the event is activated; the event is available and the player
			// may start bosses; the event is finished with a non-empty shared reward; the event is
			// finished with a missing or empty shared reward.
			_view.updateButtons(bossState == ClanEventWrapper.ClanEventState.activated, bossState == ClanEventWrapper.ClanEventState.available && ClanGOHelper.PlayerRights.canStartBoss, bossState == ClanEventWrapper.ClanEventState.finished && clanEvent.eventData.rewards.shared != null && !RecompenseHelperInfo.getInfo(clanEvent.eventData.rewards.shared).isEmpty, bossState == ClanEventWrapper.ClanEventState.finished && (clanEvent.eventData.rewards.shared == null || RecompenseHelperInfo.getInfo(clanEvent.eventData.rewards.shared).isEmpty));
			NotificationUtils.notifyAboutMe(_view.monoBehaviour.gameObject, clanEvent.ident, "NotificationNewContainer", NotificationType.ClanBossStart);
			switch (bossState) 
			{
				case ClanEventWrapper.ClanEventState.available:
					_view.unlockMe();
					_view.progressVisible(true, false);
					_view.setProgress(0, clanEvent.getStageGoal(), 0);
					_view.setTimer(0);
					_view.setRewards(true, false, false, clanEvent.getNextStageReward(), 0);
					// Players who may start the boss see the raid duration. Everyone else sees the
					// wait-for-activation hint.
					_view.setWaitForActivateVisible(!ClanGOHelper.PlayerRights.canStartBoss);
					if(ClanGOHelper.PlayerRights.canStartBoss)
						_view.setRaidDuration(clanEvent.template.duration);
					break;
				case ClanEventWrapper.ClanEventState.activated:
					_view.unlockMe();
					RecompenseHelper rewards_s = new RecompenseHelper()
					{
						clan_points = clanEvent.getNextStageReward()
					};
					_view.setRewards(true, true, false, clanEvent.getNextStageReward(), clanEvent.getMyNextAdditionalReward());
					_view.progressVisible(true, true);
					_view.setProgress(clanEvent.eventData.value, clanEvent.getStageGoal(), clanEvent.getPlayerValue());
					_view.setPlayerProgress(clanEvent.getPlayerValue(), window == null, clanEvent.getPlayerAttack());
					_view.setWaitForActivateVisible(false);
					_view.setTimer(clanEvent.getRemainDuration());
					viewProgress = true;
					break;
				case ClanEventWrapper.ClanEventState.finished:
					_view.unlockMe();
					// For example, a value of 900 against a goal of 1000 is a failure: the stage
					// reward shown is 0 and the failed flag is set.
					bool succeeded = clanEvent.eventData.value >= clanEvent.getStageGoal();
					_view.setRewards(true, true, !succeeded, (succeeded) ? clanEvent.getNextStageReward() : 0, (clanEvent.eventData.rewards.shared != null) ? clanEvent.eventData.rewards.shared.clan_points : 0);
					_view.progressVisible(true, true);
					_view.setProgress(clanEvent.eventData.value, clanEvent.getStageGoal(), clanEvent.getPlayerValue());
					_view.setPlayerProgress(clanEvent.getPlayerValue(), window == null, clanEvent.getPlayerAttack());
					_view.setWaitForActivateVisible(false);
					_view.setTimer(0);
					break;
				case ClanEventWrapper.ClanEventState.not_available:
					IPlayerState playerState = TheGame.ioc.getClass<IPlayerState>();
					// The lock text depends on whether the template's region is already opened for
					// the player.
					if(!playerState.state.regions.opened.ContainsKey(clanEvent.template.region))
						_view.lockMe("dialog/general/button/unlock_region", LockReason.Requirement);
					else
						_view.lockMe("dialog/general/button/unlock_clan", LockReason.Requirement);
					_view.setWaitForActivateVisible(false);
					_view.setRewards(false, false, false, 0, 0);
					_view.progressVisible(true, false);
					_view.setProgress(clanEvent.eventData == null ? 0 : clanEvent.eventData.value, clanEvent.getStageGoal(), 0);
					_view.setTimer((clanEvent.eventData != null && clanEvent.eventData.status != ClanEventStatus.cooldown) ? clanEvent.getRemainDuration() : 0);
					viewProgress = true;
					break;
				case ClanEventWrapper.ClanEventState.cooldown:
					_view.lockMe("dialog/general/button/restarting", LockReason.Temporary);
					_view.setRewards(false, false, false, 0, 0);
					_view.progressVisible(false, false);
					_view.setTimer(0);			
					_view.setWaitForActivateVisible(false);
					break;
				default:
					_view.unlockMe();
					_view.setRewards(false, false, false, 0, 0);
					_view.progressVisible(false, false);
					_view.setTimer(0);			
					_view.setWaitForActivateVisible(false);
					break;
			}
			// The progress flag is passed only for a window view in the activated or not_available
			// state.
			_view.setBoss(_event_id, clanEvent.template.client.location, viewProgress && window != null);
			// Main and additional colours: warning for a finished event below its goal, action for
			// one that reached it, paltry for not_available, and info otherwise.
			_view.setProgressColor((bossState == ClanEventWrapper.ClanEventState.finished && clanEvent.eventData.value < clanEvent.getStageGoal()) ? GUIConstant.ColorWarning : (bossState == ClanEventWrapper.ClanEventState.finished && clanEvent.eventData.value >= clanEvent.getStageGoal()) ? GUIConstant.ColorAction : (bossState == ClanEventWrapper.ClanEventState.not_available) ? GUIConstant.ColorPaltry : GUIConstant.ColorInfo, (bossState == ClanEventWrapper.ClanEventState.finished && clanEvent.eventData.value < clanEvent.getStageGoal()) ? GUIConstant.ColorWarningAdditional : (bossState == ClanEventWrapper.ClanEventState.finished && clanEvent.eventData.value >= clanEvent.getStageGoal()) ? GUIConstant.ColorActionAdditional : (bossState == ClanEventWrapper.ClanEventState.not_available) ? GUIConstant.ColorPaltry : GUIConstant.ColorInfoAdditional);
			// Same order as the progress colours, plus the cooldown colour and white for
			// available.
			_view.setBackColor((bossState == ClanEventWrapper.ClanEventState.finished && clanEvent.eventData.value < clanEvent.getStageGoal()) ? GUIConstant.ColorWarning : (bossState == ClanEventWrapper.ClanEventState.finished && clanEvent.eventData.value >= clanEvent.getStageGoal()) ? GUIConstant.ColorAction : (bossState == ClanEventWrapper.ClanEventState.cooldown) ? GUIConstant.ColorCooldown : (bossState == ClanEventWrapper.ClanEventState.not_available) ? GUIConstant.ColorPaltry : (bossState == ClanEventWrapper.ClanEventState.available) ? Color.white : GUIConstant.ColorInfo);
			if(bossState == ClanEventWrapper.ClanEventState.cooldown)
			{
				_view.setCooldownTimer(clanEvent.getRemainDuration(), clanEvent.getDuration());
			}
			else
			{
				_view.setCooldownTimer(0, 0);
			}
	
			// The statistics button stays visible only in the activated or finished state, and
			// only when the event data has at least one user entry.
			if(bossState == ClanEventWrapper.ClanEventState.activated || bossState == ClanEventWrapper.ClanEventState.finished)
			{
				if(clanEvent.eventData != null && clanEvent.eventData.data != null)
				{
					if(clanEvent.eventData.data.Count == 0 && window != null)
						window.statButton.gameObject.SetActive(false);
				}
				else if(window != null)
					window.statButton.gameObject.SetActive(false);
			}
			else if(window != null)
				window.statButton.gameObject.SetActive(false);

			// Removing both handlers before adding one keeps repeated `update` calls from stacking
			// handlers; removing a handler that was never added does nothing.
			_clanEventsModel.onClanEventsUpdate -= update;
			_clanEventsModel.onClanEventsUpdate -= waitForActivate;
			if(bossState == ClanEventWrapper.ClanEventState.available && _view.monoBehaviour.GetComponent<BossWindow>() != null)
				_clanEventsModel.onClanEventsUpdate += waitForActivate;
			else
				_clanEventsModel.onClanEventsUpdate += update;
		}
		private class BossUserData
		{
			public string id;
			public int count;
			public int diff;
		}
    }
}
