/*
 * Marks clan shop notifications as seen through the notification aggregator as soon as the window
 * wakes.
 */
using UnityEngine;
using Core;
using Game;
using Server;
using GameGUI.Notification;
using TMPro;
using Common;
using Game.Store;

namespace GameGUI.Windows.Clan.Shop
{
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
