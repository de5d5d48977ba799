/*
 * Opens the clan category of the store and shows the time left until the clan store ends. It
 * recomputes that time and the store content on each clan store update while the view exists.
 * Closing the view drops the subscription.
 */
using System;
using System.Globalization;
using Core;
using Data.GameObjects.Clan;
using Game;
using Game.Auxiliary;
using Game.Store;
using Server;
using UnityEngine;

namespace GameGUI.Windows.Clan
{
	public class ClanShopPresenter
	{
		readonly IClanEventsModel _clanEventsModel;
		readonly IGUIManager _guiManager;
		readonly IPlayerState _playerState;
		readonly IServerTime _serverTime;
		Game.Store.ShopWindow _view;

		public ClanShopPresenter(IClanEventsModel clanEventsModel, IGUIManager guiManager, IPlayerState playerState, IServerTime serverTime)
		{
			_guiManager=guiManager;
			_clanEventsModel=clanEventsModel;
			_playerState=playerState;
			_serverTime=serverTime;

			_clanEventsModel.onClanStoreUpdate+=clanStoreUpdate;

			StoreHelper.showStore(ProductCategory.clan, initView);
		}

		void onViewClosed(IGUIView a)
		{
			_clanEventsModel.onClanStoreUpdate-=clanStoreUpdate;
		}

		void initView(Game.Store.ShopWindow view)
		{
			_view=view;
			_view.onClosed+=onViewClosed;

			updateClanTimer(_view);
		}

		void clanStoreUpdate()
		{
			if(_view!=null)
			{
				StoreHelper.updateStoreContent(_view);
				updateClanTimer(_view);
			}
		}

		void updateClanTimer(ShopWindow view)
		{
			string ended_at=_playerState.state.clan.store.ended_at;
			DateTime endDateTime=DateTime.ParseExact(ended_at, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			long endTimeStamp=Common.Utils.dateTimeToUnixTimeStamp(endDateTime);

			long offsetTimeStamp=Common.Utils.dateTimeToUnixTimeStamp(_serverTime.now);
			// Remaining time is end minus server offset minus now: end 1000, offset 10 and now 900
			// give 90. ended_at must match the exact pattern or ParseExact throws.
			long timeRemain=endTimeStamp-_serverTime.serverOffset-offsetTimeStamp;

			view.setClanTimer(timeRemain);
		}
	}
}
