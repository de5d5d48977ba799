/*
 * Lists notification kinds, numbered in blocks of ten per feature; unnumbered members take the
 * previous value plus one.
 */
namespace GameGUI.Notification
{
	public enum NotificationType
	{
		TournamentNew,
		TournamentFinished,
		HeroNew = 10,
		HeroUnlock,
		HeroUpgrade,
		QuestNew = 20,
		QuestFinished = 21,
		AchievementFinished = 30,
		PvPBuildingNew = 40,
		PvPBuildingReward,
		PvPBuildingToCapture,
		RegionNew = 50,
		RegionBoss,
		RegionExtraEncounter,
		Weekly = 60,
		VIPStatus = 70,
		DailyRewardClaim = 80,
		DailyRewardBuy,
		SocialHelpshift = 90,
		HeroTaskNew = 100,
		HeroTaskClaim,
		ShopFreeBooster = 110,
		ClanInvite = 120,
		Chat,
		ClanJoin,
		ClanEvent,
		ClanShop,
		ClanBossStart,
		ClanBossFinished,
		ClanStash,
		ClanWar,
		/// <summary>
		/// ShopCashBack continues the clan block at 129, so ShipUpgrade takes 130.
		/// </summary>
		ShopCashBack,
		ShipUpgrade
	}
}
