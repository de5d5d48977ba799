/*
 * Runs the clan quest window. init looks up the quest event; if it exists, init loads the window,
 * connects claim and close, runs a first update, and subscribes to clan event updates until the
 * window closes. Each update swaps the quest image when the event ident changes and builds the
 * stage parts once. It then starts a coroutine that, one frame later, fills the texts, rewards,
 * stage segments, member ranking, colors and buttons. A claim blocks input, and the next update
 * unblocks it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core;
using Data;
using Data.GameObjects.Clan;
using Game;
using Game.Auxiliary;
using Game.Clan.Event;
using GameGUI.ListView;
using GameGUI.Windows.Clan;
using UnityEngine;

namespace GameGUI.Windows {
    /// <summary>
    /// One row of the member ranking. position is 1-based and is assigned after sorting.
    /// </summary>
    public class EventMemberInfo {
		public GOClanMember member;
		public int position;
		public int points;
		public int reward;
	}

	public class ClanQuestPresenter {

		private LazyInjection<IPlayerState> _playerState = new LazyInjection<IPlayerState>();
		private LazyInjection<ILeagueModel> _leagueModel = new LazyInjection<ILeagueModel>();

		private const string ClanEventNotFound = "dialog/message/description/event_not_found";

		/// <summary>
		/// Ident of the event last shown. It is null before the first update, so the image is
		/// always set on that first update.
		/// </summary>
		private string _event_id;

		private readonly IEventDispatcher _eventDispatcher;
		private readonly ILocalization _localization;
		private readonly IGUIManager _guiManager;
		private readonly IClanModel _clanModel;
		private readonly IClanEventsModel _clanEventsModel;
		private readonly Server.IServerTime _serverTime;
		private readonly IHomeThreadHelper _homeThreadHelper;

		private ClanQuestWindow _view;
		/// <summary>
		/// Created on the first update and never rebuilt. The part count comes from the ranges read
		/// at that moment.
		/// </summary>
		private List<ClanQuestProgressPart> _parts;

		private readonly ItemsListViewModel<EventMemberInfo> _eventMembers = new ItemsListViewModel<EventMemberInfo>();

		public ClanQuestPresenter(IEventDispatcher eventDispatcher, ILocalization localization, IGUIManager guiManager, IClanModel clanModel, IClanEventsModel clanEventsModel, Server.IServerTime serverTime, IHomeThreadHelper homeThreadHelper) {
			_eventDispatcher = eventDispatcher;
			_localization = localization;
			_guiManager = guiManager;
			_clanModel = clanModel;
			_clanEventsModel = clanEventsModel;
			_serverTime = serverTime;
			_homeThreadHelper = homeThreadHelper;
		}

		/// <summary>
		/// update runs before the members model is attached and before show. The update
		/// subscription is added only after that first pass.
		/// </summary>
		public void init() {
			var clanEvent = ClanEventWrapper.getClanEventByType(ClanEventType.quest);
			if(clanEvent != null) {
				_view = _guiManager.loadWindow<ClanQuestWindow>();
				_view.onClaim += onClaim;
				_view.onClosed += onClosing;

				update();
				_view.playerId = _playerState.instance.id;
				_view.setMembersModel(_eventMembers);
				_clanEventsModel.onClanEventsUpdate += update;
				_view.show();
			} else {
				MessageBoxWindow.showMessage(ClanEventNotFound);
			}
		}

		/// <summary>
		/// Input is blocked under the ClanEvent sender. updateCoroutine releases it when the model
		/// reports the next update.
		/// </summary>
		private void onClaim() {
			TheGame.ioc.getClass<IGameEffects>().blockInput(false, true, BlockSender.ClanEvent);
			_clanEventsModel.claimEventReward("quest");
		}

		/// <summary>
		/// Removing the handler stops later model updates from reaching a closed window.
		/// </summary>
		private void onClosing(IGUIView a) {
			_clanEventsModel.onClanEventsUpdate -= update;
		}

		private void update() {
			var clanEvent = ClanEventWrapper.getClanEventByType(ClanEventType.quest);
			if(clanEvent == null) return;

			//Когда меняется ивент на новый, то изменилась кртинка в окне
			if(clanEvent.ident != _event_id) {
				_view.setQuestImage(clanEvent.ident);
			}
			_event_id = clanEvent.ident;
			update(clanEvent);
		}

		private void update(ClanEventWrapper clanEvent) {
			if(_parts == null) {
				_parts = new List<ClanQuestProgressPart>();
				// The ranges act as boundaries, so n boundaries give n - 1 segments. For example,
				// 4 ranges produce 3 parts.
				for(int i = 0; i < clanEvent.template.getCurrentRanges(_leagueModel.instance.myLeague).Count - 1; i++) 
				_parts.Add(_view.dupeProgressPart());
			}
			_homeThreadHelper.executeCoroutine(updateCoroutine(clanEvent, _parts));
		}

		private IEnumerator updateCoroutine(ClanEventWrapper clanEvent, List<ClanQuestProgressPart> parts) {
			yield return null; //чтоб картинка присвоилась
			_view.setData(clanEvent.template.client.title,
				clanEvent.template.client.description,
				clanEvent.template.client.goal_title);

			// An activated event gets neutral part colors (isWin is null). A finished event counts
			// as a win when its stage id is above 0. Any other state only clears the timer. The
			// stage id is shown 1-based.
			if(clanEvent.state == ClanEventWrapper.ClanEventState.activated) {
				_view.setRewards(clanEvent.getCurrentStageReward(), clanEvent.getMyAdditionalReward(), false);
				createParts(clanEvent, parts, null);

				_view.setProgress(clanEvent.eventData.value, clanEvent.getStageGoal(), clanEvent.getPlayerValue(), clanEvent.getStageId() + 1);
				_view.setTimer(clanEvent.getRemainDuration());
			} else {
				if(clanEvent.state == ClanEventWrapper.ClanEventState.finished) {
					_view.setRewards(clanEvent.getCurrentStageReward(), (clanEvent.eventData.rewards.shared != null ? clanEvent.eventData.rewards.shared.clan_points : 0), true);
					createParts(clanEvent, parts, clanEvent.getStageId() > 0);

					_view.setProgress(clanEvent.eventData.value, clanEvent.getStageGoal(), clanEvent.getPlayerValue(), clanEvent.getStageId() + 1);
					_view.setTimer(0);
				} else {
					_view.setTimer(0);
				}
			}


			#region Очки участников
			var memberList = new List<EventMemberInfo>();
			var members = _clanModel.getClanMembers(_playerState.instance.state.clan.members);
			// Copying the dictionary keeps the placeholder entries below out of the wrapper's own
			// data. Current members with no entry are added with zero points.
			var eventData = (clanEvent.eventData != null && clanEvent.eventData.data != null) ? new Dictionary<string, ClanEventUserData>(clanEvent.eventData.data) : new Dictionary<string, ClanEventUserData>();

			for(int i = 0; i < members.Count; i++) {
				if(!eventData.ContainsKey(members[i].user.userId))
					eventData.Add(members[i].user.userId, new ClanEventUserData() {
						count = 0,
						diff = 0
					});
			}

			foreach(var member in eventData) {
				var iterator = members.Find(currentMember => currentMember.user.userId == member.Key);
				// An entry that has no points and no matching current member is skipped. Entries
				// for people who left but still have points are kept, each paired with an empty
				// GOClanMember.
				if(member.Value.diff == 0 && iterator == null) {
					continue;
				}
				var isPlayer = member.Key == _playerState.instance.id;
				memberList.Add(new EventMemberInfo() {
					points = member.Value.diff,
					reward = isPlayer && clanEvent.state == ClanEventWrapper.ClanEventState.finished && clanEvent.eventData.rewards.shared != null ? clanEvent.eventData.rewards.shared.clan_points : clanEvent.getAdditionalReward(member.Key),
					member = iterator ?? new GOClanMember()
				});
			}
			// Sorts by points, highest first, then by name in ascending order. Rows without a user
			// go last. For example, 50 for B, 50 for A and 30 for C sorts to A, B, C.
			memberList.Sort((m1, m2) => {
				var compare = m2.points.CompareTo(m1.points);
				if(compare != 0) {
					return compare;
				} else if(m1.member.user != null && m2.member.user != null) {
					return m1.member.user.userInfo.name.CompareTo(m2.member.user.userInfo.name);
				} else if(m1.member.user == null && m2.member.user == null) {
					return 0;
				} else if(m1.member.user == null) {
					return 1;
				}
				return -1;
			});
			for(int i = 0; i < memberList.Count; i++) {
				memberList[i].position = i + 1;
			}

			_eventMembers.replace(memberList);
			_eventMembers.refresh();
			#endregion

			// Finished with a stage above 0 uses the action color, finished at stage 0 uses
			// warning, and any other state uses info.
			_view.setBackColor(clanEvent.state == ClanEventWrapper.ClanEventState.finished && clanEvent.getStageId() > 0 ? GUIConstant.ColorAction : clanEvent.state == ClanEventWrapper.ClanEventState.finished && clanEvent.getStageId() == 0 ? GUIConstant.ColorWarning : GUIConstant.ColorInfo);
			TheGame.ioc.getClass<IGameEffects>().unblockInput(BlockSender.ClanEvent);
			// The first flag is set only for a finished event with a stage above 0, and the second
			// only for a finished event at stage 0.
			_view.updateButtons(clanEvent.state == ClanEventWrapper.ClanEventState.finished && clanEvent.getStageId() > 0, clanEvent.state == ClanEventWrapper.ClanEventState.finished && clanEvent.getStageId() == 0);
			_view.updateImagePosition(!(clanEvent.state == ClanEventWrapper.ClanEventState.finished));
		}

		/// <summary>
		/// Splits the clan total across the segments in order. The other members' points fill each
		/// segment first, and the player's points start only once those are used up. For example,
		/// with boundaries 0, 100 and 250, a total of 180 and a player share of 50, the first
		/// segment gets 100 from others and is full. The second segment gets the remaining 30 from
		/// others plus the player's 50.
		/// </summary>
		private void createParts(ClanEventWrapper clanEvent, List<ClanQuestProgressPart> parts, bool? isWin) {
			var diffValue = clanEvent.getPlayerValue();
			var opponents = clanEvent.eventData.value - diffValue;

			for(var i = 0; i < clanEvent.template.getCurrentRanges(_leagueModel.instance.myLeague).Count - 1; i++) {
				var firstStamp = clanEvent.template.getCurrentRanges(_leagueModel.instance.myLeague)[i];
				var secondStamp = i < clanEvent.template.getCurrentRanges(_leagueModel.instance.myLeague).Count - 1 ? clanEvent.template.getCurrentRanges(_leagueModel.instance.myLeague)[i + 1] : clanEvent.template.getCurrentRanges(_leagueModel.instance.myLeague)[i];
				// Element 0 of each range is read as the points threshold, and element 2 as the
				// reward amount.
				var goal = (int)secondStamp[0] - (int)firstStamp[0];
				int currentOpponents = 0;
				int currentPlayer = 0;
				var rest = goal;
				if(opponents > 0) {
					currentOpponents = opponents > rest ? rest : opponents;
					opponents -= currentOpponents;
					rest -= currentOpponents;
				}
				if(opponents <= 0) {
					currentPlayer = diffValue > rest ? rest : diffValue;
					diffValue -= currentPlayer;
				}
				// A filled segment passes a null reward, which shows the check instead of the
				// reward difference.
				if(currentOpponents + currentPlayer >= goal) {
					parts[i].setProgress(goal, currentOpponents, currentPlayer, null);
				} else {
					parts[i].setProgress(goal, currentOpponents, currentPlayer, (int)secondStamp[2] - (int)firstStamp[2]);
				}
				// Finished events color both bars green or red according to isWin. Active events
				// use the info pair.
				if(isWin != null) {
					parts[i].setProgressColor(isWin.Value ? GUIConstant.ColorAction : GUIConstant.ColorWarning, isWin.Value ? GUIConstant.ColorAction : GUIConstant.ColorWarning);
				} else parts[i].setProgressColor(GUIConstant.ColorInfo, GUIConstant.ColorInfoAdditional);
			}
		}
	}
}
