/*
 * Small PvP building helpers: one starts a battle for a building's type through a new
 * GUIBuildingMediator with default flow parameters, one logs an error under the helper's tag, and
 * one turns mission heroes into game heroes.
 */
using Core;
using Data.GameObjects;
using Game.Battle;
using System;
using System.Collections.Generic;

namespace Game.PvP.Building
{
	public static class PvPBuildingHelper
	{
		public static void startBattle(IPvPBuildingModel pvpBuildingModel, Action onBattleStart, Action<string> onError)
		{
			GUIBuildingMediator buildingMediator = IoCHelper.instantiate<GUIBuildingMediator>();
			buildingMediator.initBattle(pvpBuildingModel.buildingType, new BattleFlowParameters(), onBattleStart);
		}

		public static void onError(string error)
		{
			TheGame.ioc.getClass<ILog>().LogError("PvPBuildingHelper", error);
		}

		/// <summary>
		/// Returns null for a null list; otherwise each entry is built by the hero factory from its
		/// id and the entry itself, keeping order.
		/// </summary>
		public static IList<GOHero> toGOHeroes(this List<GOMissionHero> pvpBuildingHeroes)
		{
			if (pvpBuildingHeroes == null)
			{
				return null;
			}
			IGOHeroFactory goHeroFactory = TheGame.ioc.getClass<IGOHeroFactory>();
			return pvpBuildingHeroes.ConvertAll((GOMissionHero buildingHero) => goHeroFactory.getHero(buildingHero.id, buildingHero));
		}
	}
}
