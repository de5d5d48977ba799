namespace Game.Battle.Generator
{
    using System.Collections.Generic;
    using Data.Battle;
    using Data.GameObjects;

    /// <summary>
    /// A hero's ability: setUp binds it to a hero, turn builds its step, turnContinued finishes
    /// the step with a gesture result, and the correct hooks let it change other steps.
    /// </summary>
    public interface IHeroAbility
    {
        bool isEffectOnSingleTarget();
        bool isEffectOnEnemies();
        void setUp(GOHero hero, List<GOHero> allHeroes, GOHeroAbility abilityData, IBattleGeneratorAI ai, IBattleGenerator battleGenerator);
        BattleStep turn();
        BattleStep turnContinued(float qteResult, object data = null);
        void beforeBattle();
        BattleStep turnCorrectBeforeDamage(BattleStep step, HeroRole heroRole);
        BattleStep turnContinueCorrectBeforeDamage(BattleStep step, HeroRole heroRole);
        BattleStep turnCorrectAfterDamage(BattleStep step, HeroRole heroRole);
        BattleStep turnContinueCorrectAfterDamage(BattleStep step, HeroRole heroRole);
    }
}
