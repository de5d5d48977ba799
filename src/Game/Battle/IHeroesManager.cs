/*
 * Scene-side hero manager that creates HeroController objects from battle heroes or by name and
 * enhance level, sets and toggles weapons, hides or deletes heroes, and looks heroes up by id or
 * name.
 */
using Data.GameObjects;

namespace Game.Battle
{
    public interface IHeroesManager
    {
        int heroesCount { get; }
        void createHeroes(GOHero[] heroes);
        HeroController addHero(string heroName, int enhanceLevel);
        void setWeapons(HeroController hero, string weapons);
        void changeWeaponsVisible(HeroController hero, bool visibleRight, bool visibleLeft);
        void deleteHeroesWithGameObjects();
        void deleteHeroes();
        void hideHero(int id);
        void hideAllHeroes();
        HeroController getHero(int id);
        HeroController getHero(string heroName);
        /// <summary>
        /// Reverse lookup from a controller to its id, complementing getHero(int).
        /// </summary>
        int getHeroId(HeroController hero);
    }
}
