/*
 * Builds GOHero objects by name, either from an IHero's stats or from explicit level, enhance and
 * gear values.
 */
using Data.GameObjects;
using System.Collections.Generic;

namespace Game
{
    public interface IGOHeroFactory
    {
        GOHero getHero(string heroName, IHero hero);
        GOHero getHero(string heroName, int level, int enhanceLevel, int gearlLevel = 0, List<GearData> gear = null);
    }
}
