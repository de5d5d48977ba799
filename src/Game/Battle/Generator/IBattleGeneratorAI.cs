/*
 * AI decision contract for battle generation. After init with a random source, parameters and an
 * ability factory, it chooses the hero that uses a special, a hero's ability of a given type, an
 * enemy target (optionally at random) and a tactic index.
 */
using Data.GameObjects;

namespace Game.Battle.Generator
{
	public interface IBattleGeneratorAI
	{
		void init(RandomWithChance random, IBattleParameters parameters, HeroAbilityFactory abilityFactory);
        void shutdown();
		GOHero getHeroWithSpecial(GOHero[] heroes, GOHero[] enemies);
		GOHeroAbility getHeroAbility(GOHero hero, AbilityType abilityType);
		void setNextEnemy(GOHero enemy);
        GOHero getEnemy(GOHero attacker, GOHero[] enemies, bool isRandomChoise = false);
        void setAttackProbability(float newValue);
        int getTactic(int tacticsCount, bool isPlayer);
    }
}
