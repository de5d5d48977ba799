/*
 * Builds a new dictionary of support metadata on each call. Services are fetched with
 * getClass(true) and skipped when null, so the player keys are missing until the game controller
 * or player state exists. The device and os keys are always present.
 */
using System.Collections.Generic;
using Game;
using UnityEngine;

namespace GameGUI
{
	/// <summary>
	/// Metadata sent with every support request: who the player is and what they run.
	/// </summary>
	public static class HelpshiftHelper
	{
		public static Dictionary<string, object> getCommonMetaData()
		{
			var metaData = new Dictionary<string, object>();
			var gameController = TheGame.ioc.getClass<IGameController>(true);
			if (gameController != null)
			{
				metaData["user_id"] = gameController.userId;
				metaData["server"] = gameController.serverConfigurationName;
				metaData["version"] = gameController.version;
				metaData["country"] = gameController.userCountry;
			}
			var playerState = TheGame.ioc.getClass<IPlayerState>(true);
			if (playerState != null && playerState.state != null)
				metaData["level"] = playerState.state.level;
			metaData["device"] = SystemInfo.deviceModel;
			metaData["os"] = SystemInfo.operatingSystem;
			return metaData;
		}
	}
}
