/*
 * Declares the profile dialog: events for tab change, portraits, clan leave and invite, ship, and
 * private chat; setters for level, name, avatar, score and buttons; tab and chart display,
 * progress by region, clan data and invite state, stat panels, button states and setBunStatus.
 */
using System;
using System.Collections.Generic;
using Data.GameObjects;
using Data.GameObjects.Clan;
using UnityEngine;
namespace GameGUI.Windows.Profile
{
	public interface IProfileView : IGUIDialog, IGUIView
	{
		event Action<Tab> onTabChanged;
		event Action onOpenPortraits;
		event Action onClanLeave;
		event Action onInviteToClan;
		event Action onLookAtShip;
		event Action onOpenPrivateChat;
		event Action onUnblockPrivateChat;
		int level { set; }
		string profileName { set; }
		string profileAvatarImage { set; }
		bool editButton { set; }
		bool leaveButton { set; }
		bool lookAtShipButton { set; }
		bool privateChatButton { set; }
		bool chartActive { set; }
		bool blockInput { set; }
		string playerScore { set; }
		void showTab(Tab tab);
		void showChart(List<Chart> parts);
		void setMainProgress(float mainProgressNormalized, List<float> regions);
		void setClanData(string clanName, string clanAvatar, string clanCountry, bool clanInWar, string league);
		void setInviteClan(InviteReason inivteReason);
		void revisibleClanItems(bool personInClan);
		void disableTabButton(Tab tab);
		void refreshLeaveBtn(bool inWar);
		Transform createStatsPanel(Tab tab);
		Stat addStat(Transform parent, string stat);
		/// <summary>
		/// This overload lets the caller choose the stat template by name.
		/// </summary>
		Stat addStat(Transform parent, string stat, string statTemplateName);
		/// <summary>
		/// timerInjection is nullable, so callers may pass no timer.
		/// </summary>
		void setPrivateChatButtonState(ButtonState state, string unavalibleReason, long? timerInjection);
		void setOpenShipButtonState(ButtonState state);
		void setBunStatus(bool bunned, BanProfileInfo banInfo);
	}
}
