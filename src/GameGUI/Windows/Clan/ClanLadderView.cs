/*
 * Clan ladder list view. It relays each row's item click, refresh request and join click outward
 * as onClanShowInfo, onNeedRefresh and onClanJoin.
 */
using Data.GameObjects.Clan;
using System;

namespace GameGUI.Windows.Clan
{
	public class ClanLadderView : LadderView<GOClanMeta, ClanLadderElement>
	{
		public event Action<int> onClanJoin;
		public event Action<int> onClanShowInfo;
		public event Action<GOClanMeta> onClanWarClick;
		public event Action onNeedRefresh;

		protected override void initElement(ClanLadderElement element)
		{
			element.onItemClick += (int id) => { onClanShowInfo?.Invoke(id); };
			element.onNeedRefresh += () => { onNeedRefresh?.Invoke(); };
			element.onJoinClick += (int id) => { onClanJoin?.Invoke(id); };
		}
	}
}
