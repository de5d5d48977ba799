/*
 * Row of a clan event ranking list that shows a member's position, their points with a localized
 * unit, and a reward.
 */
using Common;
using Data;
using Data.GameObjects.Clan;
using Data.GameObjects.League;
using Game.Auxiliary;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.Clan
{
	public class EventMemberItem : ClanPersonElement<GOClanMember>
	{
		public event Action<string> onItemClick;

		[SerializeField] Text _position = null;
		[SerializeField] Text _points = null;
		[SerializeField] RewardPanel _reward = null;

		public override void SetData(GOClanMember data)
		{
			base.SetData(data);
			// Members without a user record get the id "-1" and are passed on as null to
			// setUserInfo.
			if (data.user != null)
				id = data.user.userId;
			else
				id = "-1";
            setCustomback();
			setUserInfo(data.user);
		}

		public void setEventData(int position, int points, int reward, string pointsLoc)
		{
			_position.text = PositionFormatter.FormatPosition(position);
			_points.text = string.Format("{0} {1}", points, TheGame.ioc.getClass<ILocalization>().localizedOrKey(pointsLoc));
			// The reward value is always shown as clan points.
			_reward.setRewards(new RecompenseHelper(){ clan_points = reward });
		}

	}
}
