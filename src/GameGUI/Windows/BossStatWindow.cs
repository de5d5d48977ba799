/*
 * A dialog that lists clan members' points, rank and reward for one boss event, under a localized
 * title and an optional countdown. `setData` sets the title and either starts a GUI timer on the
 * timer text or removes the timer and hides the text. `setMembersModel` attaches the rows. Each
 * row is bound in `Awake` and receives `_playerId`, so `playerId` has to be set before rows are
 * bound, as `BossPresenter.openStat` does.
 */
using UnityEngine;
using UnityEngine.UI;
using GameGUI.ListView;
using GameGUI.Windows.Clan;
using Core;
using Game;
using Data;
using Common;
using System;

namespace GameGUI.Windows
{
	public class BossStatWindow : GUIDialog
	{
		private const string BossPointsLoc = "dialog/event/count/points";
		
		[SerializeField]
		private Text _title;
		[SerializeField]
		private Text _timerText;
		[SerializeField]
		private ItemsListView _members;

		private string _playerId;
		
		
		private readonly LazyInjection<IGUITimer> _guiTimer = new LazyInjection<IGUITimer>();
		private readonly LazyInjection<ILocalization> _localization = new LazyInjection<ILocalization>();

		public string playerId
		{
			set
			{
				_playerId = value;
			}
		}
		
		/// <summary>
		/// `cooldownStop` is a duration. A positive value, for example one hour, starts a timer
		/// that fills the localized progress format with the long-formatted remaining time. Zero or
		/// a negative value removes any running timer on the text and hides it.
		/// </summary>
		public void setData(string bossName, long cooldownStop)
		{
			_title.text = _localization.instance.localizedOrKey(string.Format("dialog/boss/title/{0}", bossName));
			if (cooldownStop > 0)
			{
				_timerText.gameObject.SetActive(true);
				_guiTimer.instance.createUpdateTimer(GUITimerSettings.fromDuration(_timerText, cooldownStop).apply(
						(TimeSpan time) =>
						{
							return string.Format(TheGame.ioc.getClass<ILocalization>().localizedOrKey("dialog/pvp_building/progress"), time.formatTimeLong());
						}
						)
				);
			}
			else
			{
				_guiTimer.instance.tryRemoveTimer(_timerText);
				_timerText.gameObject.SetActive(false);
			}
		}

		public void setMembersModel(ItemsListViewModel<EventMemberInfo> bossMembers)
		{
			_members.viewModel = bossMembers;
		}
		
		protected override void Awake()
		{
			base.Awake();
			// The handler is assigned with `=`, not `+=`, so it replaces any earlier row handler
			// on this list.
			_members.onSetData = (data, obj) =>
				{
					EventMemberInfo member = data as EventMemberInfo;
					EventMemberItem membr = obj.GetComponent<EventMemberItem>();
					// The player id is set before `SetData` so that the row has it while it binds.
					membr.playerId = _playerId;
					membr.SetData(member.member);
					membr.setEventData(member.position, member.points, member.reward, BossPointsLoc);
					membr.gameObject.SetActive(true);
				};
		}


	}
}
