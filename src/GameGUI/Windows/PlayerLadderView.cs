/*
 * Player ladder list that keeps at most one row's context menu open at a time. Opening a menu
 * closes the previously recorded one. Rebuilds and invite clicks close whichever is open. Invite
 * clicks are forwarded as onInvitePlayerClick.
 */
using Data.GameObjects;
using Data.GameObjects.Clan;
using GameGUI.Windows.Clan;
using System;

namespace GameGUI.Windows
{
	using PlayerLadderElementData = GOUserInfoWrapper;
	public class PlayerLadderView : LadderView<PlayerLadderElementData, PlayerLadderElement>
	{
		private bool _isPlayerAdminRole;
		private string _lastActiveElement;

		public event Action<string> onInvitePlayerClick;

		protected override void onUpdate()
		{
			base.onUpdate();
			deactivateLastContext();
		}

		protected override void initElement(PlayerLadderElement element)
		{
			element.SetEnvironment(activateContext, deactivateLastContext);
			element.onInviteClick += (string id) => {
				onInvitePlayerClick?.Invoke(id);
				deactivateLastContext();
			};
		}

		private void activateContext(string Id)
		{
			if (!string.IsNullOrEmpty(_lastActiveElement))
				deactivateLastContext();

			_lastActiveElement = Id;
		}

		/// <summary>
		/// The open row is looked up by user id. The record is cleared only if that row still
		/// exists among the built items.
		/// </summary>
		private void deactivateLastContext()
		{
			var lastActiveMenu = _items.Find(x => x.user_id == _lastActiveElement);

			if (lastActiveMenu != null)
			{
				_lastActiveElement = string.Empty;
				lastActiveMenu.closeSubMenu();
			}
		}
	}
}
