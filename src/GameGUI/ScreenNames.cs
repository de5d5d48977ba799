/*
 * Names the main screens and recognizes mission screens by their name prefix.
 */
using UnityEngine;

namespace GameGUI
{
public static class ScreenNames
{
	// main screens
	public const string GlobalMapScreen = "GlobalMapScreen";
	public const string ShipScreen = "ShipScreen";
	public const string SquadScreen = "SquadScreen";
	public const string BoosterScreen = "BoosterScreen";

	public const string BattleScreen = "BattleScreen";

	public static bool isMission(string currentScreenName)
	{
		// Case-sensitive prefix test: "sc_region_2" counts as a mission.
		return currentScreenName.StartsWith("sc_region");
	}
}
}
