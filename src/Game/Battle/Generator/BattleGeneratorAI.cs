using System;
using Data.GameObjects;

namespace Game.Battle.Generator
{
	/// <summary>
	/// Picks targets, abilities and tactics: a target chosen by the player wins; otherwise player
	/// heroes hit a random enemy, and enemies hit the weakest hero unless randomHeroChance says a
	/// random one.
	/// </summary>
	public class BattleGeneratorAI : IBattleGeneratorAI
	{
		private RandomWithChance _random;
		private IBattleParameters _parameters;
		private HeroAbilityFactory _abilityFactory;
		private GOHero _nextEnemy;
		private float _attackProbability;

		public void init(RandomWithChance random, IBattleParameters parameters, HeroAbilityFactory abilityFactory)
		{
			_random = random;
			_parameters = parameters;
			_abilityFactory = abilityFactory;
		}

		public void shutdown()
		{
			_nextEnemy = null;
		}

		/// <summary>
		/// A living, unstunned hero with an active ability, or null.
		/// </summary>
		public GOHero getHeroWithSpecial(GOHero[] heroes, GOHero[] enemies)
		{
			GOHero[] candidates = Array.FindAll(heroes, hero => hero.IsLive && !hero.HeroBuffs.Stun && getHeroAbility(hero, AbilityType.Active) != null);
			if (candidates.Length == 0 || Array.TrueForAll(enemies, enemy => !enemy.IsLive))
				return null;
			return candidates[_random.Next(candidates.Length)];
		}

		/// <summary>
		/// The first ability of the type that has a class; an active turn takes the Special one
		/// when the hero has no Active. Null when the hero has none.
		/// </summary>
		public GOHeroAbility getHeroAbility(GOHero hero, AbilityType abilityType)
		{
			GOHeroAbility result = hero.HeroAbilities.Find(ability => ability.AbilityType == abilityType && _abilityFactory.getAbility(ability.AbilityName) != null);
			return result == null && abilityType == AbilityType.Active ? getHeroAbility(hero, AbilityType.Special) : result;
		}

		public void setNextEnemy(GOHero enemy)
		{
			_nextEnemy = enemy;
		}

		public GOHero getEnemy(GOHero attacker, GOHero[] enemies, bool isRandomChoise = false)
		{
			if (enemies.Length == 0)
				return null;
			if (_nextEnemy != null && Array.IndexOf(enemies, _nextEnemy) > -1)
			{
				GOHero chosen = _nextEnemy;
				_nextEnemy = null;
				return chosen;
			}
			if (isRandomChoise || _random.isChanceSuccess(_parameters.parameters.randomHeroChance))
				return enemies[_random.Next(enemies.Length)];
			GOHero weakest = enemies[0];
			for (int i = 1; i < enemies.Length; i++)
				if (enemies[i].CurrentHealth < weakest.CurrentHealth)
					weakest = enemies[i];
			return weakest;
		}

		public void setAttackProbability(float newValue)
		{
			_attackProbability = newValue;
		}

		/// <summary>
		/// A random tactic, or -1 when there is none.
		/// </summary>
		public int getTactic(int tacticsCount, bool isPlayer)
		{
			return tacticsCount > 0 ? _random.Next(tacticsCount) : -1;
		}
	}
}
