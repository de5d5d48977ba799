/*
 * Player row in the ladder. Setting its data fills the user info and decides whether the context
 * menu offers an invite. The invite entry is locked with a tooltip, or unlocked, according to the
 * clan model's invite reason for that user. A click raises onInviteClick with the row's id.
 */
using Data.GameObjects;
using Data.GameObjects.Clan;
using GameGUI.Widgets;
using System;
using UnityEngine;

namespace GameGUI.Windows.Clan
{
	public class PlayerLadderElement: PersonElement<GOUserInfoWrapper>
	{
		[SerializeField]
		private ContextMenuItem inviteMenuItem;
		private readonly LazyInjection<IClanModel> _clanModel = new LazyInjection<IClanModel>();
		public event Action<string> onInviteClick;
		
		public override void Start()
		{
			base.Start();

			if (context == null)
				return;

			if (inviteMenuItem != null)
				inviteMenuItem.onContextItemClick += invite;
		}
		
		public override void OnDestroy()
		{
			base.OnDestroy();

			if (context == null)
				return;

			if (inviteMenuItem != null)
				inviteMenuItem.onContextItemClick -= invite;
			
		}

		public override void SetData(GOUserInfoWrapper data)
		{
			base.SetData(data);

			id = data.id;
			setUserInfo(id, data.data);

			updateContextVisible();
			setCustomback();
		}

		/// <summary>
		/// The invite entry is shown only if the player has the invite right and the model's reason
		/// is not none. Any reason other than canInvite locks it with that reason's tooltip.
		/// youngUser also passes the clan's required invite level. In every other case the menu is
		/// hidden, but only when line is present.
		/// </summary>
		private void updateContextVisible()
		{
			var value = ClanGOHelper.PlayerRights.canInviteToClan;
			var inviteReason = InviteReason.none;

			if (value)
			{
				inviteReason = _clanModel.instance.getInviteReason(id);

				if (inviteReason == InviteReason.none)
					value = false;
			}

			if (value)
			{
				if (inviteReason != InviteReason.canInvite)
				{
					inviteMenuItem.lockContextMenu(inviteReason.getToolTipKey(),
						inviteReason == InviteReason.youngUser ? (object)ClanGOHelper.playerClanData.settings.req_level_invite : null);
				}
				else
				{
					inviteMenuItem.unlockContextMenu();
				}
				contextClickable = true;
				inviteMenuItem.gameObject.SetActive(true);
				line.gameObject.SetActive(true);
			}
			else if (line != null)
			{
				contextClickable = false;
				inviteMenuItem.gameObject.SetActive(false);
				line.gameObject.SetActive(false);
			}
		}
		private void invite()
		{
			onInviteClick?.Invoke(id);
		}
	}
}
