using UnityEngine;
using Core;
using Game;
using Server;
using GameGUI.Timer;
using GameGUI.Notification;
using GameGUI.QuestList;
using GameGUI.Drag;
using TMPro;
using Common;
using GameGUI.MoreAndLess.Table;
using Game.Store;

namespace GameGUI.Windows.Clan.Shop
{
    /// <summary>
    /// Opening this window marks clan shop notifications as seen.
    /// </summary>
    public class ClanShopWindow : GUIDialog
    {
        protected override void Awake()
        {
            base.Awake();
			TheGame.ioc.getClass<IGUINotificationAggregator>(false)
				.seenNotifications(NotificationType.ClanShop);

        }
    }
}
