using System;
using Core;
using UnityEngine;

namespace GameGUI
{
	/// <summary>
	/// Receiver of the support SDK's messages on the start scene: the end of a support session and
	/// the count of unread replies, which goes out as "helpshift_notification_update".
	/// </summary>
	public class HelpshiftInitialization : MonoBehaviour
	{
		public event Action onSessionEnd;

		private void Awake()
		{
			DontDestroyOnLoad(gameObject);
		}

		public void helpshiftSessionEnded(string message)
		{
			if (onSessionEnd != null)
				onSessionEnd();
		}

		public void didReceiveUnreadMessagesCount(string count)
		{
			TheGame.ioc.getClass<IEventDispatcher>().executeEvent(GlobalEventsName.HelpshiftNotificationUpdate, count);
		}
	}
}
