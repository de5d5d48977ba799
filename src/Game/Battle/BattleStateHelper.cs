/*
 * Picks the state that follows a finished step. It returns End when the battle is complete. It
 * returns Selector when the next turn needs the player to choose a target, and Action otherwise.
 */
using System.Collections.Generic;
using Data.GameObjects;
using Data.Battle;
using Game.Battle.Generator;

namespace Game.Battle
{
	public static class BattleStateHelper
	{
		public static BattleStateType getBattleState(IBattleModel battleModel)
		{
			if (battleModel.isBattleComplete)
			{
				return BattleStateType.End;
			}

			if (isSelector(battleModel))
			{
				return BattleStateType.Selector;
			}
			return BattleStateType.Action;
		}
		
		private static bool isSelector(IBattleModel battleModel)
		{
			// The choice is made from the first entry of the generator's turn order, which must
			// not be empty.
			HeroTurnMeta[] turnOrder = battleModel.battleGenerator.getTurnOrder();
			GOHero attacker = battleModel.getHero(turnOrder[0].heroId);
			List<HeroTurnMeta> enemies = getEnemies(battleModel);

			// A target choice is needed only for a player attack with more than one enemy attack
			// entry, where the hero is not provoked or stunned. A poisoned hero is allowed only if
			// it is the previously poisoned hero.
			return attacker.Side == HeroSide.Player &&
				turnOrder[0].abilityType == AbilityType.Attack &&
				enemies.Count > 1 &&
				attacker.HeroBuffs.Provoker == null &&
				!attacker.HeroBuffs.Stun &&
                !(attacker.HeroBuffs.Poisoned && turnOrder[0].heroId != battleModel.prevPoisonedHeroId);
		}
		
		private static List<HeroTurnMeta> getEnemies(IBattleModel battleModel)
		{
			HeroTurnMeta[] turnOrder = battleModel.battleGenerator.getTurnOrder();
			var result = new List<HeroTurnMeta>();

			// Counts turn-order entries, so an enemy listed twice for attack counts twice.
			for (int i = 0; i < turnOrder.Length; i++)
			{
				HeroTurnMeta heroTurnOrder = turnOrder [i];
				GOHero hero = battleModel.getHero(heroTurnOrder.heroId);
				if (hero.IsLive && hero.Side == HeroSide.Enemy && turnOrder [i].abilityType == AbilityType.Attack)
				{
					result.Add(turnOrder[i]);
				}
			}
			return result;
		}
	}
}
