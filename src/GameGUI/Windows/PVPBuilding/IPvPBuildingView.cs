/*
 * Declares the PvP building dialog: building ids, an onShow callback, progress bar values and
 * text, button and panel visibility, claim button position, title, owner profile, rewards, troops,
 * top list, attack statistics and name state.
 */
using System.Collections.Generic;
using Data.GameObjects;
using Game.Auxiliary;
using UnityEngine;
namespace GameGUI.Windows.PVPBuilding
{
	public interface IPvPBuildingView : ILockableView, IGUIDialog, IGUIView
	{
		string buildingObjectId { get; set; }
		System.Action<GUIDialog> onShow { get; set; }
		string buildingId { set; }
		int progressMax { set; }
		int progressValue { set; }
		string progressBarText { set; }
		bool ownerProfileVisible { set; }
		bool attackButtonVisibility { set; }
		/// <summary>
		/// Only the claim, closed and locked button flags are readable; the other visibility flags
		/// are set-only.
		/// </summary>
		bool claimButtonVisibility { get; set; }
		bool closedButtonVisibility { get; set; }
		bool lockedButtonVisibility { get; set; }
		bool progressTextVisibility { set; }
		bool progressVisibility { set; }
		bool showStatButtonVisibility { set; }
		Vector3 claimButtonPosition { get; }
		void setTitle(string titleBuildingId);
		void setOwnerProfile(bool isOwner, bool hasReward, string messageId, ProfileId profile);
		/// <summary>
		/// rewardsAdditional defaults to null when only base rewards are passed.
		/// </summary>
		void setRewards(RecompenseHelper rewards, RecompenseHelper rewardsAdditional = null);
		void setTroopList(IList<GOHero> heroes);
		void setTopList(IList<ProfileBase> top);
		void setAttackStatistics(int captures, int attacks);
		void updateName(bool isOwner, bool isLocked);
		void updateCurrencyVisible();
	}
}
